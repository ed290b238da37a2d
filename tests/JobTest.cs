using System;
using System.Collections.Generic;
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // A job test: its own SQLite file (LocalDatabase) and its own server, fresh from the seed.
    // The helpers make the Service calls the screens make; the screen is named on each.
    public abstract class JobTest : LocalDatabase, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test has its own server, stopped in
        /// Dispose.
        /// </summary>
        protected readonly WmsServer Server = new WmsServer();

        public void Dispose()
        {
            Server.Dispose();
        }

        // Home (company, RUT, password) then InitialLoad, as after every fresh login.
        protected static Service Login(string rut = "11111111-1", string password = "123456")
        {
            var service = new Service();
            // Cleared first so the login does not go out with an earlier company or token.
            service.SetCompany(null);
            service.SetToken(null);
            service.SetCompany("DEMO");
            User user = service.RemoteLogin(rut);
            // The password is compared on the handheld against the user the server returns, and
            // only active == 1 may sign in.
            Assert.True(user.password == password && user.active == 1, "Home refuses " + rut);
            // The stored user is what a new Service reads as ActiveUser.
            Assert.Equal(Result.OK, service.SaveUser(user));

            var bins = new List<StockLocation>();
            // Only warehouses that manage bins have bins to cache, and ValidateLocationLocal
            // checks against this cache.
            foreach (Warehouse warehouse in service.GetWarehouses().Where(w => w.manage_bin != 0))
            {
                bins.AddRange(service.GetLocationsByWarehouse(warehouse.code, null));
            }
            service.SaveLocationsLocal(bins);
            service.SaveTransientLocationsLocal(service.GetTransientLocation());
            service.FinishInitialLoad();
            return service;
        }

        // Pendients: the list shows the server's open documents plus the ones taken on this handheld.
        protected static List<int> Pending(Service service, string type)
        {
            var local = service.GetPendients(type);
            var remote = service.GetDocuments(type);
            // Server documents come first, then local ones the server no longer lists. They are
            // matched by doc_entry so none appears twice.
            return remote.Concat(local.Where(l => remote.All(r => r.doc_entry != l.doc_entry))).Select(d => d.doc_num).ToList();
        }

        // Pendients "Productos" on a row, then Inventory loading the document's lines.
        protected static List<Product> Open(Service service, string type, int docNum, string subType = null)
        {
            DocumentItem document = service.GetDocuments(type).Single(d => d.doc_num == docNum);
            if (subType != null) document.sub_type = subType;
            // Saving takes the document and makes it current, which Lines then reads.
            Assert.Equal(Result.OK, service.SaveDocument(document));
            return Lines(service);
        }

        // Inventory reloading the current document's lines when it gets the focus back.
        protected static List<Product> Lines(Service service)
        {
            DocumentItem document = service.CurrentDocument();
            return service.GetProducts(document.doc_entry.ToString(), document.type);
        }

        // ReaderCodeBar opened from Inventory, product without batch in hand: stock_read on every row of its line.
        protected static void Read(Service service, string itemcode, int quantity)
        {
            var line = Lines(service).Where(p => p.itemcode == itemcode).ToList();
            // Every row of the item gets the first row's value plus quantity, so split rows stay
            // equal. Two reads of 20 give 40.
            foreach (Product row in line) service.UpdateStock(row.id, line[0].stock_read + quantity);
        }

        // Lote (BatchsSeries, Agregar then Guardar): the whole read quantity of the item as one new batch.
        protected static void AddBatch(Service service, string itemcode, string number, string expiration)
        {
            // This needs a read row, so call Read first.
            var rows = Lines(service).Where(p => p.itemcode == itemcode && p.stock_read != 0).ToList();
            rows[0].batch_serie_number = number;
            rows[0].batch_serie_expiration = expiration;
            rows[0].batch_serie_quantity = rows[0].stock_read;
            // Location is cleared and location_quantity zeroed so Place later picks this row up.
            rows[0].location = null;
            rows[0].location_quantity = 0;
            service.AssignProductBatchSeries(rows);
        }

        // Ubicacion: LocationReader (bin checked against the local cache) then LocationSelection,
        // each named item placed whole in the bin.
        protected static void Place(Service service, string bin, params string[] itemcodes)
        {
            Assert.True(service.ValidateLocationLocal(bin), bin);
            // The warehouse is the bin's prefix: "02-P-01" gives "02".
            string warehouse = bin.Split('-')[0];
            var rows = Lines(service).Where(p => (string.IsNullOrEmpty(p.location_type) || p.location_type == "TO") && p.warehouse_destination == warehouse).ToList();
            foreach (Product p in rows.Where(p => p.location_quantity == 0 && itemcodes.Contains(p.itemcode)))
            {
                p.location = bin;
                // An item without batch or serial is placed with its read quantity, otherwise with
                // its batch quantity. Rows of 12 and 8 give two placements.
                p.location_quantity = p.manage_batch == 0 && p.manage_serie == 0 ? p.stock_read : p.batch_serie_quantity;
                p.warehouse_destination = warehouse;
            }
            service.AssignProductLocations(rows);
        }

        // Transferencia: StartTransfer, then Bodegas (TransferWhs) Confirmar with the source and target warehouses.
        protected static void Transfer(Service service, string origin, string target)
        {
            service.StartTransfer();
            DocumentItem transfer = service.CurrentDocument();
            transfer.initial_warehouse = origin;
            transfer.target_warehouse = target;
            // Take reads both warehouses back from the current document, so they must be set here
            // first.
            service.UpdateTransferWarehouses(transfer);
        }

        // Transferencia en Bodega, Leer: LocationReader on the source bin, then ReaderCodeBar reading an item
        // there: a FROM row at the bin, and its TO row holding the quantity still to place.
        protected static void Take(Service service, string bin, string code, int quantity)
        {
            Assert.True(service.ValidateLocationLocal(bin), bin);
            DocumentItem transfer = service.CurrentDocument();
            Product row = service.GetProductInSap(code, code, bin);
            row.id = Guid.NewGuid().ToString();
            row.document_number = transfer.doc_entry.ToString();
            row.document_type = transfer.type;
            row.location = bin;
            row.location_type = "FROM";
            row.location_quantity = quantity;
            row.stock_read = quantity;
            row.warehouse_origin = transfer.initial_warehouse;
            row.warehouse_destination = transfer.target_warehouse;
            service.AddProduct(row);
            // This keeps the TO row in step with the FROM row. After taking 130 there is one TO
            // row of 130.
            service.UpdateSameProductDestination(row);
        }

        // Stock Ubi. (LocationStock): what a bin holds, as "item batch quantity", sorted.
        protected static List<string> BinStock(Service service, string bin)
        {
            // A missing batch number shows as "-", and sorting makes the server's order
            // irrelevant.
            return service.GetBatchSeriesByLocation(bin, bin.Split('-')[0])
                .Select(b => b.itemcode + " " + (b.number ?? "-") + " " + b.quantity).OrderBy(s => s).ToList();
        }
    }
}
