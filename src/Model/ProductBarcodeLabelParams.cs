/*
 * Describes a label print request: the products to label, label type, printer name and a quantity,
 * while each ProductInfo also carries its own label quantity as text and a company.
 */
using System.Collections.Generic;

namespace control_inventario_ce.Data
{
    public class ProductBarcodeLabelParams
    {
        public List<ProductInfo> Products { get; set; }
        public string LabelType { get; set; }
        public string PrinterName { get; set; }
        public int Quantity { get; set; }
    }

    public class ProductInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Sku { get; set; }
        public string LabelQuantity { get;  set; }
        public string Company { get;  set; }
    }
}
