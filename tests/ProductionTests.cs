/*
 * Covers one production order from both sides. Produccion receives the finished item into a bin
 * with its batch, and Picking OT issues the components from their bins and batch. Each test uses
 * the helpers in the screens' order: open, read, assign batches, place, send. The order is found
 * by doc_num 7001 in the pending list, while GetProductsWithDifference takes its entry 601.
 */
using System.Collections.Generic;
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Produccion and Picking OT on production order 601/7001 (P4000 x20 @02; A1000 40, B2000 10).
    public class ProductionTests : JobTest
    {
        [Fact]
        public void ProduccionReceivesTheFinishedBatchIntoItsBinAndClosesTheOrder()
        {
            var service = Login();
            var lines = Open(service, "produccion", 7001);
            // The order has one line: 20 of P4000 into warehouse 02.
            Assert.Equal("P4000 20 02", $"{lines.Single().itemcode} {lines.Single().stock_document} {lines.Single().warehouse_destination}");

            Read(service, "P4000", 20);
            // The whole read quantity of 20 becomes a single batch.
            AddBatch(service, "P4000", "PK-002", "2028-01-31");
            // For a batch item, Place takes the batch quantity of 20 as the placed amount.
            Place(service, "02-P-01", "P4000");
            Assert.Empty(service.GetProductsWithDifference("601", "produccion"));
            // SendProduction answers with the server's receipt number.
            Assert.Equal("7501", service.SendProduction(service.CurrentDocument()));

            // PK-002 with 20 arrives beside the A1000 and PK-001 already in the bin.
            Assert.Equal(new[] { "A1000 - 60", "P4000 PK-001 5", "P4000 PK-002 20" }, BinStock(service, "02-P-01"));
            // Receiving the finished item closes the order.
            Assert.Empty(Pending(service, "produccion"));
        }

        [Fact]
        public void ProduccionBooksEachOfTwoBatchesPlacedInOneBin()
        {
            var service = Login();
            Open(service, "produccion", 7001);
            Read(service, "P4000", 20);
            // Lote: PK-002 12 on the read row, PK-003 8 on a row added beside it.
            Product first = Lines(service).Single(), second = Lines(service).Single();
            first.batch_serie_number = "PK-002";
            first.batch_serie_quantity = 12;
            second.id = System.Guid.NewGuid().ToString();
            second.batch_serie_number = "PK-003";
            second.batch_serie_quantity = 8;
            service.AssignProductBatchSeries(new List<Product> { first, second });
            // Place gives each row its own batch quantity, 12 and 8, in the same bin.
            Place(service, "02-P-01", "P4000");
            Assert.Equal("7501", service.SendProduction(service.CurrentDocument()));

            Assert.Equal(new[] { "A1000 - 60", "P4000 PK-001 5", "P4000 PK-002 12", "P4000 PK-003 8" }, BinStock(service, "02-P-01"));
        }

        [Fact]
        public void PickingOtIssuesTheComponentsFromTheirBinsAndBatch()
        {
            var service = Login();
            // The same order 7001 is opened as a picking_ot.
            Open(service, "picking_ot", 7001);

            service.SelectPickingDocument();
            // The reads match the component quantities, 40 of A1000 and 10 of B2000.
            Read(service, "A1000", 40);
            Read(service, "B2000", 10);
            // Lote: BatchSerieSelection lists the line warehouse's batches; the first to expire is taken for 10.
            Product paint = Lines(service).Single(p => p.itemcode == "B2000");
            BatchSerieNumber batch = service.GetBatchSeries("B2000", paint.warehouse_destination, "LOTE").First();
            // The first batch listed is L-2402 in 02-P-02 with 20.
            Assert.Equal("L-2402 02-P-02 20", $"{batch.number} {batch.location} {batch.quantity}");
            // Only the 10 the order needs are kept.
            batch.quantity = 10;
            // This round trip through the temp list is how the selection screen hands lots back to
            // Lote.
            service.SetBatchSerieTemp(new List<BatchSerieNumber> { batch });
            foreach (BatchSerieNumber chosen in service.GetBatchSerieTemp())
            {
                paint.batch_serie_number = chosen.number;
                paint.batch_serie_expiration = chosen.expiration;
                // Quantities are added rather than set, so several chosen lots would sum on the
                // row.
                paint.batch_serie_quantity += chosen.quantity;
                paint.location = chosen.location;
                paint.location_quantity = chosen.quantity;
            }
            // The temp list is cleared so a later selection does not pick up this lot again.
            service.RemoveBatchSerieTemp();
            service.AssignProductBatchSeries(new List<Product> { paint });
            // Only A1000 needs placing; B2000 took its bin from the chosen lot.
            Place(service, "02-P-01", "A1000");
            Assert.Empty(service.GetProductsWithDifference("601", "picking_ot"));
            Assert.Equal("7601", service.SendDocument());

            // A1000 goes from 60 to 20 after 40 are issued.
            Assert.Equal(new[] { "A1000 - 20", "P4000 PK-001 5" }, BinStock(service, "02-P-01"));
            // 02-P-02 goes from 20 to 10 of L-2402.
            Assert.Equal(new[] { "B2000 L-2402 10" }, BinStock(service, "02-P-02"));
            Assert.Empty(Pending(service, "picking_ot"));
            // Issuing the components leaves the production order itself pending.
            Assert.Equal(new[] { 7001 }, Pending(service, "produccion"));
        }
    }
}
