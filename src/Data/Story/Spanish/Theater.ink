// La ópera (Rich_a1) y su obra, «El Rey de Amarillo»: la entrada, el portero, los avisos del acomodador, los actos
// (Theater_Play) y la noche en que arde.

=== taquilla_teatro ===
{theater_play != "on": PLAYER: La taquilla está cerrada. Un cartel anuncia El Rey de Amarillo, la noche de gala, a las ocho.}
{theater_play == "on" and entrada_teatro: PLAYER: Ya tengo mi entrada para esta noche.}
* {theater_play == "on" and not entrada_teatro} [PLAYER: Pedir una entrada.] -> TAQUILLA_TEATRO_ENTRADA

=== TAQUILLA_TEATRO_ENTRADA ===
~ entrada_teatro = true
~ entrada_teatro_item = true
PLAYER: El taquillero desliza sobre el mostrador la última entrada de platea. Fila nueve, a las ocho.

// En la puerta (InteriorChangeCollider de OPERA_THEATER): la entrada deja pasar al jugador
=== THEATER_USHER ===
{entrada_teatro: ATTENDANT: Buenas noches. Su entrada, por favor.|ATTENDANT: Sin entrada no hay función. La taquilla está a su izquierda.}
* {entrada_teatro} [PLAYER: Dar la entrada.] -> THEATER_USHER_ENTRADA
+ {not entrada_teatro} [PLAYER: Volveré.] -> END

=== THEATER_USHER_ENTRADA ===
~ ha_dado_entrada = true
ATTENDANT: Gracias. El vestíbulo está abierto; le avisaremos para ocupar su asiento.

=== THEATER_ATTENDANT ===
ATTENDANT: La función empieza a las ocho. Yo le avisaré.

// Los avisos del acomodador en el vestíbulo (TheaterPlayManager), y luego la obra
=== PLAY_WARNING_0 ===
{pause_helper == "parto": ATTENDANT: El entreacto termina, damas y caballeros.|ATTENDANT: Damas y caballeros, la función empieza dentro de media hora.}

=== PLAY_WARNING_1 ===
ATTENDANT: Un cuarto de hora, damas y caballeros.

=== PLAY_WARNING_2 ===
ATTENDANT: Cinco minutos. Por favor, pasen a la platea.

=== PLAY_WARNING_3 ===
ATTENDANT: A sus asientos, por favor. Se alza el telón.

=== START_ACT_2 ===
ATTENDANT: Empieza el segundo acto. A sus asientos, por favor.

// Los actos (la pista de diálogo del timeline de cada acto en Theater_Play): el jugador, sentado, se duerme o interrumpe
=== ACT_1_PLAY ===
PLAYER: El Rey habla y habla desde su palacio de Carcosa. El asiento es blando, la sala cálida y oscura.
PLAYER: Se me cierran los ojos...
* [PLAYER: Dejar que se cierren.]
    ~ pause_helper = "perfecto"
    ~ teatro_interrupcion = "dormir"
    PLAYER: Solo un momento.
* [PLAYER: Gritar a los actores para despertar la obra.]
    ~ teatro_interrupcion = "echar"
    ~ entrada_teatro_item = false
    ATTENDANT: ¡Caballero! Está molestando a la función. Fuera, ahora mismo.

=== ACT_2_PLAY ===
PLAYER: A orillas del lago de Hali canta Cassilda, y caen las máscaras. Todas menos una.
~ pause_helper = "fin"
PLAYER: El desconocido no lleva máscara. Esa es su cara.

=== END_ACT_1_PLAY ===
ATTENDANT: Entreacto. El segundo acto empieza a las nueve y media.

=== END_ACT_2_PLAY ===
Cae el telón sobre Carcosa. A Arthur le pesa la cabeza; los aplausos suenan muy lejos.

// La noche en que arde el teatro (TheaterBurns, día 14 después de las once)
=== TEATRO_QUEMA_AVISO ===
PLAYER: Campanas, y un resplandor rojo sobre el barrio rico. ¡El teatro está ardiendo!
