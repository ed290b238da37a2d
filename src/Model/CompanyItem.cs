/*
 * Holds a company's code and name as plain strings.
 */
namespace control_inventario_ce.Data
{
    public class CompanyItem
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
