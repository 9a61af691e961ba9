/*
 * Checks a configured update server for a newer version number and, if the user agrees, downloads
 * the update archive. CheckNewVersion gets the remote number from GetCurrentNumberFromServer,
 * compares it with AppVersion from config and may hand off to LoadNewVersion. Results go out only
 * as EndLoad codes: 0 no newer version, 1 downloaded and restart now, 2 downloaded and install
 * later, 3 error or declined.
 */
using System;
using System.IO;
using System.Net;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;

namespace Manager.Model
{
    public class Updater
    {
        private readonly int _currentVersion;
        private readonly string _server;
        public event EventHandler<int> EndLoad;
        /// <summary>
        /// AppVersion must parse as int or construction throws; UpdateServer is joined to paths
        /// with no separator, so it needs a trailing slash.
        /// </summary>
        public Updater()
        {
            _currentVersion = int.Parse(ConfigurationManager.AppSettings["AppVersion"]);
            _server = ConfigurationManager.AppSettings["UpdateServer"];
        }

        /// <summary>
        /// Async void: callers can't await it and learn the outcome only from EndLoad.
        /// </summary>
        public async void CheckNewVersion()
        {
            int serverVersion;
            try
            {
                serverVersion = await GetCurrentNumberFromServer();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Возникла ошибка при попытке проверить обновление: " + ex.Message, "Ошибка",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                EndLoad?.Invoke(this, 3);
                return;
            }
            if (serverVersion > _currentVersion)
            {
                if (MessageBox.Show("На сервере имеется обновление для этой программы. Загрузить и установить его?",
                        "Найдено обновление", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // LoadNewVersion raises EndLoad itself, so returning here avoids a second
                    // code.
                    LoadNewVersion();
                    return;
                }
                EndLoad?.Invoke(this, 3);
                return;
            }
            EndLoad?.Invoke(this, 0);
        }

        private void LoadNewVersion()
        {
            // Runs on the thread pool, so the message boxes and EndLoad handlers run off the UI
            // thread.
            Task.Run(() =>
            {
                try
                {
                    string filename = "master.zip";
                    string path = "archive/";
                    // Sets TLS 1.2 process-wide before the download; master.zip is saved in the
                    // working directory.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    using (var wc = new WebClient())
                    {
                        string remote = _server + path + filename;
                        wc.DownloadFile(remote, filename);
                    }
                    if (MessageBox.Show(
                        "Сейчас программа будет закрыта, чтобы продолжить процесс обновления. Потом она будет перезапущена автоматически.\nЛибо вы можете продолжить работу, тогда обновление устанoвится после закрытия программы. Продолжить автоматически?",
                        "Прeдупреждение", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        EndLoad?.Invoke(this, 1);
                    }
                    else
                    {
                        EndLoad?.Invoke(this, 2);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Возникла ошибка при попытке загрузить обновление: " + ex.Message, "Ошибка",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    EndLoad?.Invoke(this, 3);
                }
            });
        }

        private Task<int> GetCurrentNumberFromServer()
        {
            return Task.Run(() =>
            {
                const string filename = "version";
                const string path = "master/";
                using (var wc = new WebClient())
                {
                    // Swaps github for raw.githubusercontent to fetch the raw file, then reads its
                    // first line; an unparsable value gives 0, so no update is offered, while an
                    // empty file throws and CheckNewVersion reports code 3.
                    var remote = _server.Replace("github", "raw.githubusercontent") + path + filename;
                    wc.DownloadFile(remote, filename);
                }
                int res;
                if (!int.TryParse(File.ReadAllLines(filename)[0], out res)) return 0;
                return res;
            });
        }
    }
}
