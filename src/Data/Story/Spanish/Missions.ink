// Conversaciones y misiones: el paseo de Lucas por el barrio rico (Rich_a3), el dolor de Dana, el ritual de Harriet y
// la choza de Abdul, la verdad bajo la iglesia (Ancient_Lair).

// Lucas, en la calle delante de la casa de Arthur. Hasta que empieza su misión solo charla.
=== LUCAS_DEFAULT ===
~ MakeRandomNumber(0, 2)
{RANDOM_INK == 0: LUCAS: Buenos días. Es pronto para pasear; mis piernas no despiertan hasta las nueve.|LUCAS: Buenos días. Las calles todavía duermen.}
+ [PLAYER: Buenos días tenga usted.] -> END

// El paseo de Lucas (misión lucas_paseo_rico): pide a Arthur que recorra tres calles del barrio rico, escucha lo que
// vio y le da su lupa.
=== LUCAS_PASEO_RICO ===
{lucas_paseo_rico_progreso == "blank": LUCAS: Ahí está. Llevo un rato esperando a alguien con quien pasear.}
{lucas_paseo_rico_progreso == "blank": LUCAS: Recorra tres calles del barrio rico y cuénteme lo que vea. Ya nadie mira esta ciudad.}
{lucas_paseo_rico_progreso == "enproceso" and lucas_paseo_rico != "completado": LUCAS: Tres calles. Vuelva antes de que enciendan las farolas.}
{lucas_paseo_rico_progreso == "enproceso" and lucas_paseo_rico == "completado": LUCAS: ¿Ya de vuelta? A ver, ¿qué ha visto?}
{lucas_paseo_rico_progreso == "completado": LUCAS: Mire más de cerca. Esta ciudad se esconde a la vista de todos.}
* {lucas_paseo_rico_progreso == "blank"} [PLAYER: Las recorreré por usted.] -> LUCAS_PASEO_RICO_ACEPTAR
+ {lucas_paseo_rico_progreso == "blank"} [PLAYER: Hoy no, Lucas.] -> LUCAS_PASEO_RICO_RECHAZAR
* {lucas_paseo_rico == "completado"} [PLAYER: Contarle lo de las tres calles.] -> LUCAS_PASEO_RICO_CONTAR

=== LUCAS_PASEO_RICO_ACEPTAR ===
~ lucas_paseo_rico_progreso = "enproceso"
~ lucas_paseo_rico_conteo = 3
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_1")
~ AddDailyNote("Lucas me pidió que recorriera tres calles del barrio rico y le contara lo que viera.")
LUCAS: Tres calles. Vuelva antes de que enciendan las farolas.
-> END

=== LUCAS_PASEO_RICO_CONTAR ===
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_3")
LUCAS: Todas las casas con las cortinas echadas, y todas las cortinas moviéndose. Sí. Tiene usted ojo para esto.
* [PLAYER: Coger la lupa que me tiende.] -> LUCAS_PASEO_RICO_LUPA

=== LUCAS_PASEO_RICO_LUPA ===
~ lucas_paseo_rico_progreso = "completado"
~ lupa_item = true
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_4")
LUCAS: Mis ojos ya son demasiado viejos para ella. Mire más de cerca. Esta ciudad se esconde a la vista de todos.

=== LUCAS_PASEO_RICO_RECHAZAR ===
LUCAS: Entonces otro día. O nunca; a la ciudad le da igual.
-> END

// Se dice al recorrer la tercera calle (MissionDataManager.CheckPaseoRichNeighbourhood)
=== LUCAS_PASEO_RICO_COMPLETADO ===
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_2")
PLAYER: Tres calles del barrio rico. Debería contarle a Lucas lo que he visto.
~ lucas_paseo_rico = "completado"

=== lucas_paseo_rico_NAME ===
El paseo de Lucas

=== LUCAS_PASEO_RICO_1 ===
Lucas me pidió que recorriera tres calles del barrio rico antes de la noche.

=== LUCAS_PASEO_RICO_2 ===
Recorrí las tres calles. Las casas me devolvían la mirada.

=== LUCAS_PASEO_RICO_3 ===
Le conté a Lucas lo que vi. Escuchó con los ojos cerrados, como si paseara conmigo.

=== LUCAS_PASEO_RICO_4 ===
Lucas me dio su lupa. Esta ciudad se esconde a la vista de todos, dice.

