/*
 * Grasshopper-side form of a finished plan. The abstract base holds geometry by category, plus the
 * score and room data wrapped as Grasshopper goo. GHPlan2D fills the base from curve sequences,
 * storing the geometry as given and then deriving the wrapped meta through SetGHPlanMeta.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using RhinoUtils;

namespace PlanFinderGH
{
    internal abstract class GHPlan
    {
        internal GH_Path Path { get; set; }
        internal IEnumerable<GeometryBase> InteriorWalls { get; set; }
        internal IEnumerable<GeometryBase> ExteriorWalls { get; set; }
        internal IEnumerable<GeometryBase> Doors { get; set; }
        internal IEnumerable<GeometryBase> Glass { get; set; }
        internal IEnumerable<GeometryBase> WindowFrames { get; set; }
        internal IEnumerable<GeometryBase> Furniture { get; set; }


        internal GH_Number Score { get; set; }
        internal List<GH_Point> RoomCentroids { get; set; }
        internal List<GH_Number> RoomAreas { get; set; }
        internal RhinoRoom[] Rooms { get; set; }

        protected static GH_Point PointToGHPoint(Point3d point)
        {
            GH_Point ghPoint = new GH_Point();
            GH_Convert.ToGHPoint(point, GH_Conversion.Both, ref ghPoint);
            return ghPoint;
        }
          protected static GH_Number DoubleToGHNumber(double value)
        {
            GH_Number ghNumber = new GH_Number();
            GH_Convert.ToGHNumber(value, GH_Conversion.Both, ref ghNumber);
            return ghNumber;
        }

        /// <summary>
        /// Builds centroids and areas in room order, so RoomCentroids[i], RoomAreas[i] and Rooms[i]
        /// all describe the same room. rooms must not be null, because Select would throw.
        /// </summary>
        protected void SetGHPlanMeta(double score, RhinoRoom[] rooms)
        {
            Score = DoubleToGHNumber(score);
            RoomCentroids = rooms.Select(r => PointToGHPoint(r.Centroid)).ToList();
            RoomAreas = rooms.Select(r => DoubleToGHNumber(r.Area)).ToList();
            Rooms = rooms;
        }

    }

    internal class GHPlan2D : GHPlan
    {
        public GHPlan2D(
            GH_Path path,
            IEnumerable<Curve> interiorWalls,
            IEnumerable<Curve> exteriorWalls,
            IEnumerable<Curve> doors,
            IEnumerable<Curve> glass,
            IEnumerable<Curve> windowFrames,
            IEnumerable<Curve> furniture,
            double score,
            RhinoRoom[] rooms)
        {
            // Curve sequences are stored as GeometryBase sequences through IEnumerable covariance.
            // Deferred queries passed in stay deferred.
            Path = path;
            InteriorWalls = interiorWalls;
            ExteriorWalls = exteriorWalls;
            Doors = doors;
            Glass = glass;
            WindowFrames = windowFrames;
            Furniture = furniture;
            SetGHPlanMeta(score, rooms);
        }
    }
}
