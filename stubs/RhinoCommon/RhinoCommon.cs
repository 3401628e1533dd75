// Stand-in for RhinoCommon, the API of the Rhino CAD program, which no registry serves:
// only the members that PlanFinderGH calls, written from those calls.
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
    public enum UnitSystem { Millimeters = 2, Centimeters = 3, Meters = 4 }

    public static class RhinoMath
    {
        public static double UnitScale(UnitSystem from, UnitSystem to) => Metres(from) / Metres(to);

        private static double Metres(UnitSystem unitSystem)
        {
            return unitSystem switch { UnitSystem.Millimeters => 0.001, UnitSystem.Centimeters => 0.01, _ => 1 };
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectType { Point = 1, Curve = 4 }
}

namespace Rhino.Geometry
{
    public readonly record struct Point3d(double X, double Y, double Z);

    public abstract class GeometryBase
    {
        public abstract ObjectType ObjectType { get; }
    }

    public class Point : GeometryBase
    {
        public Point3d Location { get; }
        public override ObjectType ObjectType => ObjectType.Point;

        public Point(Point3d location)
        {
            Location = location;
        }
    }

    public class Curve : GeometryBase
    {
        public override ObjectType ObjectType => ObjectType.Curve;
        public Point3d PointAtStart { get; init; }
        public Point3d PointAtEnd { get; init; }

        public virtual bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            return false;
        }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
    }

    public class PolylineCurve : Curve
    {
        private readonly Point3d[] points;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            this.points = points.ToArray();
            PointAtStart = this.points[0];
            PointAtEnd = this.points[^1];
        }

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(points);
            return true;
        }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }

        /// <summary>The area of a closed polyline curve; null when the curve is not closed.</summary>
        public static AreaMassProperties Compute(Curve curve)
        {
            if (!curve.TryGetPolyline(out Polyline p) || p.Count < 4 || p[0] != p[^1])
            {
                return null;
            }

            // The shoelace sum uses X and Y only, so only curves that yield a polyline get an
            // area, measured in the XY plane. RhinoCommon's Compute works on any closed planar
            // curve and measures it in the curve's own plane.
            double area = p.Zip(p.Skip(1), (a, b) => a.X * b.Y - b.X * a.Y).Sum();
            return new AreaMassProperties { Area = Math.Abs(area / 2) };
        }
    }
}
