// Stands in for GMap.NET's map providers (GMapProvider, GoogleMapProvider, GMapProviders).
// The stand-in draws no tiles, so a provider is only a name for the control's MapProvider setting.
namespace GMap.NET.MapProviders
{
    /// <summary>A source of map tiles; here it serves none.</summary>
    public abstract class GMapProvider
    {
    }

    /// <summary>
    /// Serves no tiles, unlike GMap.NET's, which loads Google map tiles.
    /// </summary>
    public sealed class GoogleMapProvider : GMapProvider
    {
        private GoogleMapProvider()
        {
        }

        public static GoogleMapProvider Instance { get; } = new GoogleMapProvider();
    }

    /// <summary>The known providers.</summary>
    public static class GMapProviders
    {
        public static GoogleMapProvider GoogleMap => GoogleMapProvider.Instance;
    }
}
