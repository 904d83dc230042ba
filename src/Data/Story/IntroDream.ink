// The dream of the first night (and of the dream days): Henry, dead, speaks to the player.
// The dream ends when sueno_henry is "completado" (IntroDreamManager sets it back to "false").
VAR sueno_henry = "false"

=== INTRO_DREAM_HENRY ===
HENRY: You came, {PLAYER_NAME}. I knew you would.
PLAYER: Henry? You are... You can't be here.
HENRY: The city will not let you go. Nor me. Not yet.
HENRY: Wake up. Wake up and look at them, all of them.
~ sueno_henry = "completado"
-> END
