/*
 * Abstract platform side of the shunt commands, called by ShuntApplication. ShuntSelection turns a
 * prompt into a shunt read from the drawing, the Read methods derive circuit data from the project
 * systems, and the Insert, Update, Replace and Mirror methods write units back. ShuntApplication
 * never reads their bool results. CheckSecCircuitBalancing is a helper for subclasses that read
 * secondary circuit data.
 */
using System.Collections.Generic;
using System.Windows;
using BelviLix.Plugins.Models.Shunt;

namespace BelviLix.Plugins.Application.Shunt
{
    /// <summary>
    /// The platform's side of the shunt commands: selecting, reading and placing shunt units.
    /// </summary>
    public abstract class ShuntService
    {
        public abstract bool InsertShunt(Models.Shunt.Shunt shunt_);

        public abstract PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds);

        public abstract SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);

        public abstract double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems);

        /// <summary>
        /// ShuntApplication treats null as no pick, and in recalculate as the end of picking.
        /// </summary>
        public abstract Models.Shunt.Shunt ShuntSelection(string prompt_);

        public abstract void UpdateShuntData(ref Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);

        public abstract void UpdateShuntPressureReq(ref Models.Shunt.Shunt shunt, double? primaryPressure);

        public abstract bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt);

        public abstract bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixshunt_, Models.Shunt.Shunt updatedShunt_);

        public abstract bool MirrorShunt(Models.Shunt.Shunt shunt_);

        /// <summary>
        /// Warns that the secondary circuit is not balanced when the pressure or the flow is zero or less.
        /// </summary>
        protected void CheckSecCircuitBalancing(double pressure, double flow)
        {
            // Either value at or below zero warns: pressure 1200 with flow 0 warns, 1200 with 0.3
            // does not. It only shows a message and returns nothing, so callers carry on.
            if (pressure <= 0 || flow <= 0)
            {
                MessageBox.Show("The secondary circuit is not balanced.\r\nBalance it in BelviLix to get its pressure drop and flow.",
                    "Secondary circuit", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
