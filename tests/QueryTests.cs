/*
 * Checks the read-only queries behind the stock and history screens against the seeded server
 * data, plus the print request. Products are found with SearchProducts by name, item code or
 * barcode, and the found row's item code and warehouse feed the detail queries. The expected
 * figures come from the seed: opening balances, then one transfer of 10 A1000 from warehouse 01 to
 * 02.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Stock, Auditoria, Productos Ubicacion (Search then ProductStock / Audit / HistoryLocationForm), Stock Ubi. and Imprimir.
    public class QueryTests : JobTest
    {
        [Fact]
        public void StockListsEachWarehouseAndABatchItemsBatchesByBin()
        {
            var service = Login();

            // A name search returns one row per item and warehouse, zero stock included.
            var found = service.SearchProducts("tornillo");
            Assert.Equal(new[] { "A1000 01 150", "A1000 02 60", "A1001 01 0" }, found.Select(i => $"{i.itemcode} {i.warehouse} {i.stock}"));
            // The first row's warehouse decides where the batches are listed.
            InventoryItem paint = service.SearchProducts("7800000000048").First();
            var batches = service.GetStockLocations(paint.itemcode, paint.warehouse, "LOTE");
            Assert.Equal(new[] { "L-2401 01-A-01-02 40 2025-06-30", "L-2402 01-B-01-01 25 2026-01-31" },
                batches.Select(b => $"{b.batchserie} {b.position} {b.stock} {b.expiration}"));
        }

        [Fact]
        public void AuditoriaShowsTheJournalWithTheBalanceOfEachWarehouse()
        {
            var service = Login();

            InventoryItem screw = service.SearchProducts("A1000").First();
            // Entries run oldest first, and balances are kept per warehouse: 160 - 10 = 150 in 01,
            // and 50 + 10 = 60 in 02.
            var audit = service.GetStockAudit(screw.itemcode);

            // Audit formats the date "dd/MM/yyyy" in the es-CL culture, whose separator is "-".

            Assert.Equal(new[]
            {
                "02-01-2024 1 Saldo inicial 01 +160 -0 = 160",
                "02-01-2024 1 Saldo inicial 02 +50 -0 = 50",
                "01-02-2024 9500 Transferencia de stock 9500 01 +0 -10 = 150",
                "01-02-2024 9500 Transferencia de stock 9500 02 +10 -0 = 60",
            }, audit.Select(a => $"{a.create_date} {a.doc_num} {a.jrnl_memo} {a.warehouse} +{a.in_qty} -{a.out_qty} = {a.balance}"));
        }

        [Fact]
        public void ProductosUbicacionShowsTheBinMovesNewestFirst()
        {
            var service = Login();

            InventoryItem screw = service.SearchProducts("7800000000024").First();
            // The history is newest first, and the transfer writes two lines: in at 02-P-01 and
            // out at 01-A-01-01. Only the newest three are checked.
            var history = service.GetItemHistoryLocation(screw.itemcode);

            Assert.Equal(new[]
            {
                "01/02/2024 TR 9500 02-P-01 +10 -0 1-1-070-002",
                "01/02/2024 TR 9500 01-A-01-01 +0 -10 1-1-070-001",
                "02/01/2024 SI 1 02-P-01 +50 -0 1-1-070-002",
            }, history.Take(3).Select(h => $"{h.date} {h.document} {h.bincode} +{h.in_qty} -{h.out_qty} {h.account}"));
        }

        [Fact]
        public void StockUbiShowsWhatTheReadBinHolds()
        {
            var service = Login();
            Assert.True(service.ValidateLocationLocal("01-A-01-01"));

            // The warehouse is passed beside the bin. A serial item has one entry per serial with
            // quantity 1, and an item without batches has a null number, shown as "-".
            var stock = service.GetBatchSeriesByLocation("01-A-01-01", "01");

            Assert.Equal(new[] { "A1000 - 120 Tornillo hexagonal 1/4 x 2", "S3000 SN001 1 Taladro percutor 650W", "S3000 SN002 1 Taladro percutor 650W", "S3000 SN003 1 Taladro percutor 650W" },
                stock.Select(b => $"{b.itemcode} {b.number ?? "-"} {b.quantity} {b.itemname}").OrderBy(s => s));
        }

        [Fact]
        public void ImprimirSendsTheLabelsToAPrinterTheServerOffers()
        {
            var service = Login();
            // PrintProduct: a barcode read, 3 labels of it; PrintProductForm: a printer from the list, 2 copies.
            Product screw = service.GetProductInSap("7800000000024", "7800000000024", null);
            screw.id = "3";
            // The printer names come from the server.
            var printers = service.GetPrinters();
            Assert.Equal(new[] { "ZEBRA-BODEGA-01", "ZEBRA-PRODUCCION" }, printers);

            // Quantity is the number of copies; the label count travels per product in
            // LabelQuantity.
            service.PrintProducts(new ProductBarcodeLabelParams
            {
                LabelType = "product",
                PrinterName = printers[0],
                Quantity = 2,
                Products = new List<Product> { screw }.Select(i => new ProductInfo { Code = i.itemcode, Company = "", LabelQuantity = i.id, Name = i.name, Sku = i.sku }).ToList(),
            });

            // The server writes its line once the answer is out, so it may reach the log a moment after the call returns.
            Assert.True(SpinWait.SpinUntil(() => Server.Log.Any(line => line.Contains("POST /wmslite/dashboard/api/products/barcodelabels/print -> 200")), 10000));
        }
    }
}
