/*
 * Holds one stock movement row with a typed creation date, document number, memo, incoming and
 * outgoing quantities, warehouse and balance quantity, all in whole numbers.
 */
using System;

namespace control_inventario_ce.Data
{
    public class AuditItemRemote
    {
        public DateTime CreateDate { get; set; }
        public int DocNum { get; set; }
        public string JrnlMemo { get; set; }
        public int InQty { get; set; }
        public int OutQty { get; set; }
        public string Warehouse { get; set; }
        public int BalanceQty { get; set; }

        
    }
}
