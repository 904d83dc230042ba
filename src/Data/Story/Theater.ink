// The opera house (Rich_a1) and its play, "The King in Yellow": the ticket, the usher, the attendant's calls,
// the acts (Theater_Play), and the night it burns.

=== taquilla_teatro ===
{theater_play != "on": PLAYER: The booth is shut. A poster announces The King in Yellow, on the night of the gala, at eight.}
{theater_play == "on" and entrada_teatro: PLAYER: I have my ticket for tonight.}
* {theater_play == "on" and not entrada_teatro} [PLAYER: Ask for a ticket.] -> TAQUILLA_TEATRO_ENTRADA

=== TAQUILLA_TEATRO_ENTRADA ===
~ entrada_teatro = true
~ entrada_teatro_item = true
PLAYER: The clerk slides the last ticket of the stalls across the counter. Row nine, at eight.

// At the door (InteriorChangeCollider of OPERA_THEATER): the ticket lets the player in
=== THEATER_USHER ===
{entrada_teatro: ATTENDANT: Good evening. Your ticket, please.|ATTENDANT: No ticket, no play. The booth is to your left.}
* {entrada_teatro} [PLAYER: Hand over the ticket.] -> THEATER_USHER_ENTRADA
+ {not entrada_teatro} [PLAYER: I will come back.] -> END

=== THEATER_USHER_ENTRADA ===
~ ha_dado_entrada = true
ATTENDANT: Thank you. The lobby is open; you will be called to your seat.

=== THEATER_ATTENDANT ===
ATTENDANT: The play begins at eight. I will call you.

// The attendant's calls in the lobby (TheaterPlayManager), then the play
=== PLAY_WARNING_0 ===
{pause_helper == "parto": ATTENDANT: The intermission is ending, ladies and gentlemen.|ATTENDANT: Ladies and gentlemen, the play begins in half an hour.}

=== PLAY_WARNING_1 ===
ATTENDANT: A quarter of an hour, ladies and gentlemen.

=== PLAY_WARNING_2 ===
ATTENDANT: Five minutes. Please make your way to the stalls.

=== PLAY_WARNING_3 ===
ATTENDANT: To your seats, please. The curtain rises.

=== START_ACT_2 ===
ATTENDANT: The second act begins. To your seats, please.

// The acts (the dialogue track of each act's timeline in Theater_Play): the seated player dozes off or interrupts
=== ACT_1_PLAY ===
PLAYER: The King speaks and speaks from his palace of Carcosa. The seat is soft, the hall warm and dark.
PLAYER: My eyes are closing...
* [PLAYER: Let them close.]
    ~ pause_helper = "perfecto"
    ~ teatro_interrupcion = "dormir"
    PLAYER: Only for a moment.
* [PLAYER: Shout at the actors to wake up the play.]
    ~ teatro_interrupcion = "echar"
    ~ entrada_teatro_item = false
    ATTENDANT: Sir! You are disturbing the play. Out, at once.

=== ACT_2_PLAY ===
PLAYER: By the lake of Hali, Cassilda sings, and the masks come off. All but one.
~ pause_helper = "fin"
PLAYER: The stranger wears no mask. That is his face.

=== END_ACT_1_PLAY ===
ATTENDANT: Intermission. The second act begins at half past nine.

=== END_ACT_2_PLAY ===
The curtain falls on Carcosa. Arthur's head is heavy; the applause sounds far away.

// The night the theater burns (TheaterBurns, day 14 after eleven)
=== TEATRO_QUEMA_AVISO ===
PLAYER: Bells, and a red glow over the rich quarter. The theater is burning!
