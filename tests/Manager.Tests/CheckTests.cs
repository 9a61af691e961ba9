/*
 * Tests the accreditation list in Main and the CheckDriver, CheckTruck and CheckTrailer comparers
 * against the server database. Each test resets its tables through Db.Server first. The list test
 * loads through Main, then switches the display mode and counts. The comparer tests build a
 * candidate in memory and construct the checker, which reads the matching accredited records and
 * owners at once. They then wait up to ten seconds on LoadingPhoto, because the photo arrives in
 * the background. The last test uses no database and checks that a copy constructor gives an equal
 * object until one compared field changes.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Manager.Model.SqlTables;
using Manager.VewModel;
using Xunit;

namespace Manager.Tests
{
    public class CheckTests
    {
        [Fact]
        public async Task ChecksListShowsUnconfirmedOnesSplitByPostponementAndTheirCount()
        {
            Db.Server("TRUNCATE accreditation_driver; TRUNCATE accreditation_truck; TRUNCATE accreditation_trailer;" +
                      "TRUNCATE user_driver; TRUNCATE user_truck; TRUNCATE user_trailer; TRUNCATE `user`;" +
                      "INSERT INTO `user` (id, username) VALUES (1, 'petrov');" +
                      "INSERT INTO accreditation_driver (id, surname, name, middle_name, wait, confirm) VALUES " +
                      "(1, 'Петров', 'Пётр', 'Петрович', 0, 0), (2, 'Сидоров', 'Сидор', 'С.', 1, 0), (3, 'Готов', 'Г', 'Г', 0, 1);" +
                      "INSERT INTO accreditation_truck (id, plate, brand) VALUES (4, 'А123ВС93', 'КамАЗ');" +
                      "INSERT INTO accreditation_trailer (id, plate, status) VALUES (5, 'АН733123', 1);" +
                      "INSERT INTO user_driver (driver_id, user_id) VALUES (1, 1)");
            var main = new Main();

            await main.LoadCheck(false, false);
            // The default mode lists only items that are neither postponed nor confirmed: driver 1
            // and truck 4. Driver 2 has wait 1, driver 3 has confirm 1, and trailer 5 with status
            // 1 is absent.
            Assert.Equal(new[] { "Водитель", "Автомобиль" }, main.CheckTableData.Select(x => x.Column2));
            Assert.Equal("Петров Пётр Петрович", main.CheckTableData[0].Column3);
            // The owner's username comes through the user_driver link and is followed by a line
            // break.
            Assert.Equal("petrov\n", main.CheckTableData[0].Column4);
            Assert.Equal("А123ВС93 КамАЗ", main.CheckTableData[1].Column3);

            main.CheckShowMode(true);
            // Switching the mode without reloading shows the postponed items, which here is driver
            // 2 alone.
            Assert.Equal(new[] { 2 }, main.CheckTableData.Select(x => x.Index));

            await main.LoadCheckCount();
            // The count is 3: drivers 1 and 2 plus truck 4. Postponed items are counted, while the
            // confirmed driver 3 and trailer 5 are not.
            Assert.Equal(3, main.CheckCount);
        }

        [Fact]
        public void DriverCheckComparesWithEachAccreditedDriverFoundByPhoneOrSurname()
        {
            Db.Server("TRUNCATE accreditation_drivers; TRUNCATE user_driver; TRUNCATE images_repository;" +
                      "INSERT INTO accreditation_drivers (id, surname, name, middle_name, phone1, creation_date) VALUES " +
                      "(1, 'Петров', 'Пётр', 'Петрович', '9001112233', '2026-01-01'), (2, 'Петров', 'Павел', '', '9005556677', '2026-01-02')," +
                      "(3, 'Иванов', 'Иван', '', '9009990000', '2026-01-03')");
            // Document 2 is expected to read as a driving licence.
            var driver = new AccreditationDriver { Id = 1, Surname = "Петров", Name = "Пётр", MiddleName = "Петрович", Phone1 = "9001112233", Document = 2 };

            var check = new CheckDriver(driver);

            // Rows 1 and 2 share the surname Петров, and row 1 also shares the phone. Иванов
            // matches neither, so there are two matches and the first is shown.
            Assert.Equal(2, check.FromDbCount);
            Assert.Equal("Показано 1 из 2", check.ShowInfo);
            Assert.Equal("Водительское удостоверение", check.DocTypeText);
            Assert.True(check.SurnameEqual && check.NameEqual && check.MiddleNameEqual && check.Phone1Equal);
            // SpinUntil polls LoadingPhoto for up to 10 seconds and returns false on timeout,
            // which fails the test instead of letting it hang.
            Assert.True(SpinWait.SpinUntil(() => !check.LoadingPhoto, 10000));

            // Moving to the second match, Павел, makes the names differ and puts the list at its
            // last entry, so only the left button stays enabled.
            check.ListToRight();
            Assert.Equal("Павел", check.DbName);
            Assert.False(check.NameEqual);
            Assert.False(check.ToRightEnbl);
            Assert.True(check.ToLeftEnbl);
        }

        [Fact]
        public void TruckCheckShowsTheAccreditedPlateTypeAndOwners()
        {
            Db.Server("TRUNCATE accreditation_trucks; TRUNCATE user_truck; TRUNCATE `user`; TRUNCATE images_repository;" +
                      "INSERT INTO accreditation_trucks (plate, creation_date) VALUES ('А123ВС93', '2026-01-01'), ('В456ОР93', '2026-01-01');" +
                      "INSERT INTO `user` (id, username, full_name) VALUES (2, 'ivanov', 'Иванов');" +
                      "INSERT INTO user_truck (truck_id, user_id) VALUES (4, 2)");
            // TrailerType 2 is expected to show as Самосвал. Only plate А123ВС93 of the two
            // accredited trucks matches the candidate.
            var truck = new AccreditationTruck { Id = 4, Plate = "А123ВС93", Brand = "КамАЗ", TrailerType = 2, Document = 1 };

            var check = new CheckTruck(truck);

            Assert.Equal("А123ВС93", check.DbPlate);
            Assert.Equal("Самосвал", check.Trailer);
            // The owner entry is the full name and then the username, found through user_truck for
            // truck id 4.
            Assert.Equal(new[] { "Иванов ivanov" }, check.UserList);
        }

        [Fact]
        public void TrailerCheckListsTheUsersOfTheTrailer()
        {
            Db.Server("TRUNCATE user_driver; TRUNCATE user_trailer; TRUNCATE `user`; TRUNCATE images_repository;" +
                      "INSERT INTO `user` (id, username, full_name) VALUES (1, 'driverOwner', 'Водитель'), (2, 'trailerOwner', 'Прицепщик');" +
                      "INSERT INTO user_driver (driver_id, user_id) VALUES (5, 1);" +
                      "INSERT INTO user_trailer (trailer_id, user_id) VALUES (5, 2)");

            var check = new CheckTrailer(new AccreditationTrailer { Id = 5, Plate = "АН733123", Document = 1 });

            // user_driver also links id 5 to another user, yet only the trailer's owner is listed,
            // so the lookup keeps to user_trailer.
            Assert.Equal(new[] { "Прицепщик trailerOwner" }, check.UserList);

            // Renaming images_repository makes the photo lookup fail. The checker must still clear
            // LoadingPhoto within 10 seconds, and the finally block restores the table for the
            // other tests.
            Db.Server("RENAME TABLE images_repository TO images_off");
            try
            {
                var photoLookupFails = new CheckTrailer(new AccreditationTrailer { Id = 5, Plate = "АН733123", Document = 1 });
                Assert.True(SpinWait.SpinUntil(() => !photoLookupFails.LoadingPhoto, 10000));
            }
            finally
            {
                Db.Server("RENAME TABLE images_off TO images_repository");
            }
        }

        [Fact]
        public void AnEditedDriverOrTruckNoLongerEqualsItsCopy()
        {
            var driver = new AccreditationDriver { Id = 1, Surname = "Петров", Phone1 = "9001112233" };
            // The copy starts equal. Changing Phone1 alone, or TrailerType alone on the truck,
            // breaks Equals, which shows that both fields take part in the comparison.
            var driverCopy = new AccreditationDriver(driver);
            Assert.True(driverCopy.Equals(driver));
            driverCopy.Phone1 = "9001112234";
            Assert.False(driverCopy.Equals(driver));

            var truck = new AccreditationTruck { Id = 1, Plate = "А123ВС93", TrailerType = 1 };
            var truckCopy = new AccreditationTruck(truck);
            Assert.True(truckCopy.Equals(truck));
            truckCopy.TrailerType = 2;
            Assert.False(truckCopy.Equals(truck));
        }
    }
}
