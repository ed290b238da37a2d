/*
 * Wraps a list of item code and warehouse pairs that are sent together in one recommendation
 * request.
 */
using System.Collections.Generic;

namespace control_inventario_ce.Data
{
    public class GetRecomendationParams
    {
        public List<GetRecomendationItemParams> Items { get; set; }

    }

    public class GetRecomendationItemParams
    {
        public string ItemCode { get; set; }
        public string Warehouse { get; set; }

    }
}
