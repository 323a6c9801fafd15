/*
 * Tests user accounts end to end. A user is given a hashed password and saved, then signed in with
 * a login and password. Users are listed by permission type, then deleted. A second test checks
 * that a login that is already taken makes Save return 0 on both insert and update.
 */
using System.Linq;
using DataLayer.VelvoDex.IMP;
using Xunit;

namespace Backend.Tests
{
    public class UsersTests : BackendTest
    {
        [Fact]
        public void UserSignsInWithTheHashedPasswordAndIsListedByPermissionType()
        {
            var Permission = new Permissions { Name = "Lekarz", Type = "DOCTOR" };
            Permission.Save();
            var User = new Users { Name = "Jan", SecondName = "Lekarski", Login = "jlekarski", IdPermissions = Permission.IdPermissions };
            // The password is hashed into the object before Save, so the login-and-password
            // constructor below can match it.
            User.PassCrypt("tajne");
            Assert.True(User.Save() > 0);

            var SignedIn = new Users("jlekarski", "tajne");
            Assert.Equal(User.IdUsers, SignedIn.IdUsers);
            Assert.Equal("DOCTOR", SignedIn.PermissionsType);
            // A wrong password yields a user with IdUsers 0 rather than an exception.
            Assert.Equal(0, new Users("jlekarski", "inne").IdUsers);
            Assert.Equal(new[] { "Jan Lekarski" }, Users.GetUsers("DOCTOR").Select(u => u.Name_SecondName).ToArray());
            Assert.Contains(Permissions.GetPermissions(), p => p.Type == "DOCTOR");
            // An empty string from Delete means success; loading the deleted id afterwards gives
            // IdUsers 0.
            Assert.Equal("", new Users { IdUsers = User.IdUsers }.Delete());
            Assert.Equal(0, new Users(User.IdUsers).IdUsers);
        }

        [Fact]
        public void LoginMustBeUniqueOnInsertAndUpdate()
        {
            var First = new Users { Name = "Anna", SecondName = "Pierwsza", Login = "apierwsza", IdPermissions = 1 };
            First.PassCrypt("a");
            Assert.True(First.Save() > 0);
            var Second = new Users { Name = "Anna", SecondName = "Druga", Login = "apierwsza", IdPermissions = 1 };
            Second.PassCrypt("b");
            // A duplicate login makes Save return 0 instead of a new id.
            Assert.Equal(0, Second.Save());

            Second.Login = "adruga";
            int IdSecond = Second.Save();
            Assert.True(IdSecond > 0);
            // Changing a saved user's login to one that is taken is rejected too, and the stored
            // login stays "adruga".
            var Loaded = new Users(IdSecond) { Login = "apierwsza" };
            Assert.Equal(0, Loaded.Save());
            Assert.Equal("adruga", new Users(IdSecond).Login);
        }
    }
}
