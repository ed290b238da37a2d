/*
 * Holds an item's code, name and SKU, plus its batch and serial management flags kept as strings.
 */
namespace control_inventario_ce.Data
{
    public class AlternativeItem
    {
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public string Sku { get;  set; }
        public string ManageBatch { get;  set; }
        public string ManageSerie { get;  set; }

    }
}
