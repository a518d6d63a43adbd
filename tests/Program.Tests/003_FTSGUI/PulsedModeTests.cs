using System.Linq;
using System.Threading;
using FTSUserInterface.Controllers.AutomaticProcedures;
using FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode;
using Program.Tests.FTSUserInterfaceTests;
using Program.Tests.RalleLinTests;
using RalleLin;
using RalleLin.Devices;
using SelteTia;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    [Collection("RalleLin")]
    public class PulsedModeTests
    {
        /// <summary>
        /// Instrument > Pulsed on a virtual OSA20x: with the traces the main window gives it, one
        /// per sensitivity and the result after them, the window's steps run and the result trace
        /// holds the source line.
        /// </summary>
        [Fact]
        public void PulsedStepsOfAVirtualOsa20xWriteTheResultTrace()
        {
            var laser = VirtualOsaBench.Laser780();
            using (var bench = new VirtualOsaBench("OSA202C", (manager, index) => manager.ConfigureVirtualOSA(index, laser)))
            {
                var device = (IPulsedMeasuringDevice)bench.Device;
                SingleDeviceMode[] sensitivities = device.SensitivityMode.ListAll();
                uint result = (uint)sensitivities.Length;
                // Instrument > Pulsed grows the main window's four traces to one per sensitivity and the result.
                bench.Traces.SetCapacity(result + 1);
                var procedure = new ProcedureForPulsed(device, bench.Manager, bench.Traces, MainWindowStandIn.Create().Display, (int)bench.Traces.Number);

                Assert.Equal(new[] { "Configuring device", "Preparing traces", "Acquire spectra in all sensitivities" }, procedure.Steps.Select(s => s.InstructionToUser));
                // The procedure's DoStep shows its status through WPF, so the steps are done one by one.
                Assert.True(procedure.Steps[0].DoInstruction(), procedure.Steps[0].OutputMessage);
                Assert.True(procedure.Steps[1].DoInstruction(), procedure.Steps[1].OutputMessage);
                var collect = new Thread(() => procedure.Steps[2].DoInstruction());
                collect.Start();
                Assert.True(VirtualOsaBench.WaitFor(() => bench.Traces[result - 1].Comment == sensitivities.Last().ToString()), procedure.Steps[2].OutputMessage);
                ((IInterruptable)procedure.Steps[2]).Interrupt();
                collect.Join();

                Assert.Equal("Pulsed Mode Result", bench.Traces[result].Comment);
                ISpectrum spectrum = bench.Traces[result].data.GetDisplayedSpectrum();
                Assert.InRange(spectrum.GetXAtIndex(spectrum.Value.IndexOf(spectrum.Value.Max())), 779.9, 780.1);
            }
        }
    }
}
