// The new day's banner: NewDayTransition shows the first line of NEW_DAY.D<n> and the day's number.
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
