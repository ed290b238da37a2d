/*
 * Holds a warehouse code and name, with its bin-management flag as text.
 */
namespace control_inventario_ce.Data
{
    public class RemoteWarehouse
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ManageBin { get; set; }

        
    }
}
