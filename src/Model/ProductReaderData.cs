/*
 * Collects batch data for one item code in a dictionary keyed by string, whose values hold a batch
 * number, expiration as text and a quantity.
 */
using System.Collections.Generic;

namespace control_inventario_ce.Data
{
    public class ProductReaderData
    {
        public string ItemCode { get; set; }
        public Dictionary<string, BatchReaderData> BatchData { get; set; }

    }

    public class BatchReaderData
    {
        public string Number { get; set; }
        public string Expiration { get;  set; }
        public int Qty { get;  set; }
    }
}
