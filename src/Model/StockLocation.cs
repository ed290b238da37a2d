/*
 * Holds stock for one item at a warehouse position: stock, available and item_stock counts, plus a
 * batch or serial with its expiration.
 */
namespace control_inventario_ce.Data
{
    public class StockLocation
    {
        public string warehouse { get; set; }
        public string position { get; set; }
        public int stock { get; set; }
        public int available { get; set; }
        public int item_stock { get; set; }
        public string itemcode { get; set; }
        public string batchserie { get; set; }
        public string expiration { get; set; }


    }
}
