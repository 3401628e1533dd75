/*
 * Grasshopper component that plans each boundary branch in parallel and writes ten output trees.
 * Each branch is validated, converted to plan coordinates and passed to one shared Planner. The
 * whole result array is then narrowed by the dimensional filters and fitted back to Rhino geometry
 * in one batch call. Feedback goes under the boundary paths, and every other output goes under
 * each plan's own path.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Planning;
using Rhino;
using Rhino.Geometry;
using RhinoUtils;
using Yolo.PlanFiltering;

namespace PlanFinderGH
{
    public class PlanFinderComponent : GH_Component
    {
        public PlanFinderComponent()
          : base("PlanFinder", "PlanFinder", "Finds floor plans that fit boundaries", "PlanFinder", "Plans")
        {
        }

        public override Guid ComponentGuid => new Guid("7a234955-8eef-4bf7-8062-01449c491747");

        /// <summary>
        /// Input indices follow registration order and SolveInstance reads them by the same
        /// numbers: 0 boundary, 1 entrance, 2 facade, 3 bedrooms, 4 bathrooms, 5 filters. Only
        /// facades and filters may be left unconnected.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Boundary", "B", "A branch per boundary", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("Entrance", "E", "Points or curves", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Facade", "F", "Where windows may be", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Bedrooms", "Bed", "Bedrooms", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Bathrooms", "Bath", "Bathrooms", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Filters", "Fi", "Dimensional filters", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager[5].Optional = true;
        }

        /// <summary>
        /// This order must match the SetDataTree indices below: 0 feedback, 1 to 6 the six curve
        /// groups in this array's order, 7 score, 8 centroids, 9 areas.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Feedback", "Fb", "Per boundary", GH_ParamAccess.tree);
            foreach (string curves in new[] { "Interior walls", "Exterior walls", "Doors", "Glass", "Window frames", "Furniture" })
            {
                pManager.AddCurveParameter(curves, curves, curves, GH_ParamAccess.tree);
            }
            pManager.AddNumberParameter("Score", "S", "Per plan", GH_ParamAccess.tree);
            pManager.AddPointParameter("Room centroids", "RC", "Per plan", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Room areas", "RA", "Per plan", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetDataTree(0, out GH_Structure<GH_Curve> boundaryCurveTreeGH);
            DA.GetDataTree(1, out GH_Structure<IGH_GeometricGoo> entranceTreeGH);
            DA.GetDataTree(2, out GH_Structure<GH_Curve> facadeTreeGH);
            DA.GetDataTree(3, out GH_Structure<GH_Integer> bedTreeGH);
            DA.GetDataTree(4, out GH_Structure<GH_Integer> bathTreeGH);
            List<DimensionalFilter> filters = DimensionalFilterResultFilter.ReadFilters(DA, 5);

            // The trees are checked before any planning; on a mismatch the method returns without
            // setting any output, so every output stays empty.
            if (!TreeVerification.VerifyTrees(boundaryCurveTreeGH, entranceTreeGH, facadeTreeGH, bedTreeGH, bathTreeGH))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input trees do not match");
                return;
            }

            FitSettings settings = new FitSettings();
            UnitSystem unitSystem = (UnitSystem)settings.UnitSystem;
            Planner planner = new Planner(AssetPaths.GetModelsPath());
            // There is one planning run per boundary branch; bIndex is a position in the boundary
            // tree's path list and picks the matching branch of every other tree.
            int n = boundaryCurveTreeGH.PathCount;
            Result[] results = new Result[n];
            string[] feedback = new string[n];
            // Each iteration writes only its own slot of results and feedback, so the arrays need
            // no lock. A branch that fails validation leaves its result null and keeps only the
            // validation message.
            Parallel.For(0, n, bIndex =>
            {
                Tuple<InputGeometry, Tuple<bool, string>> input = Fit.ValidateInput(boundaryCurveTreeGH, bIndex, entranceTreeGH, facadeTreeGH);
                feedback[bIndex] = input.Item2.Item2;
                if (!input.Item2.Item1)
                {
                    return;
                }

                // One conversion is built per branch from its boundary, so that branch's boundary,
                // entrances and facades all go through the same conversion.
                Conversion c = new Conversion(unitSystem, input.Item1.Boundary);
                results[bIndex] = planner.Find(c.ToPlan(input.Item1.Boundary),
                    input.Item1.Entrances.Select(entrance => c.ToPlan(EntrancePoint(entrance))).ToList(),
                    input.Item1.Facades.Select(facade => c.ToPlan(facade)).ToList(),
                    Utils.GetIntFromBranch(bIndex, bedTreeGH), Utils.GetIntFromBranch(bIndex, bathTreeGH), settings.DownScaling, settings.UpScaling,
                    settings.ThresholdScore, settings.AmountOptions, settings.WallWidthInterior, settings.WallWidthExterior);
            });

            // This runs only after every parallel iteration has finished, on the whole results
            // array, including null slots from invalid branches.
            DimensionalFilterResultFilter.Apply(results, filters);
            Tuple<List<GHPlan>, string>[] plansGH = Fit.FitPlansBatch(boundaryCurveTreeGH, entranceTreeGH, facadeTreeGH, unitSystem, results);

            GH_Structure<GH_String> feedbackTree = new GH_Structure<GH_String>();
            GH_Structure<GH_Curve>[] curveTrees = Enumerable.Range(0, 6).Select(i => new GH_Structure<GH_Curve>()).ToArray();
            GH_Structure<GH_Number> scoreTree = new GH_Structure<GH_Number>();
            GH_Structure<GH_Point> centroidTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Number> areaTree = new GH_Structure<GH_Number>();
            for (int bIndex = 0; bIndex < n; bIndex++)
            {
                // Feedback comes from the fitted result when it has one, otherwise from
                // validation. It goes under the boundary's own path, so each boundary gets one
                // feedback item even when no plan was found.
                feedbackTree.EnsurePath(boundaryCurveTreeGH.Paths[bIndex]).Add(new GH_String { Value = plansGH[bIndex]?.Item2 ?? feedback[bIndex] });
                foreach (GHPlan plan in plansGH[bIndex]?.Item1 ?? new List<GHPlan>())
                {
                    IEnumerable<GeometryBase>[] curves = { plan.InteriorWalls, plan.ExteriorWalls, plan.Doors, plan.Glass, plan.WindowFrames, plan.Furniture };
                    for (int k = 0; k < curves.Length; k++)
                    {
                        // curves[k] and curveTrees[k] share an index, so the order of the array
                        // above decides which output each group lands in; every item must be a
                        // Curve or the cast throws.
                        curveTrees[k].EnsurePath(plan.Path).AddRange(curves[k].Select(curve => new GH_Curve { Value = (Curve)curve }));
                    }
                    scoreTree.EnsurePath(plan.Path).Add(plan.Score);
                    centroidTree.EnsurePath(plan.Path).AddRange(plan.RoomCentroids);
                    areaTree.EnsurePath(plan.Path).AddRange(plan.RoomAreas);
                }
            }

            DA.SetDataTree(0, feedbackTree);
            for (int k = 0; k < curveTrees.Length; k++)
            {
                DA.SetDataTree(k + 1, curveTrees[k]);
            }
            DA.SetDataTree(7, scoreTree);
            DA.SetDataTree(8, centroidTree);
            DA.SetDataTree(9, areaTree);
        }

        /// <summary>
        /// Reduces an entrance to one point. A Point keeps its location; anything else is cast to
        /// Curve and gives the midpoint of its start and end in X and Y, with the start's Z. For
        /// example, (104,56,0) to (106,56,0) gives (105,56,0).
        /// </summary>
        private static Point3d EntrancePoint(GeometryBase entrance)
        {
            if (entrance is Point point)
            {
                return point.Location;
            }

            Point3d start = ((Curve)entrance).PointAtStart, end = ((Curve)entrance).PointAtEnd;
            return new Point3d((start.X + end.X) / 2, (start.Y + end.Y) / 2, start.Z);
        }
    }
}
