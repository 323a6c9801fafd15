using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class InstallTests : BackendTest
    {
        [Fact]
        public void UslClinetInstallsTheSchemaAndSeedRowsForTheApplicationsUser()
        {
            Assert.Contains("CreateDb: \n", InstallOutput.Replace("\r", ""));
            Assert.Contains("FillDb: \n", InstallOutput.Replace("\r", ""));
            Assert.Equal(new[] { "CHEMICZNY", "FIZYCZNY-HAŁAS" }, Factors.GetFactors().Select(f => f.Keys).OrderBy(k => k).ToArray());
            Assert.Equal("ACTIVE", new ExaminationsStatuses((int)ExaminationsStatusesKeys.ACTIVE).Keys);
            Assert.Equal("CLOSE", new ExaminationsStatuses((int)ExaminationsStatusesKeys.CLOSE).Keys);
            Assert.Equal("ADMIN", new Users("admin", "admin").PermissionsType);
        }
    }
}
