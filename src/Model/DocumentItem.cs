/*
 * Holds a document summary row: entry and number, type and subtype, business partner, total and
 * date as text, both warehouses, a finish flag stored as an int, currency, and an attached
 * Product.
 */
namespace control_inventario_ce.Data
{
    public class DocumentItem
    {
        public int doc_entry { get; set; }
        public int doc_num { get; set; }
        public string type { get; set; }
        public string cardname { get; set; }
        public string cardcode { get; set; }
        public string doc_total { get; set; }
        public string date { get; set; }
        public string initial_warehouse {get;set;}
        public string target_warehouse { get; set; }
        public int finish { get; set; }
        public string itemcode { get; set; }
        public string name { get; set; }
        public string sub_type { get; set; }
        public string currency { get; set; }
        public Product product { get; set; }


        
    }
}
