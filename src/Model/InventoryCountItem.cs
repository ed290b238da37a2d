/*
 * Holds one inventory count line: document, item code, SKU and name, quantity and stock, warehouse
 * and location, batches and barcodes as single strings, line number, and batch and serial
 * management flags stored as ints.
 */
namespace control_inventario_ce.Data
{
    public class InventoryCountItem
    {
        public string document_number { get; set; }
        public string itemcode { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public int quantity { get; set; }
        public int stock { get; set; }
        public string warehouse { get; set; }
        public string location { get; set; }
        public string batchs { get; set; }
        public int linenum { get; set; }
        public int manage_batch { get; set; }
        public int manage_serie { get; set; }
        public string barcodes { get; set; }

    }
}
