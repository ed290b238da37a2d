/*
 * Holds a stock count for one warehouse and bin code pair.
 */
namespace control_inventario_ce.Data
{
    public class StockLocationRemote
    {
        public string Warehouse { get; set; }
        public string BinCode { get; set; }
        public int Stock { get; set; }

    }
}
