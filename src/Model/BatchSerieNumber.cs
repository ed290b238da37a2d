/*
 * Describes a batch or serial number record: its number and quantity, its item code and name, its
 * document number and type, expiration and location as text, warehouse and document line number.
 */
namespace control_inventario_ce.Data
{
    public class BatchSerieNumber
    {
        public string number { get; set; }
        public int quantity { get; set; }
        public string itemcode { get; set; }
        public string itemname { get; set; }
        public string document_number { get; set; }
        public string document_type { get; set; }
        public string expiration { get; set; }
        public string location { get; set; }
        public string warehouse { get; set; }
        public int linenum { get; set; }

    }
}
