// El sueño de la primera noche (y de los días de sueño): Henry, muerto, habla al jugador.
// El sueño acaba cuando sueno_henry es "completado" (IntroDreamManager lo devuelve a "false").
VAR sueno_henry = "false"

=== INTRO_DREAM_HENRY ===
HENRY: Has venido, {PLAYER_NAME}. Sabía que vendrías.
PLAYER: ¿Henry? Tú estás... No puedes estar aquí.
HENRY: La ciudad no te dejará marchar. Ni a mí. Todavía no.
HENRY: Despierta. Despierta y míralos, a todos ellos.
~ sueno_henry = "completado"
-> END
