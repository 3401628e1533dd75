/*
 * Plan data in millimetres. Point2D is read and written as [x, y] arrays. Polygon computes area
 * and centroid with the shoelace formula. Room derives its area, centroid and width from its
 * outline. Plan holds a model's geometry and maps every point through a function in Transform,
 * which the planner uses to orient and stretch models.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Yolo.Entities
{
    /// <summary>A point of a plan, in millimetres; written in the plan models as [x, y].</summary>
    [JsonConverter(typeof(Point2DConverter))]
    public readonly record struct Point2D(double X, double Y)
    {
        public double DistanceTo(Point2D other) => double.Hypot(X - other.X, Y - other.Y);
    }

    internal class Point2DConverter : JsonConverter<Point2D>
    {
        public override Point2D Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Elements after the first two are ignored. Fewer than two elements throws
            // IndexOutOfRangeException.
            double[] xy = JsonSerializer.Deserialize<double[]>(ref reader, options);
            return new Point2D(xy[0], xy[1]);
        }

        public override void Write(Utf8JsonWriter writer, Point2D value, JsonSerializerOptions options) => JsonSerializer.Serialize(writer, new[] { value.X, value.Y }, options);
    }

    public static class Polygon
    {
        /// <summary>
        /// The last point wraps to the first, so an outline that repeats its first point adds a
        /// zero term. The area is absolute, while the centroid divides by the signed sum, so
        /// clockwise and anticlockwise outlines agree. Example: the square (0,0), (2,0), (2,2),
        /// (0,2) gives sums 8, 24 and 24, so area 4 and centroid (1,1). A zero-area outline gives a
        /// non-finite centroid.
        /// </summary>
        public static (double Area, Point2D Centroid) AreaCentroid(Point2D[] points)
        {
            double area = 0, x = 0, y = 0;
            for (int i = 0; i < points.Length; i++)
            {
                Point2D a = points[i];
                Point2D b = points[(i + 1) % points.Length];
                double cross = a.X * b.Y - b.X * a.Y;
                area += cross;
                x += (a.X + b.X) * cross;
                y += (a.Y + b.Y) * cross;
            }
            return (Math.Abs(area / 2), new Point2D(x / (3 * area), y / (3 * area)));
        }
    }

    public class Room
    {
        public string Name { get; set; }
        public Point2D[] Outline { get; set; }
        /// <summary>
        /// Recomputed on every access, since nothing is cached.
        /// </summary>
        public double Area => Polygon.AreaCentroid(Outline).Area;
        public Point2D Centroid => Polygon.AreaCentroid(Outline).Centroid;

        /// <summary>The shorter side of the room's bounding rectangle.</summary>
        public double Width => Math.Min(Outline.Max(p => p.X) - Outline.Min(p => p.X), Outline.Max(p => p.Y) - Outline.Min(p => p.Y));
    }

    public class Plan
    {
        public int Bedrooms { get; set; }
        public int Bathrooms { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public Point2D Entrance { get; set; }
        public List<Room> Rooms { get; set; }
        public List<Point2D[]> Walls { get; set; }
        public List<Point2D[]> Doors { get; set; }
        public List<Point2D[]> Windows { get; set; }
        public List<Point2D[]> FurniturePolygons { get; set; }
        public List<Point2D[]> FurniturePolylines { get; set; }
        public double Score { get; set; }
        public DrawingPlan.Drawing Drawing { get; set; }

        /// <summary>
        /// Width and depth are set from the arguments rather than mapped. Score and Drawing are
        /// left at their defaults. Rooms are new objects that carry only a name and an outline. All
        /// six point lists and Rooms must be non-null, or Select throws.
        /// </summary>
        public Plan Transform(Func<Point2D, Point2D> map, double width, double depth)
        {
            List<Point2D[]> MapAll(List<Point2D[]> lines) => lines.Select(line => line.Select(map).ToArray()).ToList();
            return new Plan
            {
                Bedrooms = Bedrooms,
                Bathrooms = Bathrooms,
                Width = width,
                Depth = depth,
                Entrance = map(Entrance),
                Rooms = Rooms.Select(room => new Room { Name = room.Name, Outline = room.Outline.Select(map).ToArray() }).ToList(),
                Walls = MapAll(Walls),
                Doors = MapAll(Doors),
                Windows = MapAll(Windows),
                FurniturePolygons = MapAll(FurniturePolygons),
                FurniturePolylines = MapAll(FurniturePolylines)
            };
        }
    }
}
