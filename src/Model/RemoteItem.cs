/*
 * Holds an item row: a Num value, code, SKU, name, warehouse and stock, batch and serial flags as
 * strings, default location and barcodes in one string.
 */
namespace control_inventario_ce.Data
{
    public class RemoteItem
    {
        public int Num { get; set; }
        public string ItemCode { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public string Warehouse { get; set; }
        public int Stock { get; set; }
        public string ManageBatch { get; set; }
        public string ManageSerie { get; set; }
        public string DefaultLocation { get; set; }
        public string Barcodes { get; set; }

        
    }
}
