/*
 * Holds a total count and a time stamp kept as text.
 */
namespace control_inventario_ce.Data
{
    public class SyncItem
    {
        public int total { get; set; }
        public string time_at { get; set; }

    }
}
