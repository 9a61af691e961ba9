// Stands in for GMap.NET.WindowsPresentation.GMapRoute: a line through points, shown as a Path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// A polyline marker: its Position is the first point and its Shape a <see cref="Path"/> drawn
    /// from there through the points, in the map's local pixels.
    /// </summary>
    public class GMapRoute : GMapMarker
    {
        public GMapRoute(IEnumerable<PointLatLng> points)
            : this((points ?? throw new ArgumentNullException(nameof(points))).ToList())
        {
        }

        private GMapRoute(List<PointLatLng> points)
            : base(points.FirstOrDefault())
        {
            Points = points;
        }

        public List<PointLatLng> Points { get; }

        /// <summary>The zoom the shape was drawn for; the control redraws it when the zoom differs.</summary>
        internal double ShapeZoom { get; private set; } = double.NaN;

        /// <summary>
        /// Makes the Shape a Path through the points at the map's zoom. An existing Path keeps its
        /// stroke and only gets the new geometry.
        /// </summary>
        public void RegenerateShape(GMapControl map)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));

            var zoom = map.Zoom;
            Geometry geometry = Geometry.Empty;
            if (Points.Count > 0)
            {
                double originX, originY;
                MercatorProjection.ToPixel(Position, zoom, out originX, out originY);
                var figure = new PathFigure { IsClosed = false, IsFilled = false };
                var line = new PolyLineSegment { IsStroked = true };
                for (var i = 0; i < Points.Count; i++)
                {
                    double x, y;
                    MercatorProjection.ToPixel(Points[i], zoom, out x, out y);
                    var point = new Point(x - originX, y - originY);
                    if (i == 0)
                        figure.StartPoint = point;
                    else
                        line.Points.Add(point);
                }
                figure.Segments.Add(line);
                geometry = new PathGeometry(new[] { figure });
                geometry.Freeze();
            }

            ShapeZoom = zoom;
            var path = Shape as Path;
            if (path == null)
                Shape = new Path { Data = geometry };
            else
                path.Data = geometry;
        }
    }
}
