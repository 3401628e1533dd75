/*
 * Reads a JSON file named by the first argument and runs the plan components on its contents, the
 * way Grasshopper would. It first runs DimensionalFilterComponent once for each filter entry and
 * collects the object from output 0 of each run. It then runs PlanFinderComponent once, with five
 * trees built from the branches, followed by the filter list. The coordinates become flat points
 * and polylines at z = 0. Afterwards it prints the finder's runtime messages. If there are any
 * outputs, it prints the feedback for each branch, then each plan's score, its room areas, and how
 * many curves it has in outputs 1 to 6.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PlanFinderGH;
using Rhino.Geometry;
using System.Text.Json;

namespace PlanFinderHost
{
    /// <summary>Plays Grasshopper: runs the components on a JSON file's inputs (metres) and prints the outputs.</summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            HostInput input = JsonSerializer.Deserialize<HostInput>(File.ReadAllText(args[0]));
            PlanFinderGHInfo info = new PlanFinderGHInfo();
            Console.WriteLine($"{info.Name}: {info.Description}");

            // When Filters is null, no filter component runs and the finder gets an empty list.
            // Index [0] takes the filter object that the component set on its only output.
            List<object> filters = (input.Filters ?? new List<FilterInput>())
                .Select(f => Run(new DimensionalFilterComponent(), f.Room, f.MinArea, f.MaxArea, f.MinWidth, f.MaxWidth)[0])
                .ToList();
            PlanFinderComponent finder = new PlanFinderComponent();
            Dictionary<int, object> outputs = Run(finder,
                Tree(input.Branches, b => new[] { new GH_Curve { Value = ToCurve(b.Boundary) } }),
                Tree(input.Branches, b => b.Entrances.Select(e => e.Length == 1 ? new GH_Point { Value = ToPoint(e[0]) } : (IGH_GeometricGoo)new GH_Curve { Value = ToCurve(e) })),
                Tree(input.Branches, b => (b.Facades ?? new double[0][][]).Select(f => new GH_Curve { Value = ToCurve(f) })),
                Tree(input.Branches, b => new[] { b.Bedrooms }.Where(n => n.HasValue).Select(n => new GH_Integer { Value = n.Value })),
                Tree(input.Branches, b => new[] { b.Bathrooms }.Where(n => n.HasValue).Select(n => new GH_Integer { Value = n.Value })),
                filters);

            finder.RuntimeMessages.ForEach(Console.WriteLine);
            // With no outputs set, only the runtime messages are printed.
            if (!outputs.Any())
            {
                return;
            }

            GH_Structure<GH_String> feedback = (GH_Structure<GH_String>)outputs[0];
            feedback.Paths.ForEach(path => Console.WriteLine($"Branch {path}: {feedback.get_Branch(path)[0].Value}"));
            GH_Structure<GH_Number> scores = (GH_Structure<GH_Number>)outputs[7];
            GH_Structure<GH_Number> areas = (GH_Structure<GH_Number>)outputs[9];
            foreach (GH_Path path in scores.Paths)
            {
                // Kind k is read from output k + 1, so interior walls come from output 1 and
                // furniture from output 6. A plan path missing from that tree counts as 0.
                IEnumerable<string> counts = new[] { "interior walls", "exterior walls", "doors", "glass", "window frames", "furniture" }
                    .Select((kind, k) => $"{((GH_Structure<GH_Curve>)outputs[k + 1]).get_Branch(path)?.Count ?? 0} {kind}");
                Console.WriteLine($"Plan {path}: score {scores.get_Branch(path)[0].Value:0.000}; room areas (m2) "
                    + string.Join(", ", areas.get_Branch(path).Select(area => area.Value.ToString("0.00"))) + "; " + string.Join(", ", counts));
            }
        }

        private static Dictionary<int, object> Run(GH_Component component, params object[] inputs)
        {
            GH_DataAccess access = new GH_DataAccess(inputs);
            component.Solve(access);
            return access.Outputs;
        }

        /// <summary>
        /// Each branch goes to path {i}, where i is its index in the list, so every input tree uses
        /// the same numbering. The items delegate is called twice, once for the test and once for
        /// the goo actually added. A branch whose sequence is empty gets no path at all.
        /// </summary>
        private static GH_Structure<T> Tree<T>(List<BranchInput> branches, Func<BranchInput, IEnumerable<T>> items) where T : IGH_Goo
        {
            GH_Structure<T> tree = new GH_Structure<T>();
            for (int i = 0; i < branches.Count; i++)
            {
                if (items(branches[i]).Any())
                {
                    tree.EnsurePath(new GH_Path(i)).AddRange(items(branches[i]));
                }
            }
            return tree;
        }

        /// <summary>
        /// Coordinates are used exactly as written in the file, with no unit scaling.
        /// </summary>
        private static Curve ToCurve(double[][] points) => new PolylineCurve(points.Select(ToPoint));

        /// <summary>
        /// Only the first two numbers are read, and z is always 0.
        /// </summary>
        private static Point3d ToPoint(double[] xy) => new Point3d(xy[0], xy[1], 0);
    }

    internal record HostInput(List<BranchInput> Branches, List<FilterInput> Filters);

    /// <summary>One boundary; points as [x, y], each entrance a point or a polyline.</summary>
    internal record BranchInput(double[][] Boundary, double[][][] Entrances, double[][][] Facades, int? Bedrooms, int? Bathrooms);

    /// <summary>
    /// A null bound reaches the component as a null object. GetData then fails, so the filter keeps
    /// that bound unset.
    /// </summary>
    internal record FilterInput(string Room, double? MinArea, double? MaxArea, double? MinWidth, double? MaxWidth);
}
