/*
 * Holds one batch or serial number with its quantity, expiry text, item, warehouse and bin codes.
 */
namespace control_inventario_ce.Data
{
    public class RemoteBatchSerie
    {
        public string Number { get; set; }
        public int Quantity { get; set; }
        public string ExpDate { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string WhsCode { get; set; }
        public string BinCode { get; set; }
    }
}
