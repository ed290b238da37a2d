/*
 * A user record with identity, employee numbers, area, contact details and a Password string;
 * Active is an integer, and every property is plainly settable.
 */
namespace control_inventario_ce.Data
{
    public class RemoteUser
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Active { get; set; }
        public int EmpId { get; set; }
        public int EmpCode { get; set; }
        public string Password { get; set; }
        public string Rut { get; set; }
        public string Area { get; set; }
        public string Position { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
