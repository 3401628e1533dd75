/*
 * Turns per-branch planning results back into Grasshopper plans, one boundary branch at a time.
 * FitPlansBatch first runs ValidateInput on that branch of the boundary, entrance and facade
 * trees. Only when validation passes and a result exists for the branch does it convert each plan
 * with MakeRhinoPlans and then RhinoPlanToGHPlan. Output slots line up with boundary branches by
 * position, and each plan gets a path one level deeper than its boundary branch.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Planning;
using Yolo.Entities;
using Rhino;
using Rhino.Geometry;
using RhinoUtils;
using System.Collections;

namespace PlanFinderGH
{


    internal static class Fit
    {
        /// <summary>
        /// During preparation of the solution multithreading is already used.
        /// So inputs are checked for validity in this batches and not parallel anymore
        /// </summary>
        internal static Tuple<List<GHPlan>, string>[] FitPlansBatch(
            GH_Structure<GH_Curve> boundaryCurveTreeGH,
            GH_Structure<IGH_GeometricGoo> entranceTreeGH,
            GH_Structure<GH_Curve> facadeTreeGH,

            UnitSystem unitSystem,
            Result[] results
            )
        {
            // One slot per boundary branch. A slot stays null when validation fails or when
            // results holds null at that index, so callers must expect nulls. results needs at
            // least PathCount entries.
            Tuple<List<GHPlan>, string>[] plansGH = new Tuple<List<GHPlan>, string>[boundaryCurveTreeGH.PathCount];
            for (int bIndex = 0; bIndex < boundaryCurveTreeGH.PathCount; bIndex++)
            {
                // Check and fail entire branch if one is missing
                Tuple<InputGeometry, Tuple<bool, string>> checkInputResults = ValidateInput(boundaryCurveTreeGH, bIndex, entranceTreeGH, facadeTreeGH);
                // Item2.Item1 is the pass flag. Of the validated geometry, only the boundary is
                // used here, and the failure message is not carried into the output.
                if (checkInputResults.Item2.Item1) // all good
                {
                    // Convert to rhino coords
                    Conversion c = new Conversion(unitSystem, checkInputResults.Item1.Boundary);

                    // Convert to rhino plans
                    GH_Path path = boundaryCurveTreeGH.Paths[bIndex];
                    Result result = results[bIndex];
                    if (result != null)
                    {
                        List<Tuple<RhinoPlan2DGH, Yolo.DrawingPlan.Drawing>> rhinoPlans = MakeRhinoPlans(result.Plans, c);

                        // Convert to GH Plans
                        List<GHPlan> ghPlans = new List<GHPlan>();
                        for (int pIndex = 0; pIndex < rhinoPlans.Count; pIndex++)
                        {
                            // Example: boundary branch {0;2} with three plans gives {0;2;0},
                            // {0;2;1} and {0;2;2}, so every plan gets its own branch under its
                            // boundary.
                            GH_Path planPath = path.AppendElement(pIndex);
                            GHPlan ghPlan = RhinoPlanToGHPlan(rhinoPlans[pIndex], planPath);
                            ghPlans.Add(ghPlan);
                        }
                        // A result whose Plans list is empty still yields an entry: an empty plan
                        // list paired with its feedback text.
                        plansGH[bIndex] = Tuple.Create(ghPlans, results[bIndex].Feedback);
                    }
                }
            }
            return plansGH;
        }

        /// <summary>
        /// Pairs each plan with its own Drawing in input order, which the path indices rely on. The
        /// Drawing is kept because RhinoPlanToGHPlan needs its furniture points.
        /// </summary>
        private static List<Tuple<RhinoPlan2DGH, Yolo.DrawingPlan.Drawing>> MakeRhinoPlans(List<Plan> plans, Conversion c)
        {
            List<Tuple<RhinoPlan2DGH, Yolo.DrawingPlan.Drawing>> rhinoPlans = new List<Tuple<RhinoPlan2DGH, Yolo.DrawingPlan.Drawing>>();
            foreach (Plan plan in plans)
            {
                RhinoPlan2DGH rp2d = new RhinoPlan2DGH(plan, plan.Drawing, c);
                rhinoPlans.Add(Tuple.Create(rp2d, plan.Drawing));
            }
            return rhinoPlans;
        }

        /// <summary>
        /// Checks boundary, then entrances, then facades, and stops at the first failure with an
        /// empty InputGeometry, false and a message. On success it returns true and "ok". Branches
        /// are fetched by position, so the trees must line up by index rather than by path.
        /// </summary>
        internal static Tuple<InputGeometry, Tuple<bool, string>> ValidateInput(
            GH_Structure<GH_Curve> boundaryCurveTreeGH,
            int branchIndex,
            GH_Structure<IGH_GeometricGoo> entranceTreeGH,
           GH_Structure<GH_Curve> facadeTreeGH)
        {
            IList boundaryBranch = boundaryCurveTreeGH.get_Branch(branchIndex);
            if (boundaryBranch == null)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Boundary branch is null"));
            }

            if (boundaryBranch.Count == 0)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "No boundary"));
            }

            //Boundary
            Curve boundary = (Curve)GH_Convert.ToGeometryBase(boundaryBranch[0]);
            // Only item 0 of the branch is read, and any further boundary curves are ignored.
            if (boundary == null)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Boundary cannot be cast to curve"));
            }

            // Calc the area of the boundary, and make sure it is significantly bigger than 0 (does not work otherwise)
            AreaMassProperties area = AreaMassProperties.Compute(boundary);
            if (area == null) // can not compute center
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Cannot compute area of curve, try a different curve which has an area, or is closer to the origin"));
            }
            // The threshold is in squared model units. A 0.05 by 0.1 rectangle (0.005) is
            // rejected, while a 0.1 by 0.1 square (0.01) passes.
            if (area.Area < 0.01)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Curve has no area, try a different curve which has an area"));
            }

            IList entranceBranch = entranceTreeGH.get_Branch(branchIndex);
            if (entranceBranch == null)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Entrances branch is null"));
            }

            if (entranceBranch.Count == 0)
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "No Entrances"));
            }

            // Entrance
            List<GeometryBase> entrances = new List<GeometryBase>();
            // Null items are skipped, but any other item that is not a point or a curve fails the
            // whole branch.
            foreach (var g in entranceBranch)
            {
                if (g != null)
                {
                    GeometryBase geometry = GH_Convert.ToGeometryBase(g);
                    if (geometry.ObjectType != Rhino.DocObjects.ObjectType.Point && geometry.ObjectType != Rhino.DocObjects.ObjectType.Curve)
                    {
                        return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Entrances cannot be cast to valid geometry (curve or point)"));
                    }
                    else
                    {
                        entrances.Add(geometry);
                    }
                }
            }

            // Reached when every entrance item was null, because the branch itself was not empty.
            if (!entrances.Any())
            {
                return Tuple.Create(new InputGeometry(), Tuple.Create(false, "Entrances is null"));
            }

            // Facades
            List<Curve> facades = new List<Curve>();
            // Facades are optional. An empty tree, a missing branch or items that don't convert
            // only shorten the list and never fail validation.
            if (!facadeTreeGH.IsEmpty)
            {
                IList facadeBranch = facadeTreeGH.get_Branch(branchIndex);
                if (facadeBranch != null)
                {
                    foreach (var g in facadeBranch)
                    {
                        Curve curve = (Curve)GH_Convert.ToGeometryBase(g);
                        if (curve != null)
                        {
                            facades.Add(curve);
                        }
                    }
                }
            }

            return Tuple.Create(new InputGeometry(boundary, entrances, facades), Tuple.Create(true, "ok"));
        }
        /// <summary>
        /// Keeps only the curve (Item1) of each entry. These Select queries are deferred, so they
        /// are evaluated again whenever the plan's properties are enumerated.
        /// </summary>
        internal static GHPlan RhinoPlanToGHPlan(Tuple<RhinoPlan2DGH, Yolo.DrawingPlan.Drawing> plan, GH_Path planPath)
        {
            IEnumerable<Curve> interiorWalls = plan.Item1.InteriorWalls.Select(wall => wall.Item1);
            IEnumerable<Curve> exteriorWalls = plan.Item1.ExteriorWalls.Select(wall => wall.Item1);
            IEnumerable<Curve> doors = plan.Item1.Doors.Select(door => door.Item1);
            IEnumerable<Curve> glass = plan.Item1.Glass.Select(glazing => glazing.Item1);
            IEnumerable<Curve> windowFrames = plan.Item1.WindowFrames.Select(windowFrame => windowFrame.Item1);

            // Polygon curves come first, followed by polylines built from the drawing's furniture
            // points.
            List<Curve> furniture = new List<Curve>();
            furniture.AddRange(plan.Item1.FurniturePolygons.Select(f => f.Item1));
            furniture.AddRange(plan.Item1.FurniturePolylines(plan.Item2.FurniturePoints));

            return new GHPlan2D(planPath, interiorWalls, exteriorWalls, doors, glass, windowFrames, furniture, plan.Item1.RhinoPlanMeta.Score, plan.Item1.RhinoPlanMeta.Rooms);
        }
    }
}
