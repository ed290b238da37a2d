/*
 * Holds one picking line keyed by PickEntry, LineNum and DocEntry, with item identity, Warehouse
 * and FromWarehouse, one location and one batch or serial entry. Stock, quantities and expiration
 * are strings here, unlike the int fields of Product. They must be parsed before numeric use.
 */
namespace control_inventario_ce.Data
{
    public class RemotePickingProduct
    {
        public int PickEntry { get; set; }
        public int LineNum { get; set; }
        public int DocEntry { get; set; }
        public string ItemCode { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public string StockDocument { get; set; }
        public string ManageBatch { get; set; }
        public string ManageSerie { get; set; }
        public string Warehouse { get; set; }
        public string FromWarehouse { get; set; }
        public string Location { get; set; }
        public string LocationQuantity { get; set; }
        public string BatchSerieNumber { get; set; }
        public string BatchSerieQuantity { get; set; }
        public string BatchSerieExpiration { get; set; }
        public string Barcodes { get; set; }


        
    }
}