// La bienvenida de Dana: su té para el vecino nuevo y un frasco de su poción (el dolor empieza al día siguiente).
=== DANA_DEFAULT ===
{dana_bienvenida_progreso == "blank": DANA: Tú debes de ser quien vive en la casa de Henry. Soy Dana. ¡Te doy la bienvenida al barrio!}
{dana_bienvenida_progreso == "blank": DANA: Te he traído una taza de mi té, todavía caliente. Todo el que viene a quedarse toma una.}
{dana_bienvenida_progreso == "bebido": DANA: Ten mi frasquito a mano, cielo.}
{dana_bienvenida_progreso == "rechazado": DANA: Que tengas un buen día.}
* {dana_bienvenida_progreso == "blank"} [PLAYER: Beber el té.] -> DANA_BIENVENIDA_BEBER
* {dana_bienvenida_progreso == "blank"} [PLAYER: No, gracias.] -> DANA_BIENVENIDA_RECHAZAR

=== DANA_BIENVENIDA_BEBER ===
~ dana_bienvenida_bebe = true
~ dana_bienvenida_progreso = "bebido"
~ medicina_item = true
DANA: Eso es. Y guarda este frasco en el abrigo: un sorbo, si alguna vez se te queja el estómago.

=== DANA_BIENVENIDA_RECHAZAR ===
~ dana_bienvenida_progreso = "rechazado"
DANA: Como quieras. La ciudad no es para todo el mundo.

// El dolor de Dana: el veneno vuelve mientras pasan los minutos de juego (DanaPainManager nombra los avisos desde el
// segundo); un sorbo de la poción lo calma.
=== DANA_DOLOR_AVISO ===
PLAYER: Un dolor agudo en el vientre. El té de Dana... Quema.

=== DANA_DOLOR_AVISO_RECURSIVO_2 ===
PLAYER: Otra vez el dolor. Necesito la poción.
* [PLAYER: Beber un sorbo.] -> DANA_POCION_SORBO
+ [PLAYER: Aguantarlo.] -> END

=== DANA_DOLOR_AVISO_RECURSIVO_3 ===
PLAYER: Ahora es peor. Me tiemblan las manos.
* [PLAYER: Beber un sorbo.] -> DANA_POCION_SORBO
+ [PLAYER: Aguantarlo.] -> END

=== DANA_POCION_SORBO ===
~ TakePotionSip()
PLAYER: Amarga. El dolor se calla, por ahora.

=== DANA_MEDICINA_AVISO ===
PLAYER: El frasco está vacío. Tengo que encontrar a Dana.

// El ritual de Harriet, en el tercer lugar: bien hecho, la choza de Abdul; mal hecho, el hospital.
=== HARRIET_RITUAL_LUGAR3 ===
HARRIET: El último círculo. Di las palabras como te enseñé.
* [PLAYER: Decir las palabras.] -> HARRIET_RITUAL_BIEN
* [PLAYER: No decir nada.] -> HARRIET_RITUAL_MAL

=== HARRIET_RITUAL_BIEN ===
~ harriet_ritual_lugar3 = "completado"
HARRIET: La tierra escucha. Vete, antes de que responda.
~ harriet_ritual_resultado = "bien"

=== HARRIET_RITUAL_MAL ===
HARRIET: ¡No! ¡Lo has roto!
~ harriet_ritual_resultado = "mal"

// En la choza de Abdul: el grimorio, y luego a casa a dormir
=== abdul_grimorio ===
PLAYER: Un grimorio encuadernado en piel. Las páginas están tibias.
* [PLAYER: Cogerlo.] -> ABDUL_GRIMORIO_COGER
+ [PLAYER: Dejarlo.] -> END

=== ABDUL_GRIMORIO_COGER ===
~ addQuest("harriet_ritual", "*HARRIET_RITUAL_2")
PLAYER: Pesa más de lo que parece. Es hora de volver a casa.
~ harriet_ritual_resultado = "grimorio"

=== harriet_ritual_NAME ===
El ritual de Harriet

=== HARRIET_RITUAL_2 ===
Cogí el grimorio de la choza de Abdul.

// La verdad bajo la iglesia: el sirviente y lo que hay debajo (Ancient_Lair)
=== VERDAD_BAJAR ===
PLAYER: La escalera de detrás del altar baja, y baja.
* [PLAYER: Bajar.] -> VERDAD_ABAJO
+ [PLAYER: Todavía no.] -> END

=== VERDAD_ABAJO ===
~ verdad_revelada = "abajo"

=== SIRVIENTE_SOMBRA ===
SERVANT: Por fin has venido. El amo espera abajo. Sígueme.
~ verdad_sirviente = true

=== SOGGOTH ===
MASTER: Henry también vino. No lo entendió.
~ helper_pause_truth = "start"
~ EraseShadow()
MASTER: Tú lo entenderás.
~ verdad_soggoth = true

VAR verdad_sirviente = false
VAR verdad_soggoth = false
VAR harriet_ritual = "off"
