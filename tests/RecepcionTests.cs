/*
 * Runs both receipt flows through Service. A purchase-order receipt is read in full, batched and
 * partly placed. A reservation receipt is sent short. The folio is set before the difference check
 * and SendMerchandiseEntry, and the checks follow the quantities into bins, the journal and the
 * pending lists.
 */
using System.Linq;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Recepcion OC and Recepcion Reserva: Pendients, Inventory (Leer, Lote, Ubicacion), RecepcionFolioForm, Send, Finish.
    public class RecepcionTests : JobTest
    {
        [Fact]
        public void RecepcionOcWithItsFolioReceivesIntoThePlacedBinAndTheRestIntoTheSystemBin()
        {
            var service = Login();
            // "all" returns every document type in the seed.
            Assert.Equal(new[] { "despacho", "recepcion", "reservacion", "recuento", "transferencia", "picking", "picking_ot", "produccion" },
                service.GetDocuments("all").Select(d => d.type).Distinct());
            var lines = Open(service, "recepcion", 4501);
            // The order expects 100 of A1000 and 50 of B2000.
            Assert.Equal(new[] { "A1000 100", "B2000 50" }, lines.Select(p => p.itemcode + " " + p.stock_document));

            Read(service, "A1000", 100);
            Read(service, "B2000", 50);
            AddBatch(service, "B2000", "L-2501", "2027-05-31");
            // Only B2000 is placed; A1000 is left without a bin.
            Place(service, "01-A-01-02", "B2000");
            // The folio and the difference check use the document entry "101", not doc_num 4501.
            service.SetFolioInformation("101", "FE", "12345", null);
            Assert.Empty(service.GetProductsWithDifference("101", "recepcion"));
            Assert.Equal("5001", service.SendMerchandiseEntry());

            Assert.Equal(new[] { "B2000 L-2401 40", "B2000 L-2501 50" }, BinStock(service, "01-A-01-02"));
            // The unplaced A1000 lands in the warehouse's system bin.
            Assert.Equal(new[] { "A1000 - 100" }, BinStock(service, "01-UBICACIÓN-DE-SISTEMA"));
            var entry = service.GetStockAudit("A1000").Last();
            // The receipt adds 100 to a balance of 150, giving 250.
            Assert.Equal("5001 Entrada de mercancías OC 4501 01 +100 = 250", $"{entry.doc_num} {entry.jrnl_memo} {entry.warehouse} +{entry.in_qty} = {entry.balance}");
            Assert.Equal(new[] { 4502 }, Pending(service, "recepcion"));
        }

        [Fact]
        public void RecepcionReservaSentWithADifferenceLeavesTheRestOpen()
        {
            var service = Login();
            Open(service, "reservacion", 8801);

            Read(service, "C5000", 15);
            service.SetFolioInformation("201", "GD", "777", null);
            // The short line is listed as a difference but does not block sending.
            var difference = service.GetProductsWithDifference("201", "reservacion").Single();
            Assert.Equal("C5000 20 15", $"{difference.itemcode} {difference.stock_document} {difference.stock_read}");
            // Each test has its own fresh server, so this receipt is also numbered 5001.
            Assert.Equal("5001", service.SendMerchandiseEntry());

            var stock = service.GetStockLocations("C5000", "03", "").Single();
            // Warehouse 03 has no bins, so position is empty and leaves a double space. The 65
            // includes the 15 received.
            Assert.Equal("03  65", $"{stock.warehouse} {stock.position} {stock.stock}");
            Assert.Equal(new[] { 8801 }, Pending(service, "reservacion"));
            // Reopening the reservation shows 20 - 15 = 5 still expected.
            Assert.Equal(5, Open(service, "reservacion", 8801).Single().stock_document);
        }
    }
}
