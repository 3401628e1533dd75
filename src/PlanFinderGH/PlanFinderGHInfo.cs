using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace PlanFinderGH
{
    public class PlanFinderGHInfo : GH_AssemblyInfo
    {
        public override string Name => "PlanFinderGH";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "PlanFinder";

        public override Guid Id => new Guid("99520a33-c93f-43d9-9db9-1851a3412eb2");

        //Return a string identifying you or your company.
        public override string AuthorName => "PlanFinder";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "PlanFinder";
    }
}
