// The shadows of the streets: a citizen of the rich district, who knows old Saul, and a policeman.
=== STRANGER_RICH ===
STRANGER: Old Saul? The sailor with the grey beard. He feeds the pigeons at the fountain every morning.
~ DESCRIPCION_SAUL = true
-> END

=== POLICEMAN ===
POLICEMAN: Move along, sir. Nothing to see here.
-> END
