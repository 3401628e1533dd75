/*
 * Carries one branch's checked boundary, entrances (points or curves) and facades out of
 * ValidateInput. When validation fails, it is returned with every property null.
 */
using Rhino.Geometry;

namespace PlanFinderGH
{
    internal class InputGeometry
    {
        internal Curve Boundary { get; set; }
        internal IList<GeometryBase> Entrances { get; set; }
        internal IList<Curve> Facades { get; set; }
        public InputGeometry() { }
        public InputGeometry(Curve boundary, IList<GeometryBase> entrances, IList<Curve> facades)
        {
            Boundary = boundary;
            Entrances = entrances;
            Facades = facades;
        }
    }
}
