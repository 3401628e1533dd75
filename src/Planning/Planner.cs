/*
 * Loads every *.json file in the models folder as a Plan once, at construction. Find keeps the
 * models with matching bedroom and bathroom counts, or all of them for negative counts. It tries
 * each model in eight orientations and stretches it to the boundary's bounding box within the
 * scaling limits. It scores each fitted plan and keeps the best ones above the threshold. For each
 * kept plan it then trims windows to the facades and builds a Drawing. The boundary must already
 * have its lowest x and y at the origin, because the maximum coordinates are taken as width and
 * depth.
 */
using System.Text.Json;
using Yolo.DrawingPlan;
using Yolo.Entities;

namespace Planning
{
    public class Planner
    {
        /// <summary>
        /// The distance in millimetres within which OnPolyline counts a point as lying on a facade.
        /// </summary>
        private const double Tolerance = 1; // mm
        private readonly string modelsPath;
        private readonly List<Plan> models;

        public Planner(string modelsPath)
        {
            this.modelsPath = modelsPath;
            // A missing folder gives an empty list, so Find returns feedback instead of throwing.
            // Files added after construction are not seen.
            models = Directory.Exists(modelsPath)
                ? Directory.GetFiles(modelsPath, "*.json").Select(file => JsonSerializer.Deserialize<Plan>(File.ReadAllText(file))).ToList()
                : new List<Plan>();
        }

        /// <summary>In millimetres, the boundary's lowest x and y at the origin; a negative count matches any.</summary>
        public Result Find(Point2D[] boundary, List<Point2D> entrances, List<Point2D[]> facades, int bedrooms, int bathrooms,
            double downScaling, double upScaling, double thresholdScore, int amountOptions, int wallWidthInterior, int wallWidthExterior)
        {
            if (!models.Any())
            {
                return new Result { Plans = new List<Plan>(), Feedback = "No plan models found in " + modelsPath };
            }

            // Example: for a rectangle from (0,0) to (12000,9000), width is 12000, depth is 9000,
            // diagonal is 15000 and fill is 1.
            double width = boundary.Max(p => p.X);
            double depth = boundary.Max(p => p.Y);
            double diagonal = double.Hypot(width, depth);
            // The ratio of the boundary's area to its bounding box: 1 for a rectangle, less for an
            // L shape. Every candidate on this boundary shares this factor.
            double fill = Polygon.AreaCentroid(boundary).Area / (width * depth);

            List<Plan> plans = new List<Plan>();
            foreach (Plan model in models.Where(m => (bedrooms < 0 || m.Bedrooms == bedrooms) && (bathrooms < 0 || m.Bathrooms == bathrooms)))
            {
                // Each of the eight orientations: mirror x, mirror y, swap axes
                for (int orientation = 0; orientation < 8; orientation++)
                {
                    // The three bits combine freely. For example, orientation 5 means mirror x
                    // plus swap axes.
                    bool mirrorX = (orientation & 1) != 0;
                    bool mirrorY = (orientation & 2) != 0;
                    bool swap = (orientation & 4) != 0;
                    double modelWidth = swap ? model.Depth : model.Width;
                    double modelDepth = swap ? model.Width : model.Depth;
                    // Example: a model 10000 × 8000 on a 12000 × 9000 boundary gives scaleX 1.2
                    // and scaleY 1.125. It passes only if downScaling ≤ 1.125 and upScaling ≥ 1.2.
                    // With swap set, scaleX becomes 1.5.
                    double scaleX = width / modelWidth;
                    double scaleY = depth / modelDepth;
                    if (Math.Min(scaleX, scaleY) < downScaling || Math.Max(scaleX, scaleY) > upScaling)
                    {
                        continue;
                    }

                    // The axes are swapped first, and mirroring then uses the swapped dimensions,
                    // so each coordinate stays within 0 to modelWidth or modelDepth before it is
                    // stretched to the boundary.
                    Plan plan = model.Transform(p =>
                    {
                        double x = swap ? p.Y : p.X;
                        double y = swap ? p.X : p.Y;
                        return new Point2D((mirrorX ? modelWidth - x : x) * scaleX, (mirrorY ? modelDepth - y : y) * scaleY);
                    }, width, depth);
                    // Example: fill 1, nearest entrance 3000 mm away and diagonal 15000 give a
                    // score of 0.8. With no entrances, Min throws InvalidOperationException.
                    plan.Score = fill * (1 - entrances.Min(e => e.DistanceTo(plan.Entrance)) / diagonal);
                    if (plan.Score >= thresholdScore)
                    {
                        plans.Add(plan);
                    }
                }
            }

            // OrderByDescending is stable, so plans with equal scores keep their model and
            // orientation order.
            plans = plans.OrderByDescending(plan => plan.Score).Take(amountOptions).ToList();
            foreach (Plan plan in plans)
            {
                // With no facades, all windows stay. Otherwise a window stays only if every one of
                // its points lies within Tolerance of some facade.
                if (facades.Any())
                {
                    plan.Windows = plan.Windows.Where(window => window.All(p => facades.Any(facade => OnPolyline(p, facade)))).ToList();
                }
                // The drawing is built after window trimming, so the glass and window frames
                // reflect only the windows that remain.
                plan.Drawing = new Drawing(plan, wallWidthInterior, wallWidthExterior);
            }

            // This message also appears when plans fit but none reaches thresholdScore.
            string feedback = plans.Any() ? "Successful" : "No plan with these bedrooms and bathrooms fits the boundary";
            return new Result { Plans = plans, Feedback = feedback };
        }

        /// <summary>
        /// Projects the point onto each segment, with t clamped to the segment's ends. Example:
        /// segment (0,0) to (1000,0) and point (500,0.5) give t = 0.5 and a distance of 0.5, which
        /// is on the line. A polyline with one point has no segments and gives false.
        /// </summary>
        private static bool OnPolyline(Point2D point, Point2D[] polyline)
        {
            return polyline.Zip(polyline.Skip(1), (a, b) =>
            {
                double dx = b.X - a.X;
                double dy = b.Y - a.Y;
                double t = Math.Clamp(((point.X - a.X) * dx + (point.Y - a.Y) * dy) / (dx * dx + dy * dy), 0, 1);
                return point.DistanceTo(new Point2D(a.X + t * dx, a.Y + t * dy));
            }).Any(distance => distance < Tolerance);
        }
    }

    public class Result
    {
        public List<Plan> Plans { get; set; }
        public string Feedback { get; set; }
    }
}
