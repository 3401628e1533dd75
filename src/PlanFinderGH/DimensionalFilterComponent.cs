/*
 * A Grasshopper component that turns a room name and four optional bounds into one
 * DimensionalFilter on its single output. Each bound that yields no data stays null in the filter
 * and so constrains nothing.
 */
using Grasshopper.Kernel;
using Yolo.PlanFiltering;

namespace PlanFinderGH
{
    public class DimensionalFilterComponent : GH_Component
    {
        public DimensionalFilterComponent()
          : base("Dimensional Filter", "DimFilter", "Bounds on room areas (m2) and widths (m)", "PlanFinder", "Plans")
        {
        }

        public override Guid ComponentGuid => new Guid("35b42a7d-95f8-4e2d-a7cd-97008096df49");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Room", "R", "Room name; none for all", GH_ParamAccess.item);
            pManager.AddNumberParameter("Min area", "MinA", "m2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Max area", "MaxA", "m2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Min width", "MinW", "m", GH_ParamAccess.item);
            pManager.AddNumberParameter("Max width", "MaxW", "m", GH_ParamAccess.item);
            // All five inputs are optional, so a filter can be built from any subset of them. The
            // loop count must match the five parameters registered above.
            for (int i = 0; i < 5; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Filter", "F", "Dimensional filter", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Returns null when GetData fails, so an absent bound is kept apart from an explicit
            // 0.
            double? Read(int index)
            {
                double value = 0;
                return DA.GetData(index, ref value) ? value : null;
            }

            // When no name arrives, the room stays "". DimensionalFilter treats an empty name as
            // matching every room.
            string room = "";
            DA.GetData(0, ref room);
            DA.SetData(0, new DimensionalFilter { Room = room, MinArea = Read(1), MaxArea = Read(2), MinWidth = Read(3), MaxWidth = Read(4) });
        }
    }
}
