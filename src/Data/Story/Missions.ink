// Conversations and missions: Lucas's walk in the rich quarter (Rich_a3), Dana's pain, Harriet's ritual and the
// hut of Abdul, the truth under the church (Ancient_Lair).

// Lucas, in the street before Arthur's house. Until his mission starts he only chats.
=== LUCAS_DEFAULT ===
~ MakeRandomNumber(0, 2)
{RANDOM_INK == 0: LUCAS: Morning. Too early for a walk; my legs wake up after nine.|LUCAS: Morning. The streets are still asleep.}
+ [PLAYER: Good morning to you.] -> END

// Lucas's walk (mission lucas_paseo_rico): he asks Arthur to walk three streets of the rich quarter, hears what he
// saw, and gives him his magnifying glass.
=== LUCAS_PASEO_RICO ===
{lucas_paseo_rico_progreso == "blank": LUCAS: There you are. I have been waiting for someone to walk with.}
{lucas_paseo_rico_progreso == "blank": LUCAS: Walk three streets of the rich quarter and tell me what you see. Nobody looks at this city anymore.}
{lucas_paseo_rico_progreso == "enproceso" and lucas_paseo_rico != "completado": LUCAS: Three streets. Come back before the lamps are lit.}
{lucas_paseo_rico_progreso == "enproceso" and lucas_paseo_rico == "completado": LUCAS: Back already? Well, what did you see?}
{lucas_paseo_rico_progreso == "completado": LUCAS: Look closer. This city hides in plain sight.}
* {lucas_paseo_rico_progreso == "blank"} [PLAYER: I will walk them for you.] -> LUCAS_PASEO_RICO_ACEPTAR
+ {lucas_paseo_rico_progreso == "blank"} [PLAYER: Not today, Lucas.] -> LUCAS_PASEO_RICO_RECHAZAR
* {lucas_paseo_rico == "completado"} [PLAYER: Tell him about the three streets.] -> LUCAS_PASEO_RICO_CONTAR

=== LUCAS_PASEO_RICO_ACEPTAR ===
~ lucas_paseo_rico_progreso = "enproceso"
~ lucas_paseo_rico_conteo = 3
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_1")
~ AddDailyNote("Lucas asked me to walk three streets of the rich quarter and tell him what I saw.")
LUCAS: Three streets. Come back before the lamps are lit.
-> END

=== LUCAS_PASEO_RICO_CONTAR ===
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_3")
LUCAS: Every house with its curtains drawn, and every curtain moving. Yes. You have the eyes for it.
* [PLAYER: Take the magnifying glass he holds out.] -> LUCAS_PASEO_RICO_LUPA

=== LUCAS_PASEO_RICO_LUPA ===
~ lucas_paseo_rico_progreso = "completado"
~ lupa_item = true
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_4")
LUCAS: My eyes are too old for it. Look closer. This city hides in plain sight.

=== LUCAS_PASEO_RICO_RECHAZAR ===
LUCAS: Then another day. Or never; the city doesn't mind.
-> END

// Said when the third street is walked (MissionDataManager.CheckPaseoRichNeighbourhood)
=== LUCAS_PASEO_RICO_COMPLETADO ===
~ addQuest("lucas_paseo_rico", "*LUCAS_PASEO_RICO_2")
PLAYER: Three streets of the rich quarter. I should tell Lucas what I saw.
~ lucas_paseo_rico = "completado"

=== lucas_paseo_rico_NAME ===
Lucas's walk

=== LUCAS_PASEO_RICO_1 ===
Lucas asked me to walk three streets of the rich quarter before night.

=== LUCAS_PASEO_RICO_2 ===
I walked the three streets. The houses watched me back.

=== LUCAS_PASEO_RICO_3 ===
I told Lucas what I saw. He listened with his eyes closed, as if he walked with me.

=== LUCAS_PASEO_RICO_4 ===
Lucas gave me his magnifying glass. This city hides in plain sight, he says.

