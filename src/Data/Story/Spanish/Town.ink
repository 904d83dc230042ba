// Las escenas de la ciudad: el entierro de Saul (la iglesia, después el cementerio de animales), el ayuntamiento (el
// despacho de Wallace, el panel de Dana) y el sábado rico, la comisaría (el arresto de Harriet) y el polvo del puesto de Harriet.

// El entierro de Saul (misión entierro_saul_iglesia): la misa en la iglesia se representa sin palabras; junto a la
// tumba habla el obispo (BurialPlayManager).
=== ENTIERRO_SAUL_CEMENTERIO ===
BISHOP: Saul, marinero de esta ciudad, descansa en la tierra que cruzaste el mar para alcanzar.
BISHOP: Tierra a la tierra. Las gaviotas velarán por ti.
PLAYER: Adiós, viejo Saul.

// El alcalde, en su despacho del ayuntamiento (Central_e5) y por la tarde en la esquina de la calle de Arthur: pregunta
// qué necesita la ciudad (sus policías recorren las calles desde el siguiente lugar al que entra Arthur); ponerse de su
// lado trae el sábado rico.
=== WALLACE_DEFAULT ===
WALLACE: El alcalde Wallace, a su servicio. Esta ciudad necesita orden, y gente que lo defienda.
{wallace_mejorar == "off": WALLACE: A todo buen ciudadano le hago la misma pregunta. ¿Qué es lo que más necesita nuestra ciudad?}
* {wallace_mejorar == "off"} [PLAYER: Más policía en las calles.]
    ~ wallace_mejorar = "policia"
    WALLACE: Orden. Una respuesta sensata. Mis agentes recorrerán todas las calles, desde hoy mismo.
+ {wallace_mejorar == "off"} [PLAYER: Acabo de llegar. Todavía no lo sé.]
    WALLACE: Entonces mire a su alrededor y vuelva con una respuesta.
* [PLAYER: Puede contar conmigo, alcalde.] -> WALLACE_APOYO
+ [PLAYER: Buenos días, alcalde.] -> END

=== WALLACE_APOYO ===
~ RSHIP_WALLACE += 15
~ sabado_rico_helper = "rico"
WALLACE: Espléndido. El sábado mandaré a buscarle.

// El sábado rico (día 20): un policía a la puerta de Arthur, después el alcalde en su despacho (SaturdayWallaceTalk)
=== SABADO_RICO ===
POLICEMAN: Buenos días. El alcalde manda a buscarle; hoy es el día del que le habló.
~ sabado_rico_progreso = "inicio"
POLICEMAN: Acompáñeme al ayuntamiento.

=== SABADO_RICO_WALLACE ===
WALLACE: Ya está aquí. Esta noche toda la ciudad se reúne en la plaza del mercado.
WALLACE: Yo hablaré, y usted estará a mi lado. El pueblo debe ver que la gente decente está con su alcalde.
~ sabado_rico_helper = "reunion"
PLAYER: Allí estaré.

// Un panel en la pared del despacho de Wallace (DanaSecretDoorManager abre su puerta)
=== PUERTA_SECRETA_DANA ===
{is_dana_secret_door_open: El panel está abierto sobre un estrecho pasadizo tras la pared.|Un panel de la pared, gastado en el borde donde lo empuja una mano.}
* {not is_dana_secret_door_open} [PLAYER: Empujar el panel.] -> PUERTA_SECRETA_DANA_ABRIR
+ [PLAYER: Dejarlo.] -> END

=== PUERTA_SECRETA_DANA_ABRIR ===
~ is_dana_secret_door_open = true
El panel cede sin un ruido.

// El policía a la puerta de la comisaría (Central_d3): quien vio el ritual de Harriet puede denunciarlo, y la policía
// se la lleva (semana_sangre); Arthur los acompaña como testigo (PoliceInterrogateMission).
VAR policia_comisaria_hablado = false
=== POLICIA_COMISARIA ===
POLICEMAN: La comisaría está cerrada al público. A menos que tenga algo que denunciar.
* {harriet_ritual_lugar3 == "completado" or harriet_ritual_resultado == "mal"} [PLAYER: Harriet hace rituales de noche en el barrio pobre.] -> POLICIA_COMISARIA_DENUNCIA
+ [PLAYER: Nada que denunciar.] -> END

=== POLICIA_COMISARIA_DENUNCIA ===
~ policia_comisaria_hablado = true
~ semana_sangre_progreso = "detener"
~ semana_sangre = "detener"
POLICEMAN: Rituales, dice. La traeremos ahora mismo. Usted venga con nosotros como testigo.

=== SEMANA_SANGRE_HARRIET_ARRESTAR ===
HARRIET: ¡Usted! Usted los ha traído hasta mí.
HARRIET: La tierra escucha. Recordará su nombre.

// El polvo de las cajas de Harriet en su puesto (Central_b2); mientras su misión sigue, se puede limpiar.
VAR harriet_polvo_limpio = false
=== POLVO_HARRIET ===
{harriet_polvo_limpio: Las cajas de Harriet, limpias por fin.|Un polvo espeso como el fieltro cubre las cajas de Harriet.}

=== POLVO_HARRIET_LIMPIAR ===
Un polvo espeso como el fieltro cubre las cajas de Harriet. Un trapo cuelga del puesto.
* [PLAYER: Quitar el polvo.] -> POLVO_HARRIET_LIMPIO
+ [PLAYER: Dejarlo.] -> END

=== POLVO_HARRIET_LIMPIO ===
~ harriet_polvo_limpio = true
~ harriet_limpiar = "completado"
La madera vuelve a brillar bajo el trapo.
