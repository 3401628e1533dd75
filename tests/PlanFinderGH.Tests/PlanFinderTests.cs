/*
 * Runs PlanFinderComponent end to end and reads its outputs by index (0 feedback, 1 to 6 curves, 7
 * scores, 8 centroids, 9 areas). Inputs get one branch per boundary in array order, with 2
 * bedrooms and 1 bathroom on branch {0} and 1 of each on branch {1}. The facts check plan order
 * and geometry, windows on a facade, per-branch feedback, empty results, dimensional filtering and
 * the models path.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Planning;
using Rhino.Geometry;
using Xunit;
using Yolo.Entities;

namespace PlanFinderGH.Tests
{
    public class PlanFinderTests
    {
        private static readonly GH_Curve[] Boundaries = { Rectangle(0, 0, 9, 7), Rectangle(0, 0, 7, 6) };
        private static readonly IGH_GeometricGoo[][] Entrances = { Entrance(3, 0), Entrance(2, 0) };

        /// <summary>
        /// Takes x,y pairs at Z 0, so xy needs an even length; Polyline(0, 0, 9, 0) is one segment
        /// along the X axis.
        /// </summary>
        private static GH_Curve Polyline(params double[] xy) => new GH_Curve { Value = new PolylineCurve(xy.Chunk(2).Select(p => new Point3d(p[0], p[1], 0))) };

        /// <summary>
        /// The five points return to the start, so the ring is closed. Rectangle(0, 0, 9, 7)
        /// encloses an area of 63, and a zero width or depth encloses none.
        /// </summary>
        private static GH_Curve Rectangle(double x, double y, double width, double depth) => Polyline(x, y, x + width, y, x + width, y + depth, x, y + depth, x, y);

        private static IGH_GeometricGoo[] Entrance(double x, double y) => new[] { new GH_Point { Value = new Point3d(x, y, 0) } };

        /// <summary>
        /// Branch i gets path {i}, so branch order follows the enumeration.
        /// </summary>
        private static GH_Structure<T> Tree<T>(IEnumerable<T[]> branches) where T : IGH_Goo
        {
            GH_Structure<T> tree = new GH_Structure<T>();
            int i = 0;
            foreach (T[] items in branches)
            {
                tree.EnsurePath(new GH_Path(i++)).AddRange(items);
            }
            return tree;
        }

        private static (PlanFinderComponent Component, Dictionary<int, object> Outputs) Find(
            GH_Curve[] boundaries, IGH_GeometricGoo[][] entrances, GH_Curve[][] facades = null, params object[] filters)
        {
            GH_Structure<GH_Integer> Integers(params int[] values) => Tree(values.Select(n => new[] { new GH_Integer { Value = n } }));
            PlanFinderComponent component = new PlanFinderComponent();
            // Omitted facades become a tree with no branches, and the filters go to input 5 as a
            // list.
            GH_DataAccess access = new GH_DataAccess(Tree(boundaries.Select(b => new[] { b })), Tree(entrances), Tree(facades ?? new GH_Curve[0][]),
                Integers(2, 1), Integers(1, 1), filters);
            component.Solve(access);
            return (component, access.Outputs);
        }

        private static GH_Structure<T> Output<T>(Dictionary<int, object> outputs, int index) where T : IGH_Goo => (GH_Structure<T>)outputs[index];

        private static string[] Feedback(Dictionary<int, object> outputs) => Output<GH_String>(outputs, 0).Select(s => s.Value).ToArray();

        /// <summary>
        /// Reads the score tree because it holds one score per plan, so each path, written like
        /// {1;0}, stands for one plan.
        /// </summary>
        private static IEnumerable<string> PlanPaths(Dictionary<int, object> outputs) => Output<GH_Number>(outputs, 7).Paths.Select(p => p.ToString());

        [Fact]
        public void FindsBestPlansFirstForEachBranch()
        {
            // The second boundary is shifted to (100, 50), and its entrance is a curve whose
            // endpoint midpoint (105, 56) lies on the top edge.
            var (_, outputs) = Find(new[] { Boundaries[0], Rectangle(100, 50, 7, 6) }, new[] { Entrances[0], new[] { new GH_Curve { Value = new Curve { PointAtStart = new Point3d(104, 56, 0), PointAtEnd = new Point3d(106, 56, 0) } } } });

            Assert.Equal(new[] { "Successful", "Successful" }, Feedback(outputs));
            double[][] boxes = { new double[] { 0, 0, 9, 7 }, new double[] { 100, 50, 107, 56 } };
            for (int b = 0; b < 2; b++)
            {
                // Rebuilds paths {b;0}, {b;1} and so on from branch b's plan count, so plans must
                // be numbered from 0 without gaps.
                List<GH_Path> paths = Enumerable.Range(0, PlanPaths(outputs).Count(p => p.StartsWith("{" + b))).Select(i => new GH_Path(b, i)).ToList();
                double[] scores = paths.Select(p => Output<GH_Number>(outputs, 7).get_Branch(p)[0].Value).ToArray();
                Assert.Equal(scores.OrderByDescending(s => s), scores);
                Assert.All(scores, s => Assert.InRange(s, 0, 1));
                double[] box = boxes[b];
                foreach (GH_Path path in paths)
                {
                    // Each plan's room areas must add up to its boundary's area to six decimals:
                    // 63 for 9 by 7, and 42 for 7 by 6.
                    Assert.Equal((box[2] - box[0]) * (box[3] - box[1]), Output<GH_Number>(outputs, 9).get_Branch(path).Sum(a => a.Value), 6);
                    Assert.All(Output<GH_Point>(outputs, 8).get_Branch(path), c => Assert.True(c.Value.X > box[0] && c.Value.Y > box[1] && c.Value.X < box[2] && c.Value.Y < box[3]));
                    Assert.All(Enumerable.Range(1, 6), k => Assert.NotEmpty(Output<GH_Curve>(outputs, k).get_Branch(path)));
                }
            }
        }

        [Fact]
        public void KeepsOnlyTheWindowsOnAFacade()
        {
            var (_, outputs) = Find(Boundaries[..1], Entrances, new[] { new[] { Polyline(0, 0, 9, 0) } });

            GH_Structure<GH_Curve> glass = Output<GH_Curve>(outputs, 4);
            Assert.NotEmpty(glass);
            Assert.All(glass, g => Assert.All(g.Value.TryGetPolyline(out Polyline line) ? line : null, p => Assert.Equal(0, p.Y, 6)));
        }

        [Fact]
        public void ReportsInvalidInput()
        {
            // A rectangle of zero depth has no area, and the other branch must still succeed on
            // its own.
            var (_, outputs) = Find(new[] { Rectangle(0, 0, 9, 0), Boundaries[1] }, Entrances);
            Assert.StartsWith("Curve has no area", Feedback(outputs)[0]);
            Assert.Equal("Successful", Feedback(outputs)[1]);
            Assert.All(PlanPaths(outputs), p => Assert.StartsWith("{1;", p));

            (_, outputs) = Find(Boundaries[..1], new IGH_GeometricGoo[0][]);
            Assert.Equal(new[] { "Entrances branch is null" }, Feedback(outputs));

            // One facade branch against two boundaries makes the trees mismatch, so the component
            // sets no output and reports one error.
            var (component, mismatched) = Find(Boundaries, Entrances, new[] { new[] { Polyline(0, 0, 9, 0) } });
            Assert.Empty(mismatched);
            Assert.StartsWith("Error", Assert.Single(component.RuntimeMessages));
        }

        [Fact]
        public void SaysWhyNothingIsFound()
        {
            var (_, outputs) = Find(new[] { Rectangle(0, 0, 20, 20) }, Entrances);
            Assert.Equal(new[] { "No plan with these bedrooms and bathrooms fits the boundary" }, Feedback(outputs));
            Assert.Empty(PlanPaths(outputs));

            string folder = Directory.CreateTempSubdirectory().FullName;
            // Calls Planner directly on an empty folder, in the argument order the component uses:
            // a one-point boundary, 2 bedrooms, 1 bathroom, scaling 0.98 and 1.05, threshold 0, 3
            // options, walls 100 and 200.
            Result result = new Planner(folder).Find(new[] { new Point2D(9000, 7000) }, new List<Point2D>(), new List<Point2D[]>(), 2, 1, 0.98, 1.05, 0, 3, 100, 200);
            Assert.Equal("No plan models found in " + folder, result.Feedback);
            Assert.Empty(result.Plans);
        }

        [Fact]
        public void DropsThePlansThatFailADimensionalFilter()
        {
            GH_DataAccess filter = new GH_DataAccess("Bedroom", 9.0);
            new DimensionalFilterComponent().Solve(filter);

            // The filter built above removes every plan of branch 0 (9 by 7, 2 bedrooms) but none
            // of branch 1 (7 by 6, 1 bedroom).
            var (_, outputs) = Find(Boundaries, Entrances, null, filter.Outputs[0]);
            Assert.Equal(new[] { "All plans were filtered out by dimensional filters.", "Successful" }, Feedback(outputs));
            Assert.NotEmpty(PlanPaths(outputs));
            Assert.All(PlanPaths(outputs), p => Assert.StartsWith("{1;", p));
        }

        [Fact]
        public void FindsTheModelsBesideTheAssembly()
        {
            // Expects Assets/Models under the test assembly's base directory, ending with a
            // directory separator.
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Assets", "Models") + Path.DirectorySeparatorChar, AssetPaths.GetModelsPath());
        }
    }
}
