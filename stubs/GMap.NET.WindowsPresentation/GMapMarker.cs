// Stands in for GMap.NET.WindowsPresentation.GMapMarker: a point on the map and the element shown there.
using System.Windows;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// A point on the map; the control places the top-left of <see cref="Shape"/> at the point
    /// (a shape anchors itself elsewhere with a negative Margin).
    /// </summary>
    public class GMapMarker
    {
        private PointLatLng _position;
        private UIElement _shape;

        public GMapMarker(PointLatLng pos)
        {
            _position = pos;
        }

        public PointLatLng Position
        {
            get { return _position; }
            set
            {
                _position = value;
                Map?.MarkersChanged();
            }
        }

        public UIElement Shape
        {
            get { return _shape; }
            set
            {
                _shape = value;
                Map?.MarkersChanged();
            }
        }

        /// <summary>The control whose Markers hold this marker, once it has shown it.</summary>
        internal GMapControl Map { get; set; }
    }
}
