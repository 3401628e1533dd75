/*
 * Bounds in m² and m, tested against plan values held in mm² and mm. Apply keeps each plan
 * accepted by every filter, so an empty filter list keeps all plans.
 */
using Yolo.Entities;

namespace Yolo.PlanFiltering
{
    public class DimensionalFilter
    {
        public string Room { get; set; } = "";
        public double? MinArea { get; set; }
        public double? MaxArea { get; set; }
        public double? MinWidth { get; set; }
        public double? MaxWidth { get; set; }

        /// <summary>
        /// Only the bounds count; a room name alone does not make this true.
        /// </summary>
        public bool HasConstraints => MinArea.HasValue || MaxArea.HasValue || MinWidth.HasValue || MaxWidth.HasValue;

        public static List<Plan> Apply(List<Plan> plans, IEnumerable<DimensionalFilter> filters)
        {
            return plans.Where(plan => filters.All(filter => filter.Accepts(plan))).ToList();
        }

        private bool Accepts(Plan plan)
        {
            // Names match without regard to case, and an empty name selects every room. A plan
            // with no matching room passes. Example: 12,500,000 mm² is 12.5 m², and a width of
            // 3200 mm is 3.2 m.
            return plan.Rooms
                .Where(room => string.IsNullOrEmpty(Room) || string.Equals(room.Name, Room, StringComparison.OrdinalIgnoreCase))
                .All(room => Within(room.Area / 1e6, MinArea, MaxArea) && Within(room.Width / 1e3, MinWidth, MaxWidth));
        }

        private static bool Within(double value, double? min, double? max)
        {
            return (min == null || value >= min) && (max == null || value <= max);
        }
    }
}
