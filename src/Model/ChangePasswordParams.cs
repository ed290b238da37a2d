/*
 * Carries a user identifier together with a password value.
 */
namespace control_inventario_ce.Data
{
    public class ChangePasswordParams
    {
        public string Id { get; set; }
        public string Password { get; set; }
    }
}
