using System.Configuration;
using System.Net;
using System.Threading.Tasks;
using HttpRequester;

namespace BankInfo
{
    /// <summary>
    /// Сведения о банке, которые отдаёт сервис БИК
    /// </summary>
    public class Bank
    {
        public string name { get; set; }
        public string city { get; set; }
        public string ks { get; set; }
    }

    /// <summary>
    /// Поиск банка по БИК через сервис, адрес которого указан в настройке BikService
    /// </summary>
    public class BankRepository
    {
        public Task<Bank> CheckBik(string bik)
        {
            return Task.Run(() =>
            {
                try
                {
                    var bank = HttpJson.Get<Bank>(ConfigurationManager.AppSettings["BikService"] + WebUtility.UrlEncode(bik));
                    return string.IsNullOrEmpty(bank?.name) ? null : bank;
                }
                catch (WebException)
                {
                    return null;
                }
            });
        }
    }
}
