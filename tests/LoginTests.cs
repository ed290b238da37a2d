/*
 * Checks login and the first load against the test server: the company list before sign-in, the
 * user and token stored after Login, the server's refusal of an unknown RUT, the bin cache
 * InitialLoad fills, and a password change. Stored state is read back through new Service
 * instances, so it outlives the instance that logged in.
 */
using System.Linq;
using Xunit;

namespace control_inventario_ce.Tests
{
    // Home, InitialLoad and Cambiar Password.
    public class LoginTests : JobTest
    {
        [Fact]
        public void HomeListsTheCompaniesBeforeAnyoneSignsIn()
        {
            // No login or token is needed to list the companies.
            var companies = new Service().GetCompanies();

            Assert.Equal(new[] { "DEMO Demo Chile SpA", "DEMO2 Demo Dos Ltda" }, companies.Select(c => c.Code + " " + c.Name));
        }

        [Fact]
        public void TheRightUserIsStoredWithTheTokenTheServerIssued()
        {
            Login();

            var service = new Service();
            Assert.True(service.IsAuth());
            Assert.Equal("Juan", service.ActiveUser.first_name);
            Assert.Equal("11111111-1", service.ActiveUser.rut);
            Assert.Equal("DEMO", service.Company);
            // The token is issued by the server, so only its presence is checked.
            Assert.False(string.IsNullOrEmpty(service.Token));
        }

        [Fact]
        public void AnUnknownRutIsRefusedWithTheServersMessage()
        {
            var service = new Service();
            // A company is set but no login is stored, so the refusal leaves nothing behind.
            service.SetCompany("DEMO");

            var error = Assert.ThrowsAny<System.Exception>(() => service.RemoteLogin("99999999-9"));

            Assert.Contains("Usuario no encontrado", error.Message);
            Assert.False(service.IsAuth());
        }

        [Fact]
        public void InitialLoadCachesEveryBinAndTheTransientOnes()
        {
            var service = Login();

            Assert.True(service.IsInitialLoadFinished());
            // ValidateLocationLocal only consults the cache: 02-P-02 was loaded and 02-P-99 was
            // not.
            Assert.True(service.ValidateLocationLocal("02-P-02"));
            Assert.False(service.ValidateLocationLocal("02-P-99"));
            // The seed gives warehouse 01 five bins.
            Assert.Equal(5, service.GetLocationsByWarehouseLocal("01").Count);
            Assert.Equal(new[] { "01-RECEPCION", "02-TRANSITO" }, service.GetTransientLocationsLocal().OrderBy(b => b));
        }

        [Fact]
        public void ANewPasswordIsTheOneTheNextLoginChecks()
        {
            Login();

            // The change runs on a new Service and relies on the login stored just before.
            new Service().ChangePassword("clave-nueva");

            var service = new Service();
            // This is the same reset Login performs, minus its password check, so the password the
            // server holds is read directly.
            service.SetCompany(null);
            service.SetToken(null);
            service.SetCompany("DEMO");
            Assert.Equal("clave-nueva", service.RemoteLogin("11111111-1").password);
        }
    }
}
