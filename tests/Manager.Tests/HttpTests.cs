/*
 * Tests of code that fetches photos, GPS tracks and bank details over HTTP. Each test runs a
 * LocalServer that answers only the exact paths it expects and gives 404 for everything else, so a
 * malformed URL shows up as missing data. The photo test uses event callbacks wrapped in
 * TaskCompletionSource to await background loads. The track and bank tests check how JSON replies
 * are turned into objects.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using BankInfo;
using HttpRequester;
using Manager.Model;
using PhotoStorage;
using Xunit;

namespace Manager.Tests
{
    public class HttpTests
    {
        [Fact]
        public async Task PhotosComeFromThePhotoServerInTheBackground()
        {
            // Two images of different sizes let the assertions tell which reply reached which
            // event.
            var face = Db.Png(5, 6);
            var stored = Db.Png(8, 9);
            // The expected paths follow from the request: folder, date as yyyy-MM-dd, then file
            // name for LoadPhoto, and the numeric id under /photo/images for LoadDriverPhoto.
            using (new LocalServer(path => path == "/photo/driver/2026-01-02/face.png" ? face : path == "/photo/images/7" ? stored : null))
            {
                var repository = new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
                var loading = new TaskCompletionSource<Tuple<Bitmap, PhotoType>>();
                var loadingPhoto = new TaskCompletionSource<Bitmap>();
                // TrySetResult is used so that a repeated event raise does not throw.
                repository.EndLoading += (bitmap, target) => loading.TrySetResult(Tuple.Create(bitmap, target));
                repository.EndLoadPhoto += (sender, bitmap) => loadingPhoto.TrySetResult(bitmap);

                // LoadPhoto returns null at once; the bitmap comes later through EndLoading,
                // together with the requested Target.
                Assert.Null(repository.LoadPhoto(new PhotoParam
                {
                    Name = "face.png", Date = new DateTime(2026, 1, 2), Type = PhotoFolders.Driver, Target = PhotoType.License
                }));
                repository.LoadDriverPhoto(7);

                var photo = await Db.Within(loading.Task);
                Assert.Equal(5, photo.Item1.Width);
                Assert.Equal(PhotoType.License, photo.Item2);
                Assert.Equal(9, (await Db.Within(loadingPhoto.Task)).Height);
            }
        }

        [Fact]
        public void TrackIsReadFromJson()
        {
            // The date is written as dd.MM.yyyy HH:mm. 37.25 is exactly representable as a float,
            // so the Longitude comparison can use plain equality.
            var json = Encoding.UTF8.GetBytes("{\"Locations\":[{\"Point\":{\"Latitude\":45.5,\"Longitude\":37.25},\"DateTime\":\"01.02.2026 10:00\"}],\"Stoppings\":[],\"Distance\":12.5}");
            using (new LocalServer(path => path.StartsWith("/track?") ? json : null))
            {
                var track = HttpJson.Get<TrackInfo>("http://127.0.0.1:18080/track?serial=912");

                Assert.Equal(12.5, track.Distance);
                Assert.Equal(37.25f, track.Locations[0].Point.Longitude);
            }
        }

        [Fact]
        public async Task BankIsFoundByBikAndAnUnknownBikGivesNothing()
        {
            var json = Encoding.UTF8.GetBytes("{\"name\":\"Банк Юг\",\"city\":\"Краснодар\",\"ks\":\"30101810100000000602\"}");
            // Only this exact query is answered. Any other BIK gets a 404, and CheckBik is
            // expected to return null for it.
            using (new LocalServer(path => path == "/bik?bik=040349602" ? json : null))
            {
                var bank = await new BankRepository().CheckBik("040349602");

                Assert.Equal("Банк Юг", bank.name);
                Assert.Equal("Краснодар", bank.city);
                Assert.Equal("30101810100000000602", bank.ks);
                Assert.Null(await new BankRepository().CheckBik("000000000"));
            }
        }
    }
}
