/*
 * Turns a plan's Drawing into model-space curves, pairing each curve with the millimetre points it
 * came from. It also gathers the score and each room's centroid and area, in model units, into
 * RhinoPlanMeta. Every conversion goes through the one Conversion passed in, so that Conversion
 * must be built from the boundary the plan was fitted to.
 */
using Rhino.Geometry;
using Yolo.DrawingPlan;
using Yolo.Entities;

namespace RhinoUtils
{
    /// <summary>
    /// The centroid is in model coordinates, and the area is in squared model units.
    /// </summary>
    public record RhinoRoom(Point3d Centroid, double Area);

    public record RhinoPlanMeta(double Score, RhinoRoom[] Rooms);

    public class RhinoPlan2DGH
    {
        private readonly Conversion conversion;

        /// <summary>
        /// Each tuple keeps the source plan points, in millimetres, beside the converted curve.
        /// </summary>
        public List<Tuple<Curve, Point2D[]>> InteriorWalls { get; }
        public List<Tuple<Curve, Point2D[]>> ExteriorWalls { get; }
        public List<Tuple<Curve, Point2D[]>> Doors { get; }
        public List<Tuple<Curve, Point2D[]>> Glass { get; }
        public List<Tuple<Curve, Point2D[]>> WindowFrames { get; }
        public List<Tuple<Curve, Point2D[]>> FurniturePolygons { get; }
        public RhinoPlanMeta RhinoPlanMeta { get; }

        public RhinoPlan2DGH(Plan plan, Drawing drawing, Conversion conversion)
        {
            this.conversion = conversion;
            InteriorWalls = ToCurves(drawing.InteriorWalls);
            ExteriorWalls = ToCurves(drawing.ExteriorWalls);
            Doors = ToCurves(drawing.Doors);
            Glass = ToCurves(drawing.Glass);
            WindowFrames = ToCurves(drawing.WindowFrames);
            FurniturePolygons = ToCurves(drawing.FurniturePolygons);
            RhinoRoom[] rooms = plan.Rooms.Select(room => new RhinoRoom(conversion.ToModel(room.Centroid), conversion.AreaToModel(room.Area))).ToArray();
            RhinoPlanMeta = new RhinoPlanMeta(plan.Score, rooms);
        }

        /// <summary>
        /// Unlike the lists above, this converts whatever point lists it is given at call time and
        /// does not pair them with their points.
        /// </summary>
        public IEnumerable<Curve> FurniturePolylines(List<Point2D[]> points) => points.Select(conversion.ToCurve);

        private List<Tuple<Curve, Point2D[]>> ToCurves(List<Point2D[]> lines) => lines.Select(line => Tuple.Create(conversion.ToCurve(line), line)).ToList();
    }
}
