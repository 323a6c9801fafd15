/*
 * Checks the installation run that BackendTest prepares. Its output must report the CreateDb and
 * FillDb steps with nothing after either label. The seed rows must be present: both factor keys,
 * both status keys and an admin user. A second install, into another database, must leave a login
 * created beforehand still able to connect.
 */
using System.Data.SqlClient;
using System.Linq;
using DataLayer.VelvoDex.IMP;
using DbLayer.VelvoDex;
using Xunit;

namespace Backend.Tests
{
    public class InstallTests : BackendTest
    {
        [Fact]
        public void UslClinetInstallsTheSchemaAndSeedRowsForTheApplicationsUser()
        {
            // Carriage returns are dropped so the label followed by an empty line matches on any
            // line ending.
            Assert.Contains("CreateDb: \n", InstallOutput.Replace("\r", ""));
            Assert.Contains("FillDb: \n", InstallOutput.Replace("\r", ""));
            Assert.Equal(new[] { "CHEMICZNY", "FIZYCZNY-HAŁAS" }, Factors.GetFactors().Select(f => f.Keys).OrderBy(k => k).ToArray());
            Assert.Equal("ACTIVE", new ExaminationsStatuses((int)ExaminationsStatusesKeys.ACTIVE).Keys);
            Assert.Equal("CLOSE", new ExaminationsStatuses((int)ExaminationsStatusesKeys.CLOSE).Keys);
            // The seeded admin/admin user has ADMIN permissions.
            Assert.Equal("ADMIN", new Users("admin", "admin").PermissionsType);
        }

        [Fact]
        public void InstallLeavesTheServersOtherLogins()
        {
            // Creates another login with the admin credentials from settings, falling back to the
            // defaults shown.
            new Db(Server, Database, "ProgramOchronySluchu2", "Inny1", Setting("ADMIN_USER", "sa"), Setting("ADMIN_PASS", "StandInAdmin1")).CreateLogin();
            Assert.Contains("FillDb: \n", Install("VelvoDexOther").Replace("\r", ""));
            // Opening succeeds only if the login still exists after the second install.
            using (var Other = new SqlConnection("Server=" + Server + ";UID=ProgramOchronySluchu2;PWD=Inny1;"))
                Other.Open();
        }
    }
}
