/*
 * Builds outline polygons in plan millimetres from a Plan. Exterior walls are rectangles along the
 * four edges of the Width × Depth box. Interior walls and window frames are rectangles around each
 * wall segment, or around each window's first two points. Doors, glass and furniture polylines
 * reuse the plan's own lists rather than copies. Each furniture polygon is closed by repeating its
 * first point.
 */
using Yolo.Entities;

namespace Yolo.DrawingPlan
{
    public class Drawing
    {
        public List<Point2D[]> ExteriorWalls { get; }
        public List<Point2D[]> InteriorWalls { get; }
        public List<Point2D[]> Doors { get; }
        public List<Point2D[]> Glass { get; }
        public List<Point2D[]> WindowFrames { get; }
        public List<Point2D[]> FurniturePolygons { get; }
        public List<Point2D[]> FurniturePoints { get; }

        public Drawing(Plan plan, double wallWidthInterior, double wallWidthExterior)
        {
            Point2D[] corners = { new Point2D(0, 0), new Point2D(plan.Width, 0), new Point2D(plan.Width, plan.Depth), new Point2D(0, plan.Depth) };
            // The modulo wraps the last corner back to the first, so the four edges close the box.
            ExteriorWalls = corners.Select((corner, i) => Rectangle(corner, corners[(i + 1) % 4], wallWidthExterior)).ToList();
            InteriorWalls = plan.Walls.Select(wall => Rectangle(wall[0], wall[1], wallWidthInterior)).ToList();
            Doors = plan.Doors;
            Glass = plan.Windows;
            WindowFrames = plan.Windows.Select(window => Rectangle(window[0], window[1], wallWidthExterior)).ToList();
            FurniturePolygons = plan.FurniturePolygons.Select(polygon => polygon.Append(polygon[0]).ToArray()).ToList();
            FurniturePoints = plan.FurniturePolylines;
        }

        /// <summary>
        /// Gives a closed rectangle centred on segment ab, with the given total width across it.
        /// Half is width / 2 / length, so (nx, ny) is the normal of length width / 2. Example: a =
        /// (0,0), b = (4000,0) and width 200 give (0,100), (4000,100), (4000,-100), (0,-100), then
        /// (0,100) again.
        /// </summary>
        private static Point2D[] Rectangle(Point2D a, Point2D b, double width)
        {
            double half = width / 2 / a.DistanceTo(b);
            double nx = (a.Y - b.Y) * half;
            double ny = (b.X - a.X) * half;
            return new[]
            {
                new Point2D(a.X + nx, a.Y + ny), new Point2D(b.X + nx, b.Y + ny),
                new Point2D(b.X - nx, b.Y - ny), new Point2D(a.X - nx, a.Y - ny), new Point2D(a.X + nx, a.Y + ny)
            };
        }
    }
}
