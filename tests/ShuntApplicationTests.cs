/*
 * Runs ShuntApplication's Recalculate and Insert commands on a subclass whose service and
 * calculation module append each call they receive to a shared list. Each test compares that list
 * with the expected order. A test fills the selection queue and the calculated results before
 * calling a command. Service methods the commands should not reach record "unexpected call"
 * instead of acting.
 */
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Application.Shunt;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Utilities.Input;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    /// <summary>
    /// The shunt commands' flow, with a platform and a calculation program that record each call.
    /// </summary>
    public class ShuntApplicationTests
    {
        /// <summary>
        /// The nested recording classes append to this list. It is compared whole, so both order
        /// and count matter.
        /// </summary>
        private readonly List<string> calls = new List<string>();
        /// <summary>
        /// Each selection prompt takes the next unit from here; once the queue is empty, the prompt
        /// returns null.
        /// </summary>
        private readonly Queue<Shunt> selections = new Queue<Shunt>();
        /// <summary>
        /// Returned as-is from the recalculation call, as the calculation program's results.
        /// </summary>
        private readonly List<Shunt> calculated = new List<Shunt>();
        private readonly TestApplication application;

        public ShuntApplicationTests()
        {
            // Passes this test instance so the nested classes can reach its private lists.
            application = new TestApplication(this);
        }

        [Fact]
        public void RecalculateSendsAllSelectedUnitsAtOnceAndUpdatesOrReplacesEachByItsProduct()
        {
            selections.Enqueue(new Shunt { Handle = "A1", ProductID = "P1" });
            selections.Enqueue(new Shunt { Handle = "B2", ProductID = "P2" });
            calculated.Add(new Shunt { ProductID = "P1" });
            calculated.Add(new Shunt { ProductID = "P9" });

            // Selection prompts three times for two units, since the third prompt gets null. The
            // command then reads data for each unit in turn and sends both handles in one
            // recalculation. A1's result keeps product P1, so A1 is updated. B2's result carries
            // P9 instead of P2, so B2 is replaced.
            application.CommandRecalculate(new Version(1, 0), "Select");

            Assert.Equal(new[] { "select", "select", "select", "data A1", "data B2", "recalculate A1 B2", "update A1 P1", "replace B2 P9" }, calls);
        }

        [Fact]
        public void InsertEndsQuietlyWhenNoPrimarySystemIsChosen()
        {
            // With no primary system chosen, the empty log shows the command returns before any
            // service or calculation call.
            application.ChosenSystems = new List<string>();

            application.CommandInsert(new Version(1, 0));

            Assert.Empty(calls);
        }

        /// <summary>
        /// Gives fixed answers to the platform queries and installs the recording service and
        /// calculation module through the base class's settable members.
        /// </summary>
        private class TestApplication : ShuntApplication
        {
            public TestApplication(ShuntApplicationTests test)
                : base("Test plugin", "none.log4net")
            {
                ShuntService = new RecordingService(test);
                ShuntConnModule = new RecordingCalculation(test);
                CustomerData = CustomerData.CreateCustomerData("Test", "Test plugin");
            }

            /// <summary>
            /// Defaults to H1, so a test must clear this list to take the path where nothing is
            /// chosen.
            /// </summary>
            public List<string> ChosenSystems { get; set; } = new List<string> { "H1" };

            public override void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2)
            {
                // One heating system and no cooling systems.
                systems1 = new List<BelviLixProjectSystem> { new BelviLixProjectSystem { ID = "H1", Temp1 = 70, Temp2 = 40 } };
                systems2 = null;
            }

            public override string GetPlatformName() => "Test";

            public override string GetPlatformVersion() => "1.0";

            public override List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) => ChosenSystems;
        }

        private class RecordingCalculation : ShuntConnectionModule
        {
            private readonly ShuntApplicationTests test;

            public RecordingCalculation(ShuntApplicationTests test) => this.test = test;

            /// <summary>
            /// Neither test should reach insert or update in the calculation module; throwing makes
            /// any such call fail the test.
            /// </summary>
            public override Shunt StartInsertOperation(Version pluginVersion, string applicationName, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit) => throw new NotSupportedException();

            public override Shunt StartUpdateOperation(Version pluginVersion, string applicationName, Shunt belvilixShunt) => throw new NotSupportedException();

            public override List<Shunt> StartRecalculateOperation(Version pluginVersion, string applicationName, Shunts belvilixShuntList, ref int resCode, ref string resMsg)
            {
                // Logs the handles of the whole list as one call, so a single entry shows that all
                // units were sent together.
                test.calls.Add("recalculate " + string.Join(" ", belvilixShuntList.ConvertAll(shunt => shunt.Handle)));
                return test.calculated;
            }
        }

        private class RecordingService : ShuntService
        {
            private readonly ShuntApplicationTests test;

            public RecordingService(ShuntApplicationTests test) => this.test = test;

            public override Shunt ShuntSelection(string prompt_)
            {
                test.calls.Add("select");
                return test.selections.Count > 0 ? test.selections.Dequeue() : null;
            }

            /// <summary>
            /// Only logs the handle and leaves the shunt unchanged.
            /// </summary>
            public override void UpdateShuntData(ref Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) => test.calls.Add("data " + shunt.Handle);

            public override bool UpdateShuntUnit(Shunt belviLixShunt, Shunt updatedShunt) => Record("update " + belviLixShunt.Handle + " " + updatedShunt.ProductID);

            public override bool ReplaceShuntUnit(Shunt belviLixshunt_, Shunt updatedShunt_) => Record("replace " + belviLixshunt_.Handle + " " + updatedShunt_.ProductID);

            public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds) => Fail<PrimaryCircuit>();

            public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) => Fail<SecondaryCircuit>();

            public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems) => Fail<double?>();

            /// <summary>
            /// The method returns nothing, so Fail is called only for its log entry and its result
            /// is dropped.
            /// </summary>
            public override void UpdateShuntPressureReq(ref Shunt shunt, double? primaryPressure) => Fail<bool>();

            public override bool InsertShunt(Shunt shunt_) => Fail<bool>();

            public override bool MirrorShunt(Shunt shunt_) => Fail<bool>();

            private bool Record(string call)
            {
                test.calls.Add(call);
                return true;
            }

            /// <summary>
            /// Returns the type's default instead of throwing, so the command keeps running and the
            /// stray call shows up in the compared log.
            /// </summary>
            private T Fail<T>()
            {
                test.calls.Add("unexpected call");
                return default(T);
            }
        }
    }
}
