// Stands in for GMap.NET's GMaps singleton and its AccessMode / MouseWheelZoomType settings.
// Nothing is fetched or cached here, so the access mode is only remembered.
namespace GMap.NET
{
    /// <summary>Where map tiles would come from; the stand-in loads no tiles.</summary>
    public enum AccessMode
    {
        ServerAndCache
    }

    /// <summary>How the mouse wheel zooms the map control.</summary>
    public enum MouseWheelZoomType
    {
        /// <summary>Zoom at the point under the mouse and bring that point to the centre.</summary>
        MousePositionAndCenter
    }

    /// <summary>The process-wide map settings.</summary>
    public sealed class GMaps
    {
        private GMaps()
        {
        }

        public static GMaps Instance { get; } = new GMaps();

        /// <summary>
        /// Only stored here; in GMap.NET the mode decides where tiles load from.
        /// </summary>
        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;
    }
}
