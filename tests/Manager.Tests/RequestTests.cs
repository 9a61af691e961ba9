/*
 * Database tests for shipping requests. They check how Main builds the request table and counts
 * requests, how RequestProcessor loads one request with its places and days, and how
 * DataRepository writes edited places back. Each test first truncates and refills the tables it
 * reads, so the results depend only on the rows inserted here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.Model;
using Manager.VewModel;
using Xunit;

namespace Manager.Tests
{
    public class RequestTests
    {
        [Fact]
        public async Task ActiveRequestsShowPlacesCultureDispatcherAndTheirCount()
        {
            // There are three requests with statuses 1, 0 and 2. The one with status 2 is expected
            // to drop out of the table and the count. The other two are expected newest first: 11,
            // created on 3 January, comes before 10, created on 2 January.
            Db.Server("TRUNCATE places; TRUNCATE cultures; TRUNCATE `user`; TRUNCATE company; TRUNCATE request_shipping;" +
                      "INSERT INTO places (id, name) VALUES (1, 'Элеватор'), (2, 'Порт');" +
                      "INSERT INTO cultures (id, name) VALUES (3, 'Пшеница');" +
                      "INSERT INTO company (id, name) VALUES (4, 'Агро');" +
                      "INSERT INTO `user` (id, username, company_id, full_name) VALUES (5, 'disp', 4, 'Иванов И.');" +
                      "INSERT INTO request_shipping (id, place_load, place_unload, culture_id, stevedore_id, status, created_at) VALUES " +
                      "(10, 1, 2, 3, 5, 1, '2026-01-02 10:00'), (11, 2, 1, 3, 5, 0, '2026-01-03 11:30'), (12, 1, 2, 3, 5, 2, '2026-01-04 09:00')");
            var main = new Main();

            await main.LoadRequests(false);
            await main.LoadRequestsCount();

            Assert.Equal(new[] { 11, 10 }, main.RequestsTableData.Select(x => x.Index));
            var row = main.RequestsTableData[0];
            // The first column is the creation time as dd.MM.yyyy HH:mm, then a newline and the
            // status name for status 0.
            Assert.Equal("03.01.2026 11:30\nНовая заявка", row.Column1);
            // Request 11 loads at place 2 and unloads at place 1, so the column reads load place,
            // unload place and culture, one per line.
            Assert.Equal("Порт\nЭлеватор\nПшеница", row.Column2);
            // The dispatcher is found through stevedore_id. The company name comes through that
            // user's company_id.
            Assert.Equal("Иванов И.\nАгро", row.Column3);
            Assert.Equal(2, main.RequestCount);
        }

        [Fact]
        public async Task RequestViewerModelPlacesBothPlacesAndTheShippingDays()
        {
            // Request 7 loads at place 2 and unloads at place 1. The day row for request 8 must
            // not appear among request 7's days.
            Db.Server("TRUNCATE places; TRUNCATE request_shipping; TRUNCATE request_shipping_day;" +
                      "INSERT INTO places (id, name, latitude, longitude) VALUES (1, 'Элеватор', 45.1, 37.2), (2, 'Порт', 44.7, 37.8);" +
                      "INSERT INTO request_shipping (id, place_load, place_unload) VALUES (7, 2, 1);" +
                      "INSERT INTO request_shipping_day (request_shipping_id, date, count_trucks) VALUES (7, '2026-02-01', 3), (7, '2026-02-02', 4), (8, '2026-02-02', 5)");
            var processor = new RequestProcessor(7);
            var loaded = new TaskCompletionSource<bool>();
            // The test also waits for the ShippingDay change notification after Load, so the days
            // may be filled after Load itself completes.
            processor.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(RequestProcessor.ShippingDay)) loaded.TrySetResult(true);
            };

            await processor.Load();
            await Db.Within(loaded.Task);

            Assert.Equal("Порт", processor.LoadPlaceName);
            Assert.Equal("Элеватор", processor.UnloadPlaceName);
            // Comparing to six decimal places absorbs rounding as the coordinates pass between
            // numeric types.
            Assert.Equal(44.7, processor.LoadPosition.Lat, 6);
            Assert.Equal(37.2, processor.UnloadPosition.Lng, 6);
            // Only the two days of request 7 are expected, in date order, with CountTrucks 3 then
            // 4.
            Assert.Equal(new[] { 3, 4 }, processor.ShippingDay.Select(d => (int)d.CountTrucks));
        }

        [Fact]
        public async Task EditedPlacesAreWrittenBack()
        {
            // Place 2 is never fetched or edited. Reading it back unchanged shows that Update
            // touches only the rows it is given.
            Db.Server("TRUNCATE places; INSERT INTO places (id, name, latitude) VALUES (1, 'Элеватор', 45.1), (2, 'Порт', 44.7)");
            var repository = new DataRepository();
            var places = await repository.GetPlacesByIdsAsync(new List<int> { 1 });
            places[0].Name = "Новый элеватор";
            places[0].Latitude = 46.25m;

            await repository.Update(places);

            var stored = await repository.GetPlacesByIdsAsync(new List<int> { 1, 2 });
            Assert.Equal(new[] { "Новый элеватор", "Порт" }, stored.Select(x => x.Name));
            // 46.25 is a decimal literal, so this checks the value survives the round trip through
            // the database without loss.
            Assert.Equal(46.25m, stored[0].Latitude);
        }
    }
}
