/*
 * Three operation outcomes: success, failure, or a connection error.
 */
namespace control_inventario_ce
{
    public enum Result
    {
        OK,
        FAIL,
        ERROR_CONNECTION
    }
}
