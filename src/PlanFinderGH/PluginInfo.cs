/*
 * Holds the plugin version as a single public mutable static integer.
 */
namespace PlanFinderGH
{
    public class PluginInfo
    {
        public static int version = 100000001; // 1.0.0.1 


    }
}
