/*
 * Reads the first integer of a chosen branch from a Grasshopper integer tree, with -1 meaning
 * failure.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Linq;

namespace PlanFinderGH
{
    internal static class Utils
    {
        /// <summary>
        /// Get integer from Grasshopper Tree, only first one
        /// </summary>
        /// <returns>-1 if fails</returns>
        internal static int GetIntFromBranch(int index, GH_Structure<GH_Integer> treeGH)
        {
            int value = -1;
            if (treeGH.Count() > index)
            {
                try
                {
                    var branch = treeGH.get_Branch(index);
                    if (branch != null && branch.Count > 0)
                    {
                        // Only the first item is read, and GH_Conversion.Both also allows
                        // non-integer items to be converted; any exception is swallowed, leaving
                        // -1 unless a value was already written.
                        GH_Convert.ToInt32(branch[0], out value, GH_Conversion.Both);
                    }
                }
                catch
                {
                }
            }
            return value;
        }

    }
}
