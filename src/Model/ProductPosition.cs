/*
 * Holds a quantity of one item at a position code, tied to a document number, type and line, with
 * a type and a batch or serial as text.
 */
namespace control_inventario_ce.Data
{
    public class ProductPosition
    {
        
        public string code { get; set; }
        public int quantity { get; set; }
        public string itemcode { get; set; }
        public string document_number { get; set; }
        public string document_type { get; set; }
        public string type { get; set; }
        public string batch_serie { get; set; }
        public int linenum { get; set; }
    }
}
