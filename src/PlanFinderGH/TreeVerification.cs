using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Linq;

namespace PlanFinderGH
{
    internal static class TreeVerification
    {
        /// <summary>
        /// Checks that the input trees line up for processing branch by branch. The bed and bath
        /// trees are accepted but not checked.
        /// </summary>
        internal static bool VerifyTrees(
          GH_Structure<GH_Curve> boundaryCurveTreeGH,
          GH_Structure<IGH_GeometricGoo> entranceTreeGH,
          GH_Structure<GH_Curve> facadeTreeGH,
          GH_Structure<GH_Integer> bedTreeGH,
          GH_Structure<GH_Integer> bathTreeGH
          )
        {
            // Does not make sense
            int n = boundaryCurveTreeGH.PathCount;
            // With a single boundary branch every check is skipped, so mismatched entrance or
            // facade trees pass.
            if (n == 1)
            {
                return true;
            }

            // All trees need the same amount of branches, cast as are not optional
            if (entranceTreeGH.PathCount != n)
            {
                return false;
            }

            // The amount of items of Boundaries and entrances should be the same
            if (boundaryCurveTreeGH.NonNulls.Count() != entranceTreeGH.NonNulls.Count())
            {
                return false;
            }

            // Trees which are optional need to have the same amount of paths if they are not empty
            if (!SamePathCountIfThere(facadeTreeGH, n))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty optional tree passes. A non-empty one must have exactly as many paths as the
        /// boundary tree.
        /// </summary>
        private static bool SamePathCountIfThere<T>(GH_Structure<T> treeGH, int boundaryCurveTreePathCount) where T : IGH_Goo
        {
            if (!treeGH.IsEmpty)
            {
                if (treeGH.PathCount != boundaryCurveTreePathCount)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
