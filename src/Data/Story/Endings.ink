// The endings gallery's pages: each knot's first line is the ending's title (the right page), the lines after
// it are what the left page tells below the name of the player who reached it.
=== ENDING_JULIET ===
With Juliet
Arthur and Juliet left the city together.
=== ENDING_JULIETF ===
Without Juliet
Arthur left the city without Juliet.
=== ENDING_CARROMATO ===
The caravan
Arthur left the city in the caravan.
=== ENDING_DORIS ===
Doris
Doris had the last word.
=== ENDING_SECRETO ===
The dreamed city
Arthur dreamed the city to its end.
=== ENDING_SECRETOF ===
The dreamed city, lost
The dream of the city ended without Arthur.
=== ENDING_HARRIET ===
Harriet
Arthur stood by Harriet.
=== ENDING_HARRIETF ===
Harriet, alone
Harriet went on alone.
=== ENDING_CTHULHU ===
What sleeps below
Something beneath the city woke.
=== ENDING_SAUL ===
Saul
Arthur followed Saul.
