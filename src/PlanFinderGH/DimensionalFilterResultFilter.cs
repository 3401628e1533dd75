/*
 * Reads dimensional filters from a Grasshopper input and applies them in place to each result,
 * replacing its Plans list with the filtered one. Filters that are null or have no constraints are
 * dropped both when read and when applied, so Apply also handles lists it did not build.
 */
using Grasshopper.Kernel;
using Planning;
using Yolo.Entities;
using Yolo.PlanFiltering;

namespace PlanFinderGH
{
    internal static class DimensionalFilterResultFilter
    {
        private const string AllFilteredFeedback = "All plans were filtered out by dimensional filters.";

        internal static List<DimensionalFilter> ReadFilters(IGH_DataAccess DA, int index)
        {
            List<DimensionalFilter> rawFilters = new List<DimensionalFilter>();
            DA.GetDataList(index, rawFilters);

            return rawFilters
                .Where(filter => filter != null && filter.HasConstraints)
                .ToList();
        }

        internal static void Apply(Result[] results, IEnumerable<DimensionalFilter> filters)
        {
            List<DimensionalFilter> safeFilters = filters?
                .Where(filter => filter != null && filter.HasConstraints)
                .ToList();

            // With no usable filters, or no results, nothing is changed.
            if (safeFilters == null || !safeFilters.Any() || results == null)
            {
                return;
            }

            foreach (Result result in results)
            {
                if (result?.Plans == null)
                {
                    continue;
                }

                int beforeCount = result.Plans.Count;
                result.Plans = DimensionalFilter.Apply(result.Plans, safeFilters);
                // Feedback is rewritten only when plans existed before, none remain, and the
                // earlier feedback was empty or "Successful", so existing error messages are kept.
                if (beforeCount > 0 && !result.Plans.Any() && IsSuccessfulFeedback(result.Feedback))
                {
                    result.Feedback = AllFilteredFeedback;
                }
            }
        }

        private static bool IsSuccessfulFeedback(string feedback)
        {
            return string.IsNullOrWhiteSpace(feedback) || feedback == "Successful";
        }
    }
}
