/*
 * Identifies a document by its entry number and a type string.
 */
using System;

namespace control_inventario_ce.Data
{
    public class RemoteDocumentReference
    {
        public int DocEntry { get; set; }
        public string Type { get; set; }


        
    }
}