// Dana's welcome: her tea for the new neighbour, and a bottle of her potion (the pain starts the next day).
=== DANA_DEFAULT ===
{dana_bienvenida_progreso == "blank": DANA: You must be the one living in Henry's house. I'm Dana. Welcome to the quarter!}
{dana_bienvenida_progreso == "blank": DANA: I brought you a cup of my tea, still warm. Everyone who comes to stay has one.}
{dana_bienvenida_progreso == "bebido": DANA: Keep my little bottle close, dear.}
{dana_bienvenida_progreso == "rechazado": DANA: Good day, neighbour.}
* {dana_bienvenida_progreso == "blank"} [PLAYER: Drink the tea.] -> DANA_BIENVENIDA_BEBER
* {dana_bienvenida_progreso == "blank"} [PLAYER: No, thank you.] -> DANA_BIENVENIDA_RECHAZAR

=== DANA_BIENVENIDA_BEBER ===
~ dana_bienvenida_bebe = true
~ dana_bienvenida_progreso = "bebido"
~ medicina_item = true
DANA: There. And keep this bottle in your coat: a sip of it, should your stomach ever complain.

=== DANA_BIENVENIDA_RECHAZAR ===
~ dana_bienvenida_progreso = "rechazado"
DANA: As you wish. The city isn't for everyone.

// Dana's pain: the poison comes back while the game minutes pass (DanaPainManager names the warnings from the second
// on); a sip of the potion calms it.
=== DANA_DOLOR_AVISO ===
PLAYER: A sharp pain in my belly. Dana's tea... It burns.

=== DANA_DOLOR_AVISO_RECURSIVO_2 ===
PLAYER: The pain again. I need the potion.
* [PLAYER: Drink a sip.] -> DANA_POCION_SORBO
+ [PLAYER: Bear it.] -> END

=== DANA_DOLOR_AVISO_RECURSIVO_3 ===
PLAYER: It is worse now. My hands shake.
* [PLAYER: Drink a sip.] -> DANA_POCION_SORBO
+ [PLAYER: Bear it.] -> END

=== DANA_POCION_SORBO ===
~ TakePotionSip()
PLAYER: Bitter. The pain goes quiet, for now.

=== DANA_MEDICINA_AVISO ===
PLAYER: The bottle is empty. I must find Dana.

// Harriet's ritual, at the third place: done well, the hut of Abdul; done badly, the hospital.
=== HARRIET_RITUAL_LUGAR3 ===
HARRIET: The last circle. Say the words as I taught you.
* [PLAYER: Say the words.] -> HARRIET_RITUAL_BIEN
* [PLAYER: Say nothing.] -> HARRIET_RITUAL_MAL

=== HARRIET_RITUAL_BIEN ===
~ harriet_ritual_lugar3 = "completado"
HARRIET: The ground listens. Go, before it answers.
~ harriet_ritual_resultado = "bien"

=== HARRIET_RITUAL_MAL ===
HARRIET: No! You broke it!
~ harriet_ritual_resultado = "mal"

// In the hut of Abdul: the grimoire, then home to sleep
=== abdul_grimorio ===
PLAYER: A grimoire bound in skin. The pages are warm.
* [PLAYER: Take it.] -> ABDUL_GRIMORIO_COGER
+ [PLAYER: Leave it.] -> END

=== ABDUL_GRIMORIO_COGER ===
~ addQuest("harriet_ritual", "*HARRIET_RITUAL_2")
PLAYER: It is heavier than it looks. Time to go home.
~ harriet_ritual_resultado = "grimorio"

=== harriet_ritual_NAME ===
Harriet's ritual

=== HARRIET_RITUAL_2 ===
I took the grimoire from the hut of Abdul.

// The truth under the church: the servant and the thing below (Ancient_Lair)
=== VERDAD_BAJAR ===
PLAYER: The stairs behind the altar go down, and down.
* [PLAYER: Go down.] -> VERDAD_ABAJO
+ [PLAYER: Not yet.] -> END

=== VERDAD_ABAJO ===
~ verdad_revelada = "abajo"

=== SIRVIENTE_SOMBRA ===
SERVANT: You came at last. The master waits below. Follow me.
~ verdad_sirviente = true

=== SOGGOTH ===
MASTER: Henry came too. He did not understand.
~ helper_pause_truth = "start"
~ EraseShadow()
MASTER: You will.
~ verdad_soggoth = true

VAR verdad_sirviente = false
VAR verdad_soggoth = false
VAR harriet_ritual = "off"
