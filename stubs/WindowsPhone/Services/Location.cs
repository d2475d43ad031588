// Stand-in for the phone's location service (System.Device.Location), fed by the fixes the user gives the phone.
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;

namespace WindowsPhone.Host
{
    /// <summary>The phone's side of the location service: the text phone calls SetFix for the user's `gps LAT LNG`.</summary>
    public static class Location
    {
        private static readonly object sync = new object();
        private static readonly List<GeoCoordinateWatcher> started = new List<GeoCoordinateWatcher>();
        private static GeoCoordinate fix;

        /// <summary>The last fix given, or null when none was.</summary>
        internal static GeoCoordinate Fix { get { lock (sync) return fix; } }

        /// <summary>Gives the phone a position; every started watcher reports it on the UI thread (Ready, then PositionChanged).</summary>
        public static void SetFix(double latitude, double longitude)
        {
            GeoCoordinate at = new GeoCoordinate(latitude, longitude);
            GeoCoordinateWatcher[] watchers;
            lock (sync)
            {
                fix = at;
                watchers = started.ToArray();
            }
            foreach (var w in watchers) Post(() => w.Report(at, false));
        }

        internal static void Started(GeoCoordinateWatcher w)
        {
            lock (sync) started.Add(w);
            Post(() => w.Report(Fix, true));
        }

        internal static void Stopped(GeoCoordinateWatcher w)
        {
            lock (sync) started.Remove(w);
        }

        private static void Post(System.Action a) => System.Windows.Threading.Dispatcher.UI.Post(a);
    }
}

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        private double latitude, longitude;

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude
        {
            get => latitude;
            set
            {
                if (value > 90 || value < -90) throw new ArgumentOutOfRangeException(nameof(Latitude), "Latitude must be between -90 and 90.");
                latitude = value;
            }
        }

        public double Longitude
        {
            get => longitude;
            set
            {
                if (value > 180 || value < -180) throw new ArgumentOutOfRangeException(nameof(Longitude), "Longitude must be between -180 and 180.");
                longitude = value;
            }
        }

        public bool IsUnknown => double.IsNaN(latitude) || double.IsNaN(longitude);

        /// <summary>Great-circle distance in metres.</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (IsUnknown || other.IsUnknown) throw new ArgumentException("The coordinate's latitude or longitude is not a number.");
            double r(double d) => d * Math.PI / 180.0;
            double dLat = r(other.Latitude - Latitude), dLng = r(other.Longitude - Longitude);
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(r(Latitude)) * Math.Cos(r(other.Latitude)) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 6376500.0 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
        }

        public override string ToString() =>
            IsUnknown ? "Unknown" : Latitude.ToString(CultureInfo.InvariantCulture) + ", " + Longitude.ToString(CultureInfo.InvariantCulture);
    }

    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public enum GeoPositionAccuracy { Default }

    public class GeoPosition<T>
    {
        internal GeoPosition(T position) { Location = position; }
        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        internal GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        internal GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    /// <summary>
    /// After Start: Initializing, then Ready and PositionChanged with the phone's fix, or NoData
    /// when the user gave none. A later fix makes it Ready and raises PositionChanged when it lies
    /// at least MovementThreshold metres from the last one reported. Stop: Disabled. Events come on the UI thread.
    /// </summary>
    public class GeoCoordinateWatcher
    {
        private bool started;
        private GeoCoordinate reported;
        private double movementThreshold;
        private GeoPositionStatus status = GeoPositionStatus.Disabled;

        public GeoCoordinateWatcher() { }
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }

        public double MovementThreshold
        {
            get => movementThreshold;
            set
            {
                if (value < 0 || double.IsNaN(value)) throw new ArgumentOutOfRangeException(nameof(MovementThreshold));
                movementThreshold = value;
            }
        }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public void Start()
        {
            if (started) return;
            started = true;
            reported = null;
            WindowsPhone.Host.Location.Started(this);
        }

        public void Stop()
        {
            if (!started) return;
            started = false;
            WindowsPhone.Host.Location.Stopped(this);
            SetStatus(GeoPositionStatus.Disabled);
        }

        /// <summary>Runs on the UI thread: the first report after Start, or a new fix.</summary>
        internal void Report(GeoCoordinate fix, bool first)
        {
            if (!started) return;
            if (first) SetStatus(GeoPositionStatus.Initializing);
            if (fix == null)
            {
                SetStatus(GeoPositionStatus.NoData);
                return;
            }
            SetStatus(GeoPositionStatus.Ready);
            if (reported != null && reported.GetDistanceTo(fix) < MovementThreshold) return;
            reported = fix;
            PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(fix)));
        }

        private void SetStatus(GeoPositionStatus value)
        {
            if (status == value) return;
            status = value;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(value));
        }
    }
}
