// The days: tiredness and sleep (NewDayTransition, the bed, the hospital), the notes read the next morning
// (DailyNotesManager), the interludes (InterludeManager), and the ways out of the story (the city's exit, the
// last day's bench, the credits).

// The notes of yesterday, one a line (DailyNotesManager writes them each morning)
VAR notas_new_day = ""
// The interludes' variables: true while the interlude takes place (InterludeManager)
VAR interludio_cortejo = false
VAR interludio_pregonero = false

// At the hours when Arthur is tired (NewDayTransition); the third time he can't go on and sleeps where he is.
=== ARTHUR_TIRED ===
~ TIRED += 1
~ AddDailyNote("I was out until late last night. Tonight I must be in bed before ten.")
{TIRED == 1: It's getting late. I should go home to bed.}
{TIRED == 2: I can hardly keep my eyes open. Home, now.}
{TIRED >= 3: I can't take one more step.}
+ {TIRED >= 3} [Lie down where I am]
    ~ SleepInTheStreets()

// Arthur's bed: he sleeps in it once he is tired.
=== Bed_Henry ===
{TIRED == 0: Henry's old bed. It's too early to sleep.}
{TIRED > 0: Henry's old bed. At last.}
+ {TIRED > 0} [Go to sleep]
    ~ SleepInBed()
+ {TIRED > 0} [Not yet]

=== SLEEPING_IN_BED ===
Arthur sleeps. The city goes on without him until the morning.

=== SLEEP_IN_THE_STREETS ===
Arthur sleeps. He wakes at home, and can't remember the way back.

// The dream of the city (NewDayTransition, on the nights of its days): from then on the city's exit is the way out
// of the dreamed city
=== CIUDAD_SONADA ===
Arthur dreams of the city. Every street of it is his, and every street is empty.
~ final_ciudad_sonada = true

// Saturday night (day 20, half past nine): everyone is called to the market square (NewDayTransition); with the
// city in the square, the caravan waits at its edge for the night (the exit's way out, EXIT_CITY)
=== SABADO_ESTAS_FUERA ===
The bells ring all over the city. Everyone is called to the market square.
~ ending = "carromato"

=== SABADO_ESTAS_EN_MEDIO ===
The crowd of the poor quarter carries Arthur along to the market square.
~ ending = "carromato"

// The door of the hospital's room: the doctors send Arthur home to sleep.
=== EXIT_HOSPITAL ===
The nurse stops me at the door: not before a night's rest.
~ SleepInTheHospital()

// What Arthur wrote down yesterday, read as he leaves his house in the morning (nothing when he wrote nothing).
=== NOTAS_NEW_DAY ===
{notas_new_day != "": From my notes of yesterday: {notas_new_day}}

// The way out of the city, at its edge (Poor_h4).
=== EXIT_CITY ===
{ending == "carromato": The caravan waits at the gate. This time I'm leaving.}
{ending != "carromato" and not final_ciudad_sonada: The road out of the city. I can't leave yet, not like this.}
{final_ciudad_sonada: The road goes on, but the city goes with me.}

// The bench of the last day: Arthur waits for the one who will leave the city with him.
=== BANCO_FINAL ===
The last morning. The bench is cold and the square is empty.
* [Wait for Juliet]
    ~ ending = "juliet"
    ~ credits = true
* [Leave alone]
    ~ ending = "julietf"
    ~ credits = true
