/*
 * Holds the same history row shape in PascalCase, with In and Out as whole-number quantities and
 * the date as text.
 */
namespace control_inventario_ce.Data
{
    public class HistoryLocationItemRemote
    {
        public string Date { get;  set; }
        public int In { get;  set; }
        public int Out { get;  set; }
        public string Warehouse { get;  set; }
        public string BinCode { get;  set; }
        public string Document { get;  set; }
        public string Account { get; set; }

        
    }
}
