// The shadows of the streets: a citizen of the rich district, who knows old Saul, and a policeman. The NPCs of the
// routines: Saul at the fountain, with Emily's key; Giles at the corner, with matches for Arthur's pipe (Wallace's talk,
// at the corner in the afternoon, is in Town.ink).
=== STRANGER_RICH ===
STRANGER: Old Saul? The sailor with the grey beard. He feeds the pigeons at the fountain every morning.
~ DESCRIPCION_SAUL = true
-> END

=== POLICEMAN ===
POLICEMAN: Move along, sir. Nothing to see here.
-> END

=== SAUL_DEFAULT ===
SAUL: You are the one living in Henry's house. He spoke of you.
{not llave_emily: SAUL: Emily asked me to give you her key. She won't open her door to anyone, but she wants you to come in.}
{not llave_emily: SAUL: And this photograph: Henry, Emily and me, the summer of the comet.}
~ llave_emily = true
~ fotografia_item = true
SAUL: Now let an old sailor feed his pigeons.

=== GILES_DEFAULT ===
GILES: Papers, tobacco, matches! Giles's kiosk, in the shopping street.
{not cerillas_item: GILES: That pipe of yours is cold, sir. A box of matches, with the kiosk's compliments.}
~ cerillas_item = true
