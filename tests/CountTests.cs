/*
 * Drives the two inventory counts through Service as the count screens do. A pending count is
 * taken with a sub-type, its rows are added or changed with ChangeInventoryCount under that same
 * sub-type, and SendDocument posts it. Each test then checks two things: only the other count
 * stays pending, and the counted bin keeps its stock whatever quantity was counted.
 */
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Recuento (ciego) and Recuento Selectivo: Pendients, InventoryCount, InventoryCountLocationReader, ReaderInventoryCount, Finish.
    public class CountTests : JobTest
    {
        /// <summary>
        /// Takes a count by saving its pending document with the sub-type set. The same sub-type
        /// string has to be passed to GetInventoryCount and ChangeInventoryCount afterwards. Single
        /// throws unless the number is listed exactly once.
        /// </summary>
        private static void TakeCount(Service service, int docNum, string subType)
        {
            // The pending list is searched by doc_num, for example 1702, while the count calls
            // below use the document number "702".
            DocumentItem count = service.GetDocuments("recuento").Single(d => d.doc_num == docNum);
            count.sub_type = subType;
            Assert.Equal(Result.OK, service.SaveDocument(count));
        }

        [Fact]
        public void RecuentoCiegoSendsWhatWasFoundAndLeavesTheStockAlone()
        {
            var service = Login();
            TakeCount(service, 1702, "ciego");
            // A blind count brings no expected rows, so the handheld has nothing to compare
            // against.
            Assert.Empty(service.GetInventoryCount("702", "ciego"));
            // The bin must be one of the count's locations before anything is read in it.
            Assert.Contains("01-B-01-01", service.GetInventoryCountLocations("702").Select(l => l.BinCode));

            // ReaderInventoryCount on 01-B-01-01: a barcode read, a new row counted 23 in batch L-2402.
            Product found = service.GetProductInSap("7800000000048", "7800000000048", "01-B-01-01");
            // Line numbers come from a counter kept on the handheld. It is raised and saved before
            // the row uses it, so the next read gets the following number.
            int linenum = service.GetCurrentInventoryCountLineNum() + 1;
            service.SaveCurrentInventoryCountLineNum(linenum);
            service.ChangeInventoryCount(new InventoryCountItem
            {
                document_number = "702", itemcode = found.itemcode, name = found.name, sku = found.sku ?? "[]",
                manage_batch = found.manage_batch, manage_serie = found.manage_serie, warehouse = "", location = "01-B-01-01",
                batchs = "L-2402", quantity = 23, stock = 23, linenum = linenum,
            }, "ciego");
            // For a count, SendDocument answers "OK" rather than a new document number.
            Assert.Equal("OK", service.SendDocument());

            // After sending, only the selective count 1701 is still pending.
            Assert.Equal(new[] { 1701 }, Pending(service, "recuento"));
            // The bin still shows 25 of L-2402 although 23 were counted: sending a count does not
            // move stock.
            Assert.Equal(new[] { "B2000 L-2402 25" }, BinStock(service, "01-B-01-01"));
        }

        [Fact]
        public void RecuentoSelectivoSendsTheCountedLinesAndLeavesTheStockAlone()
        {
            var service = Login();
            TakeCount(service, 1701, "selectivo");
            // The selective count arrives with its expected rows, each carrying the bin's current
            // stock.
            var items = service.GetInventoryCount("701", "selectivo");
            Assert.Equal(new[] { "A1000 01-A-01-01 120", "B2000 01-A-01-02 40" }, items.Select(i => $"{i.itemcode} {i.location} {i.stock}"));

            // Modificar on the A1000 row; then Leer on 01-A-01-02 (inside the count's "01-A") and B2000's barcode.
            items[0].quantity = 118;
            // The row is changed in place and saved under the same sub-type.
            service.ChangeInventoryCount(items[0], "selectivo");
            Product found = service.GetProductInSap("7800000000048", "7800000000048", "01-A-01-02");
            // The barcode resolves to B2000. Its row is matched on item and bin, and Single throws
            // if that item has no row at this bin.
            InventoryCountItem paint = items.Single(i => i.itemcode == found.itemcode && i.location == "01-A-01-02");
            paint.quantity = 40;
            paint.batchs = "L-2401";
            service.ChangeInventoryCount(paint, "selectivo");
            Assert.Equal("OK", service.SendDocument());

            Assert.Equal(new[] { 1702 }, Pending(service, "recuento"));
            // A1000 still holds 120 after 118 were counted.
            Assert.Contains("A1000 - 120", BinStock(service, "01-A-01-01"));
        }
    }
}
