/*
 * Parses text as a double with the invariant culture after turning every comma into a dot. It
 * reports failure through the return value instead of throwing, and result is 0 on failure.
 */
using System;
using System.Globalization;

namespace control_inventario_ce.Helpers
{
    public static class DoubleExtensions
    {
        public static bool TryParseDouble(this string value, out double result)
        {
            result = 0;

            if ( value == null || value.Trim().Length == 0)
            {
                return false;
            }
                

            // Example: "3,5" becomes "3.5" and parses to 3.5.
            value = value.Replace(",", ".");

            try
            {
                result = double.Parse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
            
        }
    }
  }
