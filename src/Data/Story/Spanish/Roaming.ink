// Las sombras de las calles: un vecino del barrio rico, que conoce al viejo Saul, y un policía. Los NPC de las rutinas:
// Saul en la fuente, con la llave de Emily; Giles en la esquina, con cerillas para la pipa de Arthur (la charla de
// Wallace, por la tarde en la esquina, está en Town.ink).
=== STRANGER_RICH ===
STRANGER: ¿El viejo Saul? El marinero de la barba gris. Todas las mañanas da de comer a las palomas en la fuente.
~ DESCRIPCION_SAUL = true
-> END

=== POLICEMAN ===
POLICEMAN: Circule, caballero. Aquí no hay nada que ver.
-> END

=== SAUL_DEFAULT ===
SAUL: Usted es quien vive en la casa de Henry. Me hablaba de usted.
{not llave_emily: SAUL: Emily me pidió que le diera su llave. No le abre la puerta a nadie, pero quiere que usted entre.}
{not llave_emily: SAUL: Y esta fotografía: Henry, Emily y yo, el verano del cometa.}
~ llave_emily = true
~ fotografia_item = true
SAUL: Ahora deje que un viejo marinero dé de comer a sus palomas.

=== GILES_DEFAULT ===
GILES: ¡Periódicos, tabaco, cerillas! El quiosco de Giles, en la calle de las tiendas.
{not cerillas_item: GILES: Esa pipa suya está fría, caballero. Una caja de cerillas, por cortesía del quiosco.}
~ cerillas_item = true
