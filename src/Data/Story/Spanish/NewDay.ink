// El cartel del nuevo día: NewDayTransition muestra la primera línea de NEW_DAY.D<n> y el número del día.
// (De los días 2 a 7 el stitch es el número del día que empieza: D8 es el segundo lunes.)
=== NEW_DAY ===
= D1
Lunes
= D2
Martes
= D3
Miércoles
= D4
Jueves
= D5
Viernes
= D6
Sábado
= D7
Domingo
= D8
Lunes
