// Las páginas de la galería de finales: la primera línea de cada nudo es el título del final (página derecha);
// las siguientes, lo que cuenta la página izquierda bajo el nombre de quien lo alcanzó.
=== ENDING_JULIET ===
Con Juliet
Arthur y Juliet se fueron juntos de la ciudad.
=== ENDING_JULIETF ===
Sin Juliet
Arthur se fue de la ciudad sin Juliet.
=== ENDING_CARROMATO ===
El carromato
Arthur se fue de la ciudad en el carromato.
=== ENDING_DORIS ===
Doris
Doris tuvo la última palabra.
=== ENDING_SECRETO ===
La ciudad soñada
Arthur soñó la ciudad hasta su final.
=== ENDING_SECRETOF ===
La ciudad soñada, perdida
El sueño de la ciudad terminó sin Arthur.
=== ENDING_HARRIET ===
Harriet
Arthur se quedó junto a Harriet.
=== ENDING_HARRIETF ===
Harriet, sola
Harriet siguió sola.
=== ENDING_CTHULHU ===
Lo que duerme debajo
Algo despertó bajo la ciudad.
=== ENDING_SAUL ===
Saul
Arthur siguió a Saul.
