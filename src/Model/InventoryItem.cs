/*
 * Carries one item's code, name, stock and warehouse, with batch and serial settings as integers
 * and locations and barcodes as plain strings.
 */
namespace control_inventario_ce.Data
{
    public class InventoryItem
    {
        public string itemcode { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public int stock { get; set; }
        public string warehouse { get; set; }
        public int manage_batch { get; set; }
        public int manage_serie { get; set; }
        public string locations { get; set; }
        public string barcodes { get; set; }
    }
}
