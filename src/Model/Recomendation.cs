/*
 * Holds an item code, a location and its stock, all as text.
 */
namespace control_inventario_ce.Data
{
    public class Recomendation
    {
        public string itemcode { get;  set; }
        public string location { get;  set; }
        public string stock { get;  set; }
    }
}
