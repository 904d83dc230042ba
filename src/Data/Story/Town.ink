// The town's scenes: Saul's burial (the church, then the animals' cemetery), the town hall (Wallace's office, Dana's
// panel) and the rich Saturday, the police station (Harriet's arrest), and the dust of Harriet's stall.

// Saul's burial (mission entierro_saul_iglesia): the mass in the church is played without words; at the grave the
// bishop speaks (BurialPlayManager).
=== ENTIERRO_SAUL_CEMENTERIO ===
BISHOP: Saul, sailor of this city, rest in the ground you crossed the sea to reach.
BISHOP: Earth to earth. The gulls will keep watch over you.
PLAYER: Goodbye, old Saul.

// The mayor, in his office of the town hall (Central_e5) and in the afternoon at the corner of Arthur's street: he asks
// what the city needs (his police walk the streets from the next place that Arthur enters); standing by him brings the
// rich Saturday.
=== WALLACE_DEFAULT ===
WALLACE: Mayor Wallace, at your service. This city needs order, and people who stand by it.
{wallace_mejorar == "off": WALLACE: I ask every good citizen the same question. What does our city need most?}
* {wallace_mejorar == "off"} [PLAYER: More police in the streets.]
    ~ wallace_mejorar = "policia"
    WALLACE: Order. A sensible answer. My constables will walk every street, starting today.
+ {wallace_mejorar == "off"} [PLAYER: I'm new here. I don't know yet.]
    WALLACE: Then look around, and come back with an answer.
* [PLAYER: You can count on me, mayor.] -> WALLACE_APOYO
+ [PLAYER: Good day, mayor.] -> END

=== WALLACE_APOYO ===
~ RSHIP_WALLACE += 15
~ sabado_rico_helper = "rico"
WALLACE: Splendid. On Saturday I will send for you.

// The rich Saturday (day 20): a policeman at Arthur's door, then the mayor in his office (SaturdayWallaceTalk)
=== SABADO_RICO ===
POLICEMAN: Good morning. The mayor sends for you; today is the day he spoke of.
~ sabado_rico_progreso = "inicio"
POLICEMAN: Come with me to the town hall.

=== SABADO_RICO_WALLACE ===
WALLACE: There you are. Tonight the whole city gathers in the market square.
WALLACE: I will speak, and you will stand beside me. The people must see that decent folk are with their mayor.
~ sabado_rico_helper = "reunion"
PLAYER: I will be there.

// A panel in the wall of Wallace's office (DanaSecretDoorManager opens its door)
=== PUERTA_SECRETA_DANA ===
{is_dana_secret_door_open: The panel stands open on a narrow passage behind the wall.|A panel of the wall, worn at the edge where a hand pushes it.}
* {not is_dana_secret_door_open} [PLAYER: Push the panel.] -> PUERTA_SECRETA_DANA_ABRIR
+ [PLAYER: Leave it.] -> END

=== PUERTA_SECRETA_DANA_ABRIR ===
~ is_dana_secret_door_open = true
The panel gives way without a sound.

// The policeman at the door of the police station (Central_d3): who saw Harriet's ritual can report it, and the
// police take her (semana_sangre); Arthur comes along as a witness (PoliceInterrogateMission).
VAR policia_comisaria_hablado = false
=== POLICIA_COMISARIA ===
POLICEMAN: The station is closed to the public. Unless you have something to report.
* {harriet_ritual_lugar3 == "completado" or harriet_ritual_resultado == "mal"} [PLAYER: Harriet does rituals at night in the poor quarter.] -> POLICIA_COMISARIA_DENUNCIA
+ [PLAYER: Nothing to report.] -> END

=== POLICIA_COMISARIA_DENUNCIA ===
~ policia_comisaria_hablado = true
~ semana_sangre_progreso = "detener"
~ semana_sangre = "detener"
POLICEMAN: Rituals, you say. We will bring her in at once. You come along as a witness.

=== SEMANA_SANGRE_HARRIET_ARRESTAR ===
HARRIET: You! You brought them to me.
HARRIET: The ground listens. It will remember your name.

// The dust on Harriet's crates at her stall (Central_b2); while her mission is on, it can be wiped off.
VAR harriet_polvo_limpio = false
=== POLVO_HARRIET ===
{harriet_polvo_limpio: Harriet's crates, clean at last.|Dust as thick as felt lies on Harriet's crates.}

=== POLVO_HARRIET_LIMPIAR ===
Dust as thick as felt lies on Harriet's crates. A rag hangs from the stall.
* [PLAYER: Wipe the dust off.] -> POLVO_HARRIET_LIMPIO
+ [PLAYER: Leave it.] -> END

=== POLVO_HARRIET_LIMPIO ===
~ harriet_polvo_limpio = true
~ harriet_limpiar = "completado"
The wood shines again under the rag.
