/*
 * Holds the fitting parameters with their defaults: interior walls 100, exterior walls 200,
 * scaling from 0.98 to 1.05, three options, meters, and a threshold score of 0.
 */
using Grasshopper.Kernel;

namespace PlanFinderGH
{
    internal class FitSettings
    {

        internal double ThresholdScore { get; set; }
        internal int WallWidthInterior { get; set; } = 100;
        internal int WallWidthExterior { get; set; } = 200;
        internal double DownScaling { get; set; } = 0.98;
        internal double UpScaling { get; set; } = 1.05;
        internal int AmountOptions { get; set; } = 3;
        /// <summary>
        /// Stored as the integer value of Rhino.UnitSystem, so users cast it back to the enum.
        /// </summary>
        internal int UnitSystem { get; set; } = (int)Rhino.UnitSystem.Meters;

        public FitSettings()
        {
        }

        /// <summary>
        /// Overwrites every default, while the parameterless constructor keeps them all.
        /// </summary>
        public FitSettings(int wallWidthInterior, int wallWidthExterior, double downScaling, double upScaling, double thresholdScore, int amountOptions, int unitSystem)
        {
            WallWidthInterior = wallWidthInterior;
            WallWidthExterior = wallWidthExterior;
            DownScaling = downScaling;
            UpScaling = upScaling;
            ThresholdScore = thresholdScore;
            AmountOptions = amountOptions;
            UnitSystem = unitSystem;
        }
    }
}
