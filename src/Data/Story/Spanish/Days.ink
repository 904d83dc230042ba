// Los días: el cansancio y el sueño (NewDayTransition, la cama, el hospital), las notas que se leen a la mañana
// siguiente (DailyNotesManager), los interludios (InterludeManager) y las salidas de la historia (la salida de la
// ciudad, el banco del último día, los créditos).

// Las notas de ayer, una por línea (DailyNotesManager las escribe cada mañana)
VAR notas_new_day = ""
// Las variables de los interludios: true mientras el interludio tiene lugar (InterludeManager)
VAR interludio_cortejo = false
VAR interludio_pregonero = false

// A las horas en que Arthur está cansado (NewDayTransition); la tercera vez no puede más y duerme donde está.
=== ARTHUR_TIRED ===
~ TIRED += 1
~ AddDailyNote("Anoche estuve fuera hasta tarde. Esta noche tengo que estar en la cama antes de las diez.")
{TIRED == 1: Se hace tarde. Debería irme a casa a dormir.}
{TIRED == 2: Apenas puedo tener los ojos abiertos. A casa, ya.}
{TIRED >= 3: No puedo dar un paso más.}
+ {TIRED >= 3} [Tumbarme donde estoy]
    ~ SleepInTheStreets()

// La cama de Arthur: duerme en ella cuando está cansado.
=== Bed_Henry ===
{TIRED == 0: La vieja cama de Henry. Es demasiado pronto para dormir.}
{TIRED > 0: La vieja cama de Henry. Por fin.}
+ {TIRED > 0} [Dormir]
    ~ SleepInBed()
+ {TIRED > 0} [Todavía no]

=== SLEEPING_IN_BED ===
Arthur duerme. La ciudad sigue sin él hasta la mañana.

=== SLEEP_IN_THE_STREETS ===
Arthur duerme. Se despierta en casa y no recuerda el camino de vuelta.

// El sueño de la ciudad (NewDayTransition, en las noches de sus días): desde entonces la salida de la ciudad lleva a
// la ciudad soñada
=== CIUDAD_SONADA ===
Arthur sueña con la ciudad. Cada una de sus calles es suya, y cada calle está vacía.
~ final_ciudad_sonada = true

// El sábado por la noche (día 20, a las nueve y media): todos son llamados a la plaza del mercado (NewDayTransition);
// con la ciudad en la plaza, el carromato espera en las afueras toda la noche (la salida de la ciudad, EXIT_CITY)
=== SABADO_ESTAS_FUERA ===
Las campanas suenan por toda la ciudad. Todo el mundo es llamado a la plaza del mercado.
~ ending = "carromato"

=== SABADO_ESTAS_EN_MEDIO ===
La multitud del barrio pobre arrastra a Arthur hasta la plaza del mercado.
~ ending = "carromato"

// La puerta de la habitación del hospital: los médicos mandan a Arthur a casa a dormir.
=== EXIT_HOSPITAL ===
La enfermera me para en la puerta: no antes de una noche de descanso.
~ SleepInTheHospital()

// Lo que Arthur apuntó ayer, leído al salir de casa por la mañana (nada si no apuntó nada).
=== NOTAS_NEW_DAY ===
{notas_new_day != "": De mis notas de ayer: {notas_new_day}}

// La salida de la ciudad, en sus afueras (Poor_h4).
=== EXIT_CITY ===
{ending == "carromato": El carromato espera en la puerta. Esta vez me voy.}
{ending != "carromato" and not final_ciudad_sonada: El camino que sale de la ciudad. Todavía no puedo irme, no así.}
{final_ciudad_sonada: El camino sigue, pero la ciudad viene conmigo.}

// El banco del último día: Arthur espera a quien dejará la ciudad con él.
=== BANCO_FINAL ===
La última mañana. El banco está frío y la plaza, vacía.
* [Esperar a Juliet]
    ~ ending = "juliet"
    ~ credits = true
* [Irme sin nadie]
    ~ ending = "julietf"
    ~ credits = true
