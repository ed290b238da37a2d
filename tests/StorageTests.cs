/*
 * Unit tests that drive the local storage class Data.Data and the Service wrapper directly, with
 * no server. Each test builds its own instance, writes a document, product lines, inventory-count
 * rows or folio data, and then reads them back through the matching query. Line builds a reception
 * product line for document 101 with a fresh id, so several rows can share an item code and line
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    public class StorageTests : LocalDatabase
    {
        private static Product Line(string itemcode, int linenum, int stockDocument, int stockRead)
        {
            // Only the item code, line number and the two quantities vary between callers; the sku
            // "[]" and location type TO are fixed.
            return new Product
            {
                id = System.Guid.NewGuid().ToString(), itemcode = itemcode, name = itemcode, sku = "[]",
                document_number = "101", document_type = "recepcion", location_type = "TO",
                linenum = linenum, stock_document = stockDocument, stock_read = stockRead
            };
        }

        [Fact]
        public void DocumentIsStoredAndReadBackAsTheCurrentDocument()
        {
            var storage = new Data.Data();
            storage.SetDocument(new DocumentItem { doc_entry = 101, doc_num = 4501, type = "recepcion", cardname = "Proveedor", date = "01/08/2026", target_warehouse = "01", sub_type = "" });

            var document = storage.Document();

            Assert.Equal(101, document.doc_entry);
            Assert.Equal(4501, document.doc_num);
            Assert.Equal("recepcion", document.type);
            // ExistDocument turns true once SetDocument has stored a document.
            Assert.True(storage.ExistDocument());
        }

        [Fact]
        public void ProductsAreReadBackPerDocumentAndTheirStockUpdated()
        {
            var storage = new Data.Data();
            var line = Line("A1000", 0, 100, 0);
            storage.AddProduct(line);
            // This row has another document number and type, so the query for 101/recepcion must
            // leave it out.
            storage.AddProduct(new Product { id = "other", itemcode = "C5000", document_number = "201", document_type = "reservacion", linenum = 0 });

            // UpdateStock finds the row by its id and sets its read quantity to 40.
            storage.UpdateStock(40, line.id);

            var products = storage.Products("101", "recepcion");
            Assert.Single(products);
            Assert.Equal("A1000", products[0].itemcode);
            Assert.Equal(40, products[0].stock_read);
        }

        [Fact]
        public void ProductsWithDifferenceSumsTheReadRowsOfALineAgainstItsDocumentQuantity()
        {
            var storage = new Data.Data();
            // The A1000 entry with linenum 0 is read in two rows, and 60 + 40 = 100 matches its
            // document quantity of 100, so it shows no difference. B2000 reads 20 of 50 and is the
            // only line reported.
            storage.AddProduct(Line("A1000", 0, 100, 60));
            storage.AddProduct(Line("A1000", 0, 100, 40));
            storage.AddProduct(Line("B2000", 1, 50, 20));

            var differences = storage.ProductsWithDifference("101", "recepcion");

            var difference = Assert.Single(differences);
            Assert.Equal("B2000", difference.itemcode);
            Assert.Equal(50, difference.stock_document);
            Assert.Equal(20, difference.stock_read);
        }

        [Fact]
        public void ChangeInventoryCountAddsARowThenUpdatesItsQuantity()
        {
            var service = new Service();
            var item = new InventoryCountItem { document_number = "702", itemcode = "A1000", name = "Tornillo", sku = "[]", warehouse = "", location = "01-A-01-01", batchs = "", quantity = 5, stock = 5, linenum = 0 };

            // The second call with the same document, item and bin updates the row made by the
            // first call instead of adding one, so a single row with quantity 7 remains.
            service.ChangeInventoryCount(item, "ciego");
            item.quantity = 7;
            service.ChangeInventoryCount(item, "ciego");

            var rows = new Data.Data().InventoryCountOpen("702");
            var row = Assert.Single(rows);
            Assert.Equal(7, row.quantity);
        }

        [Fact]
        public void FolioIsReadBackWithTheExchangeRateInTheUsersCulture()
        {
            var service = new Service();

            service.SetFolioInformation("102", "FE", "12345", 950.5m);

            // The expected text uses a comma as the decimal separator, so this assertion depends
            // on the current culture formatting 950.5 that way. An unknown document number gives
            // null.
            Assert.Equal("FE:12345:950,5", service.GetFolioInformation("102"));
            Assert.Null(service.GetFolioInformation("999"));

            // a whole rate is stored as a number, not as text
            service.SetFolioInformation("102", "FE", "12345", 950m);
            Assert.Equal("FE:12345:950", service.GetFolioInformation("102"));
        }

        [Fact]
        public void ALocalFileThatIsNoDatabaseGivesItsErrorInsteadOfRetryingForever()
        {
            var storage = new Data.Data();
            // Overwriting the database file with plain text makes the next read fail with
            // SQLiteException, which must reach the caller rather than be retried.
            System.IO.File.WriteAllText(storage.DbPath, "no es una base de datos");

            Assert.Throws<System.Data.SQLite.SQLiteException>(() => storage.Document());
        }
    }
}
