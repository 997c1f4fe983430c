// Stand-in for the 3D mouse driver TDx.TDxInput (a COM library), written from the library's callers:
// a plain device whose cap is pushed and turned by the caller (Sensor.Push and Sensor.Turn stand for
// the hand on the cap). Each read of Translation or Rotation gives a new copy of the cap's values.
// Leaves out the driver's other members and its events.
namespace TDx.TDxInput
{
    public interface Vector3D
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public class Vector3DClass : Vector3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public interface AngleAxis
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public class AngleAxisClass : AngleAxis
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Sensor
    {
        private double translationX, translationY, translationZ, rotationX, rotationY;

        public Vector3D Translation
        {
            get { return new Vector3DClass { X = translationX, Y = translationY, Z = translationZ }; }
        }

        public AngleAxis Rotation
        {
            get { return new AngleAxisClass { X = rotationX, Y = rotationY }; }
        }

        /// <summary>Input: holds the cap pushed by this much along each axis (0 lets it go).</summary>
        public void Push(double x, double y, double z)
        {
            translationX = x;
            translationY = y;
            translationZ = z;
        }

        /// <summary>Input: holds the cap turned by this much about the X and Y axes.</summary>
        public void Turn(double x, double y)
        {
            rotationX = x;
            rotationY = y;
        }
    }

    public interface Device
    {
        Sensor Sensor { get; }
        bool IsConnected { get; }
        void Connect();
        void Disconnect();
    }

    public class DeviceClass : Device
    {
        private readonly Sensor sensor = new Sensor();

        public Sensor Sensor { get { return sensor; } }
        public bool IsConnected { get; private set; }
        public void Connect() { IsConnected = true; }
        public void Disconnect() { IsConnected = false; }
    }
}
