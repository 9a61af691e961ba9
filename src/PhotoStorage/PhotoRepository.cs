using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace PhotoStorage
{
    /// <summary>
    /// Папки сервера фотографий
    /// </summary>
    public enum PhotoFolders
    {
        Driver,
        Truck
    }

    /// <summary>
    /// Куда в форме идёт загруженное фото
    /// </summary>
    public enum PhotoType
    {
        Driver,
        License,
        Sts,
        StsBack
    }

    /// <summary>
    /// Что загрузить: имя файла, дата его создания, папка и назначение
    /// </summary>
    public class PhotoParam
    {
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public PhotoFolders Type { get; set; }
        public PhotoType Target { get; set; }
    }

    /// <summary>
    /// Загрузка фотографий с сервера фотографий в фоне
    /// </summary>
    public class PhotoRepository
    {
        private readonly string _server;

        public event Action<Bitmap, PhotoType> EndLoading;
        public event EventHandler<Bitmap> EndLoadPhoto;

        public PhotoRepository(string server)
        {
            _server = server.TrimEnd('/');
        }

        /// <summary>
        /// Запускает загрузку и сразу возвращает null; фото придёт в событии EndLoading
        /// </summary>
        public Bitmap LoadPhoto(PhotoParam param)
        {
            var url = $"{_server}/{param.Type.ToString().ToLower()}/{param.Date:yyyy-MM-dd}/{Uri.EscapeDataString(param.Name ?? "")}";
            Task.Run(() => EndLoading?.Invoke(Download(url), param.Target));
            return null;
        }

        /// <summary>
        /// Загружает сохранённое изображение по его номеру; фото придёт в событии EndLoadPhoto
        /// </summary>
        public void LoadDriverPhoto(int id)
        {
            Task.Run(() => EndLoadPhoto?.Invoke(this, Download($"{_server}/images/{id}")));
        }

        private static Bitmap Download(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    return new Bitmap(new MemoryStream(client.DownloadData(url)));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
