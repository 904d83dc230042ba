// Las calles de la ciudad: lo que Arthur piensa de las cosas que mira (un nudo con el nombre del objeto), las puertas
// que no le dejan entrar (un nudo con el nombre del lugar) y los lugares que lo echan al cerrar (LUGAR_KICK).

=== BUZON_ARTHUR ===
Mi buzón. Vacío, como cada mañana desde la muerte de Henry.

=== TUMBA_MASCOTA ===
«Aquí yace Biscuit, un buen perro.» Hasta los perros de este barrio tienen mármol.

=== VITRINA_ANTIGUEDADES ===
Relojes, brújulas, un búho disecado. Todo lo que hay aquí fue de alguien que ya no está.

=== EMILY_HOUSE ===
Cerrada con llave. Emily no abre a desconocidos.

=== GAIL_ANTIQUES ===
La tienda de antigüedades está cerrada.

=== GAIL_ANTIQUES_KICK ===
GAIL: Vamos a cerrar, cielo. Vuelve mañana.

=== THOMAS_SHOP ===
{thomas_club == "on": Cerrado. Una tarjeta en la puerta: el club abre esta noche a las diez.|Cerrado. El cartel de la puerta dice que abre a las nueve y media.}

=== THOMAS_SHOP_KICK ===
THOMAS: Es la hora de cerrar. A la calle.

=== STRANGER_RICH_A3 ===
STRANGER: Otra mañana gris en la mejor calle de la ciudad.
* [PLAYER: ¿Conocía usted a Henry?]
    STRANGER: Todo el mundo conocía al doctor. Ya nadie pregunta por él.
* [PLAYER: Buenos días.]
    STRANGER: ¿Usted cree?

=== TOPHATS_CLUB_PUERTA ===
{thomas_club == "on": STRANGER: Noche de club. Esta noche el señor Thomas deja entrar a todo el mundo.|STRANGER: Solo socios. Sin tarjeta no hay club.}
* {thomas_club == "on" and not thomas_club_tarjeta_item} [PLAYER: Coger la tarjeta que me tiende.]
    ~ thomas_club_tarjeta_item = true
    STRANGER: La tarjeta del señor Thomas. Enséñela en esta puerta cualquier día que la tienda esté abierta.

=== ACANTILADO ===
El acantilado cae a pico sobre el mar. Mejor no acercarse más.

=== CALLEJON_GAIL ===
Hay luz en el callejón de Gail, a estas horas.
