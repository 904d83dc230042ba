// The city's streets: what Arthur thinks of the things he looks at (a knot named as the object), the doors that
// don't let him in (a knot named as the place) and the places that send him out when they close (PLACE_KICK).

=== BUZON_ARTHUR ===
My letterbox. Empty, as every morning since Henry's death.

=== TUMBA_MASCOTA ===
"Here lies Biscuit, a good dog." Even the dogs of this district have marble.

=== VITRINA_ANTIGUEDADES ===
Clocks, compasses, a stuffed owl. Everything here belonged to someone who is gone.

=== EMILY_HOUSE ===
Locked. Emily doesn't open to strangers.

=== GAIL_ANTIQUES ===
The antiques shop is closed.

=== GAIL_ANTIQUES_KICK ===
GAIL: We are closing, dear. Come back tomorrow.

=== THOMAS_SHOP ===
{thomas_club == "on": Closed. A card on the door: the club opens at ten tonight.|Closed. The sign on the door says it opens at half past nine.}

=== THOMAS_SHOP_KICK ===
THOMAS: Closing time. Out you go.

=== STRANGER_RICH_A3 ===
STRANGER: Another grey morning in the finest street of the city.
* [PLAYER: Did you know Henry?]
    STRANGER: Everybody knew the doctor. Nobody asks about him any more.
* [PLAYER: Good morning.]
    STRANGER: Is it?

=== TOPHATS_CLUB_PUERTA ===
{thomas_club == "on": STRANGER: A night of the club. Mr Thomas lets everyone in tonight.|STRANGER: Members only. No card, no club.}
* {thomas_club == "on" and not thomas_club_tarjeta_item} [PLAYER: Take the card that he holds out.]
    ~ thomas_club_tarjeta_item = true
    STRANGER: Mr Thomas's card. Show it at this door, any day the shop is open.

=== ACANTILADO ===
The cliff drops straight into the sea. Better not to go any closer.

=== CALLEJON_GAIL ===
There is a light in Gail's alley, at this hour.
