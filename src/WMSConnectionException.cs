/*
 * Exception type that only hands its message to the base Exception.
 */
using System;

namespace control_inventario_ce
{
    public class WMSConnectionException : Exception
    {
        public WMSConnectionException(String message) : base(message)
        {
        }
    }
}
