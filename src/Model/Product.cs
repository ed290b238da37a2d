/*
 * Holds one product line within a document: identity, document and read stock counts, batch and
 * serial flags as ints, origin and destination warehouses, one location and one batch or serial
 * entry with their quantities, line and pick entry, swap and additional markers as ints, barcodes
 * and line total as text.
 */
namespace control_inventario_ce.Data
{
    public class Product
    {
        public string id { get; set; }
        public int reference_number { get; set; }
        public string itemcode { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public int stock_document { get; set; }
        public int stock_read { get; set; }
        public int manage_batch { get; set; }
        public int manage_serie { get; set; }
        public string document_number { get; set; }
        public string document_type { get; set; }
        public string warehouse_origin { get; set; }
        public string warehouse_destination { get; set; }
        public string location { get; set; }
        public int location_quantity { get; set; } 
        public string location_type { get; set; }
        public string batch_serie_number { get; set; }
        public string batch_serie_expiration { get; set; }
        public int batch_serie_quantity { get; set; }
        public int linenum { get; set; }
        public int pickentry { get; set; }
        public int swap { get; set; }
        public int is_additional { get; set; }
        public string barcodes { get; set; }
        public string line_total { get; set; }



    }
}
