/*
 * Fetches a vehicle's route for a date window as a TrackInfo over HTTP JSON. Load first passes the
 * identifier through CheckPlate, which swaps a plate-shaped value for a device serial via
 * GetDeviceId, then builds the window and queries. Every failure shows a message box and returns
 * null.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using HttpRequester;

namespace Manager.Model
{
    public static class TrackRepository
    {
        public static TrackInfo Load(TrackRequest trackRequest)
        {
            try
            {
                var device = trackRequest.Device;
                var dev = CheckPlate(device);
                if (dev.IsNullOrEmpty())
                {
                    MessageBox.Show("Не удалось получить ответ на запрос номера прибора по номеру машины.", "Ошибка",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                device = dev;

                DateTime dBegin;
                DateTime dEnd;
                // A MinValue end means one day, from 21:00 before BeginDate to 21:00 of it; e.g.
                // 10 Mar 00:00 gives 9 Mar 21:00 to 10 Mar 21:00.
                if (trackRequest.EndDate == DateTime.MinValue)
                {
                    dBegin = trackRequest.BeginDate.AddDays(-1);
                    dBegin = dBegin.AddHours(+21);

                    dEnd = dBegin.AddDays(+1);
                }
                else
                {
                    // Both bounds shift back three hours, like the branch above; equal bounds
                    // widen to one day.
                    dBegin = trackRequest.BeginDate.AddHours(-3);
                    dEnd = trackRequest.EndDate.AddHours(-3);
                    if (dEnd == dBegin) dEnd = dEnd.AddDays(+1);
                }

                // Dates are formatted with the current culture's default DateTime format.
                var track = HttpJson.Get<TrackInfo>(string.Format("http://track-api.example/api/smarttrack?request=abouttrack&serial={0}&dateBegin={1}&dateEnd={2}", device, dBegin, dEnd));
                if (track == null || track.Locations.Count == 0)
                {
                    MessageBox.Show("Маршрут за этот период не найден", "Не получилось...", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }

                return track;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Получена ошибка при попытке найти маршрут за этот период:\n"+ex.Message, "Не получилось...", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Values starting with a non-digit, three digits, two non-digits and two digits, like
        /// A123BC77, are looked up as plates; others pass through unchanged.
        /// </summary>
        private static string CheckPlate(string lastDevice)
        {
            var regex = new Regex(@"^\D\d{3}\D{2}\d{2}");
            if (!regex.IsMatch(lastDevice)) return lastDevice;
            return GetDeviceId(lastDevice);
        }

        private static string GetDeviceId(string lastDevice)
        {
            return HttpString.Get(string.Format("http://plates.example:1972?~Plate~={0}&**GetDeviceId**", lastDevice));
        }
    }
}
