// The player's screens: the things in Arthur's coat, his papers, the market and the notebook.

// What the coat holds (an item is in it while its <OBJECT>_item is true)
VAR main_archivo_documentos_item = true
VAR llave_almacen_item = true
VAR pipa_item = true
VAR cerillas_item = false
VAR fotografia_item = false
VAR monedero_viejo_item = false
VAR entrada_teatro_item = false
VAR medicina_item = false
VAR lupa_item = false

// The papers: documents and newspapers
VAR carta_henrietta_item = true
VAR contrato_almacen_item = true
VAR journal_dia_1_item = true

=== POCKET_WATCH ===
PLAYER: My father's watch. It has never lost a minute.

=== pipa ===
PLAYER: My pipe. The tobacco ran out a week ago.

=== cerillas ===
PLAYER: Giles's matches. Now I only need tobacco.

=== fotografia ===
PLAYER: Henry, Emily and old Saul, young and laughing, under a sky with a comet.

=== entrada_teatro ===
PLAYER: A ticket for The King in Yellow. Row nine, at eight.

=== medicina ===
PLAYER: Dana's little bottle. It smells of the same tea.

=== lupa ===
PLAYER: Lucas's magnifying glass. The city hides in plain sight, he says.

=== thomas_club_tarjeta ===
PLAYER: Thomas's card. The club's door knows it.

=== warehouse_empty ===
PLAYER: The warehouse is empty. Nothing to sell, nothing to count.

// A document's pages: one knot a page
=== carta_henrietta_PAGE0 ===
Dear Arthur, the house is too quiet since you left. Write to me when you can.

=== carta_henrietta_PAGE1 ===
Do not trust the prices at the market this week. Your aunt, Henrietta.

=== contrato_almacen_PAGE0 ===
The warehouse on the docks is let to Arthur for the season, its goods his own.

=== journal_dia_1_PAGE0 ===
THE DAILY JOURNAL. A ship from the south lies in the harbour.

=== journal_dia_1_PAGE1 ===
The town hall clock is to be repaired before the festival.

=== journal_dia_1_PAGE2 ===
Market prices of the day.

// Harriet's stall at the market
=== harriet_stall ===
PLAYER: Harriet's stall. She waves me over.
{harriet_gallina != "completado": She asks whether I have seen her chicken.}
~ addQuest("harriet_gallina", "*HARRIET_GALLINA_1")
SHOP: HARRIET
PLAYER: Another day's trade.

// The notebook: a mission's name and its notes
=== harriet_gallina_NAME ===
Harriet's chicken

=== HARRIET_GALLINA_1 ===
Harriet has lost her chicken somewhere in the market.

=== thomas_puros_NAME ===
Thomas's cigars

=== THOMAS_PUROS_1 ===
Thomas wants a box of cigars from the harbour.

=== NOT_ENOUGH_MONEY_TO_TRAVEL ===
I can't pay the coachman for that trip.
