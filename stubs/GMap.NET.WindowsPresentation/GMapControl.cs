// Stands in for GMap.NET.WindowsPresentation.GMapControl, the WPF map control.
// It loads no tiles: it draws a plain background and places each marker's Shape at its point by the
// Web-Mercator projection around Position (the control's centre) at Zoom; it drags and wheel-zooms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    public class GMapControl : Canvas
    {
        private static readonly Brush PlainBackground = CreateBackground();

        private List<GMapMarker> _shown = new List<GMapMarker>();
        private bool _markersDirty;
        private PointLatLng _position;
        private double _zoom = 2;
        private int _minZoom = 2;
        private int _maxZoom = 17;
        private bool _dragging;
        private Point _dragLast;

        public GMapControl()
        {
            Background = PlainBackground;
            ClipToBounds = true;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += (sender, args) => MarkersChanged();
        }

        /// <summary>Raised while the user drags the map (after Position has moved).</summary>
        public event Action OnMapDrag;

        /// <summary>Raised when Zoom has changed.</summary>
        public event Action OnMapZoomChanged;

        /// <summary>Where tiles would come from; the stand-in draws none.</summary>
        public GMapProvider MapProvider { get; set; }

        /// <summary>
        /// This stub ignores MouseWheelZoomType, since OnMouseWheel always recentres on the point
        /// under the mouse. GMap.NET's control picks its wheel-zoom behaviour from this setting.
        /// </summary>
        public MouseWheelZoomType MouseWheelZoomType { get; set; } = MouseWheelZoomType.MousePositionAndCenter;

        public bool CanDragMap { get; set; } = true;

        public MouseButton DragButton { get; set; } = MouseButton.Left;

        /// <summary>The markers shown, each Shape placed at its Position.</summary>
        public ObservableCollection<GMapMarker> Markers { get; }

        public int MinZoom
        {
            get { return _minZoom; }
            set
            {
                _minZoom = value;
                Zoom = _zoom;
            }
        }

        public int MaxZoom
        {
            get { return _maxZoom; }
            set
            {
                _maxZoom = value;
                Zoom = _zoom;
            }
        }

        /// <summary>The zoom level, kept within MinZoom..MaxZoom; the world is 256·2^Zoom pixels wide.</summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                var zoom = Math.Max(_minZoom, Math.Min(_maxZoom, value));
                if (zoom == _zoom)
                    return;
                _zoom = zoom;
                PlaceMarkers();
                OnMapZoomChanged?.Invoke();
            }
        }

        /// <summary>The point at the centre of the control.</summary>
        public PointLatLng Position
        {
            get { return _position; }
            set
            {
                _position = value;
                PlaceMarkers();
            }
        }

        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            var local = ToLocal(point);
            return new GPoint((long)Math.Round(local.X), (long)Math.Round(local.Y));
        }

        public PointLatLng FromLocalToLatLng(int x, int y) => ToLatLng(new Point(x, y));

        internal void MarkersChanged()
        {
            // Shapes are taken into the canvas at the next measure, so that Markers.Clear() followed by
            // Markers.Add() of the same Shape leaves that element in the tree (and under the mouse).
            _markersDirty = true;
            InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (_markersDirty)
                SyncShapes();
            return base.MeasureOverride(constraint);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            PlaceMarkers();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!CanDragMap || e.ChangedButton != DragButton || _dragging)
                return;
            _dragLast = e.GetPosition(this);
            _dragging = CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging)
                return;
            var now = e.GetPosition(this);
            var shift = now - _dragLast;
            _dragLast = now;
            if (shift.X == 0 && shift.Y == 0)
                return;
            Position = ToLatLng(Centre - shift);
            OnMapDrag?.Invoke();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (_dragging && e.ChangedButton == DragButton)
                ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            _dragging = false;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var zoom = Math.Max(_minZoom, Math.Min(_maxZoom, Math.Round(_zoom) + Math.Sign(e.Delta)));
            if (zoom == _zoom)
                return;
            // The point under the mouse becomes the centre (the MousePositionAndCenter the windows set).
            _position = ToLatLng(e.GetPosition(this));
            Zoom = zoom;
            e.Handled = true;
        }

        private Point Centre => new Point(ActualWidth / 2, ActualHeight / 2);

        private Point ToLocal(PointLatLng point)
        {
            double x, y, centreX, centreY;
            MercatorProjection.ToPixel(point, _zoom, out x, out y);
            MercatorProjection.ToPixel(_position, _zoom, out centreX, out centreY);
            return new Point(x - centreX + ActualWidth / 2, y - centreY + ActualHeight / 2);
        }

        private PointLatLng ToLatLng(Point local)
        {
            double centreX, centreY;
            MercatorProjection.ToPixel(_position, _zoom, out centreX, out centreY);
            return MercatorProjection.FromPixel(
                centreX + local.X - ActualWidth / 2, centreY + local.Y - ActualHeight / 2, _zoom);
        }

        /// <summary>Makes the canvas hold exactly the Shapes of Markers, then places them.</summary>
        private void SyncShapes()
        {
            _markersDirty = false;
            var markers = Markers.ToList();
            foreach (var marker in _shown.Except(markers))
                if (marker.Map == this)
                    marker.Map = null;
            foreach (var marker in markers)
                marker.Map = this;
            _shown = markers;

            var shapes = markers.Select(m => m.Shape).Where(s => s != null).Distinct().ToList();
            for (var i = Children.Count - 1; i >= 0; i--)
                if (!shapes.Contains(Children[i]))
                    Children.RemoveAt(i);
            foreach (var shape in shapes.Where(s => !Children.Contains(s)))
            {
                (VisualTreeHelper.GetParent(shape) as Panel)?.Children.Remove(shape);
                Children.Add(shape);
            }
            PlaceMarkers();
        }

        private void PlaceMarkers()
        {
            foreach (var marker in Markers)
            {
                var route = marker as GMapRoute;
                if (route != null && route.Shape != null && route.ShapeZoom != _zoom)
                    route.RegenerateShape(this);
                if (marker.Shape == null)
                    continue;
                var local = ToLocal(marker.Position);
                SetLeft(marker.Shape, local.X);
                SetTop(marker.Shape, local.Y);
            }
        }

        private static Brush CreateBackground()
        {
            var brush = new SolidColorBrush(Color.FromRgb(0xE5, 0xE3, 0xDF));
            brush.Freeze();
            return brush;
        }
    }
}
