/*
 * Database tests for user handling: the paged users table in Main, saving users and companies
 * through DataRepository, deleting users with their driver, truck and trailer links, lookup by
 * user name for sign-in, and the trips tab. Each test truncates and refills the tables it reads
 * first. The tests then check both what the view model shows and what the repository reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.Model;
using Manager.Model.SqlTables;
using Manager.VewModel;
using Xunit;

namespace Manager.Tests
{
    public class UserTests
    {
        [Fact]
        public async Task UsersPageShowsCompaniesAndStaysWithinTheLastPage()
        {
            // User 2 has company_id 0, which matches no company row, so its company column is
            // expected to be empty rather than the row missing.
            Db.Server("TRUNCATE `user`; TRUNCATE company; INSERT INTO company (id, name) VALUES (1, 'Агро');" +
                      "INSERT INTO `user` (id, username, full_name, company_id) VALUES (1, 'a', 'Первый', 1), (2, 'b', 'Второй', 0), (3, 'c', 'Третий', 1)");
            var main = new Main { PageSize = 2 };

            await main.LoadUsersTable(false);
            // Users are expected with the highest id first, so with two per page the first page
            // holds users 3 and 2.
            Assert.Equal(new[] { "Третий", "Второй" }, main.UsersTableData.Select(x => x.Column2));
            Assert.Equal(new[] { "Агро", "" }, main.UsersTableData.Select(x => x.Column3));
            // The text gives the 1-based range of shown rows and the total.
            Assert.Equal("Показано 1–2 из 3", main.InfoText);

            // Three users at two per page make two pages. A step of 7 is past the end and is
            // expected to be clamped to 1. That makes CurrentStep zero-based: step 1 is the second
            // page, which holds only user 1, shown as 3–3.
            main.CurrentStep = 7;
            await main.LoadUsersTable(false);
            Assert.Equal(1, main.CurrentStep);
            Assert.Equal(new[] { 1 }, main.UsersTableData.Select(x => x.Index));
            Assert.Equal("Показано 3–3 из 3", main.InfoText);
        }

        [Fact]
        public async Task UserEditorSavesANewUserThenItsChangesAndTheCompanyBank()
        {
            Db.Server("TRUNCATE `user`; TRUNCATE company; INSERT INTO company (id, name) VALUES (1, 'Агро'), (2, 'Зерно')");
            var repository = new DataRepository();
            var user = new User { UserName = "novikov", FullName = "Новиков", Password = "secret" };

            // A user with Id 0 is inserted and gets the generated id back. The later Save of the
            // same object is expected to update it, since the user count stays at 1.
            await repository.Save(user);
            Assert.NotEqual(0, user.Id);

            // The company is looked up by name, which yields the existing row with id 2 that the
            // later assertions use.
            var company = await repository.GetCompany("Зерно");
            company.Bik = "040349602";
            await repository.Save(company);
            user.CompanyId = company.Id;
            user.Email = "novikov@example.com";
            await repository.Save(user);

            var stored = await repository.GetUserById(user.Id);
            Assert.Equal("novikov@example.com", stored.Email);
            Assert.Equal(2, stored.CompanyId);
            Assert.Equal("040349602", (await repository.GetCompanyClient(2)).Bik);
            // Company names are expected in id order.
            Assert.Equal(new[] { "Агро", "Зерно" }, await repository.GetAllCompanies());
            Assert.Equal(1, await repository.GetAllUsersCount());
        }

        [Fact]
        public async Task DeletingUsersRemovesTheirLinksAndLeavesOthers()
        {
            // User 1 has a driver, a truck and a trailer link. User 2 has only driver 11, which
            // must survive the deletion.
            Db.Server("TRUNCATE `user`; TRUNCATE user_driver; TRUNCATE user_truck; TRUNCATE user_trailer;" +
                      "INSERT INTO `user` (id, username) VALUES (1, 'a'), (2, 'b');" +
                      "INSERT INTO user_driver (driver_id, user_id) VALUES (10, 1), (11, 2);" +
                      "INSERT INTO user_truck (truck_id, user_id) VALUES (20, 1);" +
                      "INSERT INTO user_trailer (trailer_id, user_id) VALUES (30, 1)");
            var repository = new DataRepository();

            // Deleting through Main rather than the repository checks that the link tables are
            // cleared along with the user row.
            await new Main().DeleteUsers(new List<int> { 1 });

            Assert.Null(await repository.GetUserById(1));
            Assert.NotNull(await repository.GetUserById(2));
            // Of drivers 10 and 11, only 11 still maps to a user, and that user is user 2.
            Assert.Equal(new[] { 2 }, repository.GetUsersForDrivers(new List<int> { 10, 11 }).Select(x => x.Id));
            Assert.Empty(await repository.GetTruckForUser(new List<int> { 1 }));
            Assert.Empty(await repository.GetTrailerForUser(new List<int> { 1 }));
        }

        [Fact]
        public async Task DeletingNoUsersDeletesNothing()
        {
            Db.Server("TRUNCATE `user`; INSERT INTO `user` (id, username) VALUES (1, 'a')");
            var repository = new DataRepository();

            // An empty id list must affect zero rows and leave the table untouched instead of
            // deleting every user.
            Assert.Equal(0, await repository.DeleteUsers(new List<int>()));
            Assert.Equal(1, await repository.GetAllUsersCount());
        }

        [Fact]
        public async Task SignInFindsTheUserByName()
        {
            Db.Server("TRUNCATE `user`; INSERT INTO `user` (id, username, password) VALUES (1, 'dispatcher', 'secret'), (2, 'other', 'x')");
            var repository = new DataRepository();

            // The stored password is expected back unchanged, and an unknown name yields null.
            Assert.Equal("secret", (await repository.GetUserByName("dispatcher")).Password);
            Assert.Null(await repository.GetUserByName("nobody"));
        }

        [Fact]
        public async Task TripsTabShowsTripsInWorkWithDriverAndTruck()
        {
            // User 1 has two work rows, with statuses 1 and 2. Only the status 1 row is expected
            // on the trips tab, showing the driver's full name, the truck plate and step_id 3 as
            // text.
            Db.Server("TRUNCATE user_current_work; TRUNCATE `user`; TRUNCATE accreditation_truck;" +
                      "INSERT INTO `user` (id, username, full_name) VALUES (1, 'a', 'Водитель Один');" +
                      "INSERT INTO accreditation_truck (id, plate) VALUES (2, 'А123ВС93');" +
                      "INSERT INTO user_current_work (user_id, truck_id, status, step_id) VALUES (1, 2, 1, 3), (1, 2, 2, 4)");
            var main = new Main();

            await main.SelectTrips(false);

            var trip = Assert.Single(main.TripsTableData);
            Assert.Equal(1, trip.Index);
            Assert.Equal("Водитель Один", trip.Column2);
            Assert.Equal("А123ВС93", trip.Column3);
            Assert.Equal("3", trip.Column4);
        }
    }
}
