// Las pantallas del jugador: las cosas del abrigo de Arthur, sus papeles, el mercado y el cuaderno.

// Lo que lleva el abrigo (una cosa está en él mientras su <OBJETO>_item es true)
VAR main_archivo_documentos_item = true
VAR llave_almacen_item = true
VAR pipa_item = true
VAR cerillas_item = false
VAR fotografia_item = false
VAR monedero_viejo_item = false
VAR entrada_teatro_item = false
VAR medicina_item = false
VAR lupa_item = false

// Los papeles: documentos y periódicos
VAR carta_henrietta_item = true
VAR contrato_almacen_item = true
VAR journal_dia_1_item = true

=== POCKET_WATCH ===
PLAYER: El reloj de mi padre. Nunca ha perdido un minuto.

=== pipa ===
PLAYER: Mi pipa. El tabaco se acabó hace una semana.

=== cerillas ===
PLAYER: Las cerillas de Giles. Ahora solo me falta tabaco.

=== fotografia ===
PLAYER: Henry, Emily y el viejo Saul, jóvenes y riendo, bajo un cielo con un cometa.

=== entrada_teatro ===
PLAYER: Una entrada para El Rey de Amarillo. Fila nueve, a las ocho.

=== medicina ===
PLAYER: El frasquito de Dana. Huele al mismo té.

=== lupa ===
PLAYER: La lupa de Lucas. La ciudad se esconde a la vista de todos, dice.

=== thomas_club_tarjeta ===
PLAYER: La tarjeta de Thomas. La puerta del club la conoce.

=== warehouse_empty ===
PLAYER: El almacén está vacío. Nada que vender, nada que contar.

// Las páginas de un documento: un nudo por página
=== carta_henrietta_PAGE0 ===
Querido Arthur: la casa está demasiado callada desde que te fuiste. Escríbeme cuando puedas.

=== carta_henrietta_PAGE1 ===
No te fíes de los precios del mercado esta semana. Tu tía, Henrietta.

=== contrato_almacen_PAGE0 ===
El almacén de los muelles se arrienda a Arthur por la temporada, y sus mercancías son suyas.

=== journal_dia_1_PAGE0 ===
THE DAILY JOURNAL. Un barco del sur está fondeado en el puerto.

=== journal_dia_1_PAGE1 ===
El reloj del ayuntamiento se reparará antes de las fiestas.

=== journal_dia_1_PAGE2 ===
Precios del mercado del día.

// El puesto de Harriet en el mercado
=== harriet_stall ===
PLAYER: El puesto de Harriet. Me hace señas para que me acerque.
{harriet_gallina != "completado": Me pregunta si he visto su gallina.}
~ addQuest("harriet_gallina", "*HARRIET_GALLINA_1")
SHOP: HARRIET
PLAYER: Otro día de negocios.

// El cuaderno: el nombre de una misión y sus notas
=== harriet_gallina_NAME ===
La gallina de Harriet

=== HARRIET_GALLINA_1 ===
Harriet ha perdido su gallina en algún lugar del mercado.

=== thomas_puros_NAME ===
Los puros de Thomas

=== THOMAS_PUROS_1 ===
Thomas quiere una caja de puros del puerto.

=== NOT_ENOUGH_MONEY_TO_TRAVEL ===
No puedo pagarle al cochero ese viaje.
