/*
 * Holds one bin movement history row: date as text, in and out quantities, warehouse, bin code,
 * document and account.
 */
namespace control_inventario_ce.Data
{
    public class HistoryLocationItem
    {
        public string date { get; set; }
        public int in_qty { get; set; }
        public int out_qty { get; set; }
        public string warehouse { get; set; }
        public string bincode { get; set; }
        public string document { get; set; }
        public string account { get; set; }

        
    }
}
