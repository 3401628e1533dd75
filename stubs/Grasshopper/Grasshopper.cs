// Stand-in for Grasshopper, the visual programming host inside Rhino, which no registry serves:
// only the members that PlanFinderGH and its host example call, written from those calls.
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections;

namespace Grasshopper.Kernel
{
    public enum GH_Conversion { Primary, Secondary, Both }

    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Remark, Warning, Error }

    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract System.Drawing.Bitmap Icon { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    public class GH_Param
    {
        public bool Optional { get; set; }
    }

    public class GH_ParamManager
    {
        public List<GH_Param> Params { get; } = new List<GH_Param>();
        public GH_Param this[int index] => Params[index];

        public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();
        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add();

        private int Add()
        {
            Params.Add(new GH_Param());
            return Params.Count - 1;
        }
    }

    public class GH_InputParamManager : GH_ParamManager { }

    public class GH_OutputParamManager : GH_ParamManager { }

    public abstract class GH_Component
    {
        public List<string> RuntimeMessages { get; } = new List<string>();
        public abstract Guid ComponentGuid { get; }

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            RegisterInputParams(new GH_InputParamManager());
            RegisterOutputParams(new GH_OutputParamManager());
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>
        /// Solve exists only in this stub. It runs SolveInstance once with the given access,
        /// whereas Grasshopper calls SolveInstance through its own solution pass.
        /// </summary>
        public void Solve(IGH_DataAccess DA) => SolveInstance(DA);

        /// <summary>
        /// Messages are only collected here as "level: text" strings, which the host prints.
        /// </summary>
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => RuntimeMessages.Add(level + ": " + text);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataTree(int index, IGH_Structure tree);
    }

    public class GH_DataAccess : IGH_DataAccess
    {
        private readonly object[] inputs;

        public Dictionary<int, object> Outputs { get; } = new Dictionary<int, object>();

        public GH_DataAccess(params object[] inputs)
        {
            this.inputs = inputs;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            // A value is handed over only if it already is a T. Unlike Grasshopper, which casts
            // goo and numbers to the requested type, this stub converts nothing.
            if (inputs.ElementAtOrDefault(index) is T value)
            {
                destination = value;
                return true;
            }
            return false;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            list.AddRange((inputs.ElementAtOrDefault(index) as IEnumerable)?.OfType<T>() ?? new T[0]);
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = inputs.ElementAtOrDefault(index) is GH_Structure<T> given ? given : new GH_Structure<T>();
            return true;
        }

        public bool SetData(int index, object data)
        {
            Outputs[index] = data;
            return true;
        }

        public bool SetDataTree(int index, IGH_Structure tree) => SetData(index, tree);
    }

    public static class GH_Convert
    {
        public static GeometryBase ToGeometryBase(object data)
        {
            return data switch
            {
                GH_Curve curve => curve.Value,
                GH_Point point => new Point(point.Value),
                _ => data as GeometryBase
            };
        }

        /// <summary>
        /// Only a GH_Integer converts here, and the conversion level is ignored. Grasshopper also
        /// converts numbers and text.
        /// </summary>
        public static bool ToInt32(object data, out int destination, GH_Conversion conversion)
        {
            destination = (data as GH_Integer)?.Value ?? 0;
            return data is GH_Integer;
        }

        public static bool ToGHPoint(Point3d point, GH_Conversion conversion, ref GH_Point target)
        {
            target = new GH_Point { Value = point };
            return true;
        }

        public static bool ToGHNumber(double value, GH_Conversion conversion, ref GH_Number target)
        {
            target = new GH_Number { Value = value };
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Data
{
    public class GH_Path
    {
        private readonly int[] indices;

        public GH_Path(params int[] indices)
        {
            this.indices = indices;
        }

        public GH_Path AppendElement(int element) => new GH_Path(indices.Append(element).ToArray());
        public override string ToString() => "{" + string.Join(";", indices) + "}";
        public override bool Equals(object obj) => obj?.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public interface IGH_Structure { }

    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly List<List<T>> branches = new List<List<T>>();

        public List<GH_Path> Paths { get; } = new List<GH_Path>();
        public int PathCount => Paths.Count;
        public bool IsEmpty => !this.Any();
        public IEnumerable<T> NonNulls => this.Where(item => item != null);

        public List<T> get_Branch(int index) => index >= 0 && index < branches.Count ? branches[index] : null;
        public List<T> get_Branch(GH_Path path) => get_Branch(Paths.IndexOf(path));

        public List<T> EnsurePath(GH_Path path)
        {
            if (!Paths.Contains(path))
            {
                Paths.Add(path);
                branches.Add(new List<T>());
            }
            return get_Branch(path);
        }

        public IEnumerator<T> GetEnumerator() => branches.SelectMany(branch => branch).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo { }

    public interface IGH_GeometricGoo : IGH_Goo { }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T Value { get; set; }
    }

    public class GH_Curve : GH_Goo<Curve>, IGH_GeometricGoo { }

    public class GH_Point : GH_Goo<Point3d>, IGH_GeometricGoo { }

    public class GH_Number : GH_Goo<double> { }

    public class GH_Integer : GH_Goo<int> { }

    public class GH_String : GH_Goo<string> { }
}
