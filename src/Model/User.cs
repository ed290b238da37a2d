/*
 * Holds a user profile: identifier, active flag as an int, employee id and code, names, position,
 * area, phone, email, rut, and a password string.
 */
namespace control_inventario_ce.Data
{
    public class User
    {
        public string id { get; set; }
        public int active { get; set; }
        public int empid { get; set; }
        public int empcode { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string position { get; set; }
        public string area { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string rut { get; set; }
        public string password { get; set; }

        


    }
}
