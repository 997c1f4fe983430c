// Stand-in for Windows7.Multitouch (Windows touch messages and the manipulation processor), written
// from the library's callers. The screen is plain: a caller delivers touches to a control's handler
// (RaiseTouchDown, RaiseTouchMove, RaiseTouchUp). The manipulation processor does the real work.
// Leaves out gestures, inertia and the WPF side.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Windows7.Multitouch
{
    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(int id, Point location) { Id = id; Location = location; }
        public int Id { get; private set; }
        public Point Location { get; private set; }
    }

    /// <summary>The touches of one control.</summary>
    public class TouchHandler
    {
        public event EventHandler<TouchEventArgs> TouchDown;
        public event EventHandler<TouchEventArgs> TouchMove;
        public event EventHandler<TouchEventArgs> TouchUp;

        /// <summary>Input: a finger touches the control.</summary>
        public void RaiseTouchDown(int id, Point location) { Raise(TouchDown, id, location); }

        /// <summary>Input: a finger moves on the control.</summary>
        public void RaiseTouchMove(int id, Point location) { Raise(TouchMove, id, location); }

        /// <summary>Input: a finger leaves the control.</summary>
        public void RaiseTouchUp(int id, Point location) { Raise(TouchUp, id, location); }

        private void Raise(EventHandler<TouchEventArgs> handler, int id, Point location)
        {
            if (handler != null) handler(this, new TouchEventArgs(id, location));
        }
    }
}

namespace Windows7.Multitouch.WinForms
{
    public static class Factory
    {
        private static readonly Dictionary<Control, TouchHandler> handlers = new Dictionary<Control, TouchHandler>();

        /// <summary>The control's handler: the same one each time for a control.</summary>
        public static T CreateHandler<T>(Control control) where T : TouchHandler, new()
        {
            TouchHandler handler;
            if (!handlers.TryGetValue(control, out handler)) handlers[control] = handler = new T();
            return (T)handler;
        }
    }
}

namespace Windows7.Multitouch.Manipulation
{
    public enum ProcessorManipulations { All }

    public class ManipulationDeltaEventArgs : EventArgs
    {
        public PointF Location { get; internal set; }
        public SizeF TranslationDelta { get; internal set; }
        public float ScaleDelta { get; internal set; }
        public float RotationDelta { get; internal set; }
    }

    /// <summary>
    /// Follows the points that are down. On each change it compares the points that were down both
    /// before and after it: the move of their centroid, the ratio of their mean spread around it and
    /// the change of their mean angle around it (radians).
    /// </summary>
    public class ManipulationProcessor
    {
        private readonly Dictionary<uint, PointF> points = new Dictionary<uint, PointF>();

        public ManipulationProcessor(ProcessorManipulations manipulations) { }

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public float PivotRadius { get; set; }

        public void ProcessDown(uint id, PointF location) { Change(id, location); }
        public void ProcessMove(uint id, PointF location) { Change(id, location); }
        public void ProcessUp(uint id, PointF location) { Change(id, null); }

        private void Change(uint id, PointF? location)
        {
            var before = new Dictionary<uint, PointF>(points);
            if (location.HasValue) points[id] = location.Value; else points.Remove(id);
            var common = before.Keys.Where(points.ContainsKey).ToList();
            if (common.Count == 0 || ManipulationDelta == null) return;
            var from = common.Select(k => before[k]).ToList();
            var to = common.Select(k => points[k]).ToList();
            PointF c0 = Centroid(from), c1 = Centroid(to);
            var e = new ManipulationDeltaEventArgs { Location = c1, TranslationDelta = new SizeF(c1.X - c0.X, c1.Y - c0.Y), ScaleDelta = 1 };
            if (common.Count > 1)
            {
                double spread0 = from.Average(p => Distance(p, c0)), spread1 = to.Average(p => Distance(p, c1));
                if (spread0 > 0) e.ScaleDelta = (float)(spread1 / spread0);
                e.RotationDelta = (float)Enumerable.Range(0, common.Count).Average(i => Turn(Angle(from[i], c0), Angle(to[i], c1)));
            }
            ManipulationDelta(this, e);
        }

        private static PointF Centroid(List<PointF> list) { return new PointF(list.Average(p => p.X), list.Average(p => p.Y)); }
        private static double Distance(PointF p, PointF c) { return Math.Sqrt((p.X - c.X) * (p.X - c.X) + (p.Y - c.Y) * (p.Y - c.Y)); }
        private static double Angle(PointF p, PointF c) { return Math.Atan2(p.Y - c.Y, p.X - c.X); }

        private static double Turn(double from, double to)
        {
            double turn = to - from;
            while (turn > Math.PI) turn -= 2 * Math.PI;
            while (turn <= -Math.PI) turn += 2 * Math.PI;
            return turn;
        }
    }
}
