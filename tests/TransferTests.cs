/*
 * Runs two transfer flows end to end through Service against the server that JobTest supplies,
 * then checks bin stock, the stock audit and pending documents. The first test puts away stock
 * read from the reception bin into the first recommended bin. The second picks a transfer
 * document, reads every row in full, places the lines in a destination bin and sends the transfer.
 */
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Transferencia en Bodega (TransferWhs, Inventory Origen/Destino, LocationRecomendation) and Picking Transferencia.
    public class TransferTests : JobTest
    {
        [Fact]
        public void TransferenciaEnBodegaPutsAwayAReceptionBinIntoTheRecommendedBin()
        {
            var service = Login();
            Assert.False(service.ExistTransfer());
            Transfer(service, "01", "01");
            Assert.Empty(Lines(service));

            Take(service, "01-RECEPCION", "7800000000017", 30);
            // Ubicacion: the source bin is transient, so LocationReader opens LocationRecomendation; its first bin is taken.
            var rows = Lines(service);
            var toPlace = rows.Where(p => p.location_type == "TO").ToList();
            // Only rows whose source bin is in the transient list get recommendations. The
            // warehouse is the part of the bin code before the first dash, so 01-RECEPCION gives
            // 01.
            var fromTransient = rows.Where(p => p.location_type == "FROM" && service.GetTransientLocationsLocal().Contains(p.location)).ToList();
            var recomendations = service.GetRecomendations(new GetRecomendationParams
            {
                Items = fromTransient.Select(p => new GetRecomendationItemParams { ItemCode = p.itemcode, Warehouse = p.location.Split('-')[0] }).ToList(),
            });
            Assert.Equal("A1000 01-A-01-01 120", $"{recomendations[0].itemcode} {recomendations[0].location} {recomendations[0].stock}");
            // The put-away row takes the first recommended bin and the whole read quantity, so
            // nothing is left unplaced before sending.
            toPlace[0].location = recomendations[0].location;
            toPlace[0].location_quantity = toPlace[0].stock_read;
            toPlace[0].warehouse_destination = "01";
            service.AssignProductLocations(toPlace);
            Assert.Equal("9501", service.SendDocument());

            Assert.Empty(BinStock(service, "01-RECEPCION"));
            // The recommendation showed 120 of A1000 in this bin, and adding the 30 moved gives
            // 150, which matches the audit balance below.
            Assert.Equal(new[] { "A1000 - 150", "S3000 SN001 1", "S3000 SN002 1", "S3000 SN003 1" }, BinStock(service, "01-A-01-01"));
            var moved = service.GetStockAudit("A1000").Last();
            Assert.Equal("Transferencia de stock 9501 +30 -30 = 150", $"{moved.jrnl_memo} +{moved.in_qty} -{moved.out_qty} = {moved.balance}");
            Assert.False(service.ExistTransfer());
        }

        [Fact]
        public void PickingTransferenciaMovesEachPickedRowToTheDestinationBin()
        {
            var service = Login();
            var rows = Open(service, "transferencia", 501);
            Assert.Equal(new[] { "B2000 01-A-01-02 L-2401 10", "A1000 01-A-01-01 - 5" },
                rows.Select(p => $"{p.itemcode} {p.location} {p.batch_serie_number} {p.stock_document}"));

            // Leer: LocationReader on each row's bin, ReaderCodeBar reading the row's quantity (and taking the document).
            service.SelectPickingDocument();
            foreach (Product row in rows)
            {
                // Adding the document quantity makes the read equal the document quantity on each
                // row, which is why no differences remain before sending.
                row.stock_read += row.stock_document;
                row.location_quantity = row.stock_read;
                service.UpdateProduct(row);
                service.UpdateSameProductDestination(row);
            }
            Place(service, "02-P-02", "B2000", "A1000");
            Assert.Empty(service.GetProductsWithDifference("501", "transferencia"));
            Assert.Equal("9501", service.SendPickingStockTransfer(service.CurrentDocument()));

            Assert.Equal(new[] { "A1000 - 5", "B2000 L-2401 10", "B2000 L-2402 20" }, BinStock(service, "02-P-02"));
            // Moving 10 of lot L-2401 leaves 30 in the source bin.
            Assert.Equal(new[] { "B2000 L-2401 30" }, BinStock(service, "01-A-01-02"));
            Assert.Empty(Pending(service, "transferencia"));
        }
    }
}
