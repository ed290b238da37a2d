/*
 * Holds a warehouse code and name, with bin management as an int flag.
 */
namespace control_inventario_ce.Data
{
    public class Warehouse
    {
        public string code { get; set; }
        public string name { get; set; }
        public int manage_bin { get; set; }
    }
}
