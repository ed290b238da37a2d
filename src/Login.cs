/*
 * Three login outcomes: denied, granted, or an error while authenticating.
 */
namespace control_inventario_ce
{
    public enum Login
    {
        UNAUTHORIZED,
        AUTHORIZED,
        AUTH_ERROR
    }
}
