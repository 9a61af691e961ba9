using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace HttpRequester
{
    /// <summary>
    /// Загрузка JSON по адресу и разбор его в объект
    /// </summary>
    public static class HttpJson
    {
        public static T Get<T>(string url)
        {
            return JsonConvert.DeserializeObject<T>(HttpString.Get(url));
        }
    }

    /// <summary>
    /// Загрузка ответа сервера как текста
    /// </summary>
    public static class HttpString
    {
        public static string Get(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }
}
