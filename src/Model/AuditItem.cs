/*
 * Holds one stock movement row: creation date as text, document number, memo, in and out
 * quantities, warehouse and balance.
 */
namespace control_inventario_ce.Data
{
    public class AuditItem
    {
        public string create_date { get; set; }
        public int doc_num { get; set; }
        public string jrnl_memo { get; set; }
        public int in_qty { get; set; }
        public int out_qty { get; set; }
        public string warehouse { get; set; }
        public int balance { get; set; }
    }
}
