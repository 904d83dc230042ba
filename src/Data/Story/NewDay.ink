// The new day's banner: NewDayTransition shows the first line of NEW_DAY.D<n> and the day's number.
// (From days 2 to 7 the stitch is the number of the day that begins: D8 is the second Monday.)
=== NEW_DAY ===
= D1
Monday
= D2
Tuesday
= D3
Wednesday
= D4
Thursday
= D5
Friday
= D6
Saturday
= D7
Sunday
= D8
Monday
