/*
 * Converts between plan millimetres and the document's unit system. The plan origin is the
 * boundary's lowest x and y, and the first vertex's z is used as the elevation for everything
 * converted back. The scale is model units per millimetre; for metres it is 0.001, so 5000 mm
 * becomes 5.
 */
using Rhino;
using Rhino.Geometry;
using Yolo.Entities;

namespace RhinoUtils
{
    /// <summary>Between plan millimetres and model units, with the plan's origin at the boundary's lowest x and y.</summary>
    public class Conversion
    {
        private readonly double scale;
        private readonly Point3d origin;

        public Conversion(UnitSystem unitSystem, Curve boundary)
        {
            scale = RhinoMath.UnitScale(UnitSystem.Millimeters, unitSystem);
            // The origin comes only from the polyline's vertices, and the result of TryGetPolyline
            // is not checked.
            boundary.TryGetPolyline(out Polyline polyline);
            origin = new Point3d(polyline.Min(p => p.X), polyline.Min(p => p.Y), polyline[0].Z);
        }

        public Point2D ToPlan(Point3d point) => new Point2D((point.X - origin.X) / scale, (point.Y - origin.Y) / scale);

        public Point2D[] ToPlan(Curve curve)
        {
            curve.TryGetPolyline(out Polyline polyline);
            return polyline.Select(ToPlan).ToArray();
        }

        public Point3d ToModel(Point2D point) => new Point3d(origin.X + point.X * scale, origin.Y + point.Y * scale, origin.Z);

        public Curve ToCurve(Point2D[] points) => new PolylineCurve(points.Select(ToModel));

        /// <summary>
        /// Area scales by the square of the factor. For example, 1,000,000 mm² becomes 1 m² in
        /// metres.
        /// </summary>
        public double AreaToModel(double area) => area * scale * scale;
    }
}
