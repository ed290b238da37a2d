/*
 * Runs a picking list from pending to sent. The list is opened, every row is read for its full
 * expected quantity, and SendPicking posts it as a delivery. The checks follow the picked units
 * out of the bin, into the stock journal and off the pending list.
 */
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Picking: Pendients, Inventory, LocationReader/ReaderCodeBar, PickingTarget, Finish.
    public class PickingTests : JobTest
    {
        [Fact]
        public void PickingSendsADeliveryOfThePickedRowsAndClosesThePickList()
        {
            var service = Login();
            // Picking 401 asks for 8 of A1000 without a batch and for serial SN001 of S3000.
            var rows = Open(service, "picking", 401);
            Assert.Equal(new[] { "A1000 01-A-01-01 - 8", "S3000 01-A-01-01 SN001 1" },
                rows.Select(p => $"{p.itemcode} {p.location} {p.batch_serie_number} {p.stock_document}"));

            service.SelectPickingDocument();
            // Each row is read up to its expected quantity, so the serial row gets 1.
            foreach (Product row in rows) service.UpdateStock(row.id, row.stock_read + row.stock_document);
            // With every row matching, no differences remain to confirm.
            Assert.Empty(service.GetProductsWithDifference("401", "picking"));
            Assert.Equal("OK", service.SendPicking(service.CurrentDocument(), "Deliveries"));

            // A1000 goes from 120 to 112 and SN001 leaves the bin, while SN002 and SN003 stay.
            Assert.Equal(new[] { "A1000 - 112", "S3000 SN002 1", "S3000 SN003 1" }, BinStock(service, "01-A-01-01"));
            var delivery = service.GetStockAudit("S3000").Last();
            // The journal's last S3000 line is the delivery: one unit out, balance 2.
            Assert.Equal("Entrega 6001 OV 9002 -1 = 2", $"{delivery.jrnl_memo} -{delivery.out_qty} = {delivery.balance}");
            Assert.Equal(new[] { 402 }, Pending(service, "picking"));
        }
    }
}
