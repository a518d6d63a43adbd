/*
 * Tests RalleLin's trace math parsing and evaluation, plug-in discovery, trace undo and redo, unit
 * conversion, error propagation of physical values, statistics analysis and the detection of
 * spectrum file formats. Most tests build their input with KnownSpectra or
 * FTSUserInterfaceTests.Spectra.Line, make one library call and check numbers that follow from the
 * known line values. Every class joins the "RalleLin" collection, so xUnit runs them one after
 * another. The plug-in tests write files into the real plug-ins folder and remove them in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.Plugins;
using RalleLin.TraceMath;
using RalleLin.TraceMath.Intermediate;
using RalleLin.TraceMath.Parsing;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    /// <summary>
    /// Builds the data the tests share: a spectrum over 6000 to 7000 cm-1 whose values follow a
    /// known line.
    /// </summary>
    internal static class KnownSpectra
    {
        /// <summary>
        /// Result lengths are compared against this shared sample count instead of a literal; for
        /// the line spectrum it is the 11 samples named below.
        /// </summary>
        public const uint Length = FTSUserInterfaceTests.Spectra.Length;

        /// <summary>
        /// Values 1, 2, ... 11 from 6000 to 7000 cm-1 (min/max x axis) in the first trace.
        /// </summary>
        public static TraceCollection CollectionWithLineInFirstTrace()
        {
            // This creates four trace slots, A to D. Only slot 0 receives data, and the tests fill
            // the other slots as they need.
            var traces = new TraceCollection(4);
            traces.SetData(0, FTSUserInterfaceTests.Spectra.Line(1, 0));
            return traces;
        }
    }

    // RalleLin builds its shared unit list on first use without a lock, so these tests run one
    // after another.
    [Collection("RalleLin")]
    public class TraceMathExpressionTests
    {
        /// <summary>
        /// Parsing alone gives only an intermediate tree. Convert binds it to one-time calculation
        /// and to the output trace index, so the returned operation still needs Settings before
        /// DoOperation.
        /// </summary>
        private static IOperation CreateExpression(string expression, uint outputTrace)
        {
            // The same steps as the trace math dialog: parse, then turn into an operation.
            TraceMathIntermediateExpression intermediate = new TraceMathParser().Parse(expression, DisplayView.Spectrum);
            var context = new IntermediateTraceMathContext(MathCalculationType.OneTime, DisplayView.Spectrum, outputTrace, null);
            return new TraceMathExpressionCreator().Convert(intermediate, context);
        }

        [Fact]
        public void ScalarExpressionIsParsedAndEvaluated()
        {
            IOperation expression = CreateExpression("2*(3+4)-1", 0);
            // A scalar expression uses no traces, but it still gets an empty four-slot collection
            // because Settings must be set before DoOperation.
            expression.Settings = new TraceMathSettings(new TraceCollection(4), DisplayView.Spectrum);
            expression.DoOperation(expression.Settings);

            // 2*(3+4)-1 = 14-1 = 13. The scalar result is read from GetValue as a PhysicalValue
            // and compared to 9 decimals.
            Assert.Equal(13.0, ((PhysicalValue)expression.GetValue()).value, 9);
        }

        [Fact]
        public void NegatedScalarFunctionIsParsedAndEvaluated()
        {
            // An output trace index is passed even though the result is a scalar read through
            // GetValue.
            IOperation expression = CreateExpression("-max(A)", 1);
            expression.Settings = new TraceMathSettings(KnownSpectra.CollectionWithLineInFirstTrace(), DisplayView.Spectrum);
            expression.DoOperation(expression.Settings);

            Assert.Equal(-11.0, ((PhysicalValue)expression.GetValue()).value, 9);
        }

        [Theory]
        [InlineData("A+B")]
        [InlineData("A^B")]
        public void CoarserTraceOverAWiderRangeIsResampledToTheFirstTrace(string expression)
        {
            // B has 16 points from 5000 to 8000 cm-1, so only 6 of them lie within A's 11 points.
            TraceCollection traces = KnownSpectra.CollectionWithLineInFirstTrace();
            var wide = new FTSpectrum(16, false, false);
            wide.Length = 16;
            wide.xAxisUnit = new Wavenumbers();
            wide.yAxisUnit = new MilliWatt();
            // The 16 points over 3000 cm-1 are 200 cm-1 apart (3000/15), twice A's 100 cm-1
            // (1000/10). The samples 6000, 6200, ... 7000 are the 6 that overlap.
            wide.XMin = 5000;
            wide.XMax = 8000;
            for (int i = 0; i < 16; i++)
            {
                wide.Value[i] = 1;
            }
            // Value was filled directly, so the y limits are refreshed from it before the trace is
            // stored.
            wide.UpdateYLimits();
            traces.SetData(1, TraceDataWithArray.Wrap(wide));
            IOperation operation = CreateExpression(expression, 2);
            // CutToIntersection limits the result to 6000 to 7000 cm-1, where both traces have
            // data. The result must then sit on A's 11 points, not on B's 6.
            operation.Settings = new TraceMathSettings(traces, DisplayView.Spectrum) { XAxisRangeOption = TraceMathExtrapolation.CutToIntersection };
            operation.DoOperation(operation.Settings);

            // Both + and ^ must resample B the same way.
            Assert.Equal(KnownSpectra.Length, traces[2].data.GetSpectrum().Length);
        }

        [Theory]
        [InlineData("-2/A")]
        [InlineData("A/(-2)")]
        public void DivisionWithANegativeScalarKeepsTheMinimumBelowTheMaximum(string expression)
        {
            // -2/A gives -2 up to about -0.18, and A/(-2) gives -0.5 down to -5.5. In both cases
            // the negative scalar reverses the order of the values.
            TraceCollection traces = KnownSpectra.CollectionWithLineInFirstTrace();
            IOperation operation = CreateExpression(expression, 1);
            operation.Settings = new TraceMathSettings(traces, DisplayView.Spectrum);
            operation.DoOperation(operation.Settings);

            ISpectrum result = traces[1].data.GetSpectrum();
            // The message prints both limits if YMin is not below YMax.
            Assert.True(result.YMin < result.YMax, result.YMin + " to " + result.YMax);
        }

        [Fact]
        public void TraceExpressionWritesItsResultIntoTheOutputTrace()
        {
            TraceCollection traces = KnownSpectra.CollectionWithLineInFirstTrace();
            // A*2+A is 3*A, so sample i holds 3*(i+1): 3, 6, ... 33.
            IOperation expression = CreateExpression("A*2+A", 1);
            expression.Settings = new TraceMathSettings(traces, DisplayView.Spectrum);
            expression.DoOperation(expression.Settings);

            ISpectrum result = traces[1].data.GetSpectrum();
            Assert.Equal(KnownSpectra.Length, result.Length);
            for (int i = 0; i < KnownSpectra.Length; i++)
            {
                Assert.Equal(3.0 * (i + 1), result.Value[i], 4);
            }
        }

        [Theory]
        [InlineData("2*(3+")]
        [InlineData("A+*B")]
        [InlineData("nosuchfunction(A)")]
        [InlineData("(1,5)")]
        public void SyntaxErrorIsReported(string expression)
        {
            // The cases are an unclosed parenthesis, two operators in a row, an unknown function
            // and a parenthesised comma pair. Each must throw from Parse itself, before any
            // conversion.
            Assert.Throws<MathParseException>(() => new TraceMathParser().Parse(expression, DisplayView.Spectrum));
        }
    }

    [Collection("RalleLin")]
    public class PluginLoaderTests
    {
        /// <summary>
        /// This source is compiled at test time into a real assembly. It implements IPluginInfo
        /// under the name Sample, which the loader test looks for.
        /// </summary>
        private const string PluginSource = @"
public class SamplePluginInfo : RalleLin.Plugins.IPluginInfo
{
    public string GetPluginName() { return ""Sample""; }
    public RalleLin.Plugins.CoreVersion GetOSACoreCompatibilityVersion() { return new RalleLin.Plugins.CoreVersion(); }
    public string GetPluginVersion() { return ""1.0""; }
    public string GetPluginUpdateURL() { return string.Empty; }
}";

        /// <summary>
        /// Compiles a small assembly that holds one plug-in.
        /// </summary>
        private static void CompilePlugin(string path, string source = PluginSource)
        {
            // The assembly that defines IPluginInfo is referenced so that the source compiles, and
            // path is the output file.
            var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { typeof(IPluginInfo).Assembly.Location }, path);
            var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // If compilation fails, the compiler's output lines become the assertion message.
            Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output.Cast<string>()));
        }

        [Fact]
        public void FindsPluginsOnlyInPluginDllsOfThePluginsFolder()
        {
            string folder = PluginLoader.GetPluginsDirectory();
            // The test records whether the folder existed, so that cleanup removes only a folder
            // this test created.
            bool existed = Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            string plugin = Path.Combine(folder, "Plugin_SampleForTests.dll");
            string broken = Path.Combine(folder, "Plugin_BrokenForTests.dll");
            string other = Path.Combine(folder, "OtherForTests.dll");
            try
            {
                CompilePlugin(plugin);
                // The valid assembly is copied under a name without the Plugin_ prefix, and a text
                // file gets a Plugin_ name. This gives the loader one file to skip by name and one
                // that must fail to load.
                File.Copy(plugin, other, true);
                File.WriteAllText(broken, "not an assembly");

                var result = PluginLoader.Instance.LoadPlugins<IPluginInfo>();

                // The same plug-in copied under a name without the Plugin_ prefix is not loaded.
                Assert.Single(result.Data, found => "Sample" == found.GetPluginName());
                // Only the text file is listed as failing to load, so the unprefixed copy shows up
                // neither as a plug-in nor as an error.
                Assert.Equal(new[] { broken }, result.FilesWithLoadErrors);
                Assert.Empty(result.FilesMissingImplementation);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup still runs if
                // compilation failed before any file was written.
                File.Delete(plugin);
                File.Delete(broken);
                File.Delete(other);
                if (!existed)
                {
                    Directory.Delete(folder);
                }
            }
        }

        [Fact]
        public void PluginDerivedFromAnAbstractPluginClassIsLoaded()
        {
            string folder = PluginLoader.GetPluginsDirectory();
            bool existed = Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            string plugin = Path.Combine(folder, "Plugin_DerivedForTests.dll");
            try
            {
                // The abstract base class shared by the plug-ins comes first in the file.
                CompilePlugin(plugin, @"
public abstract class SamplePluginBase : RalleLin.Plugins.IPluginInfo
{
    public abstract string GetPluginName();
    public RalleLin.Plugins.CoreVersion GetOSACoreCompatibilityVersion() { return new RalleLin.Plugins.CoreVersion(); }
    public string GetPluginVersion() { return ""1.0""; }
    public string GetPluginUpdateURL() { return string.Empty; }
}
public class DerivedPluginInfo : SamplePluginBase
{
    public override string GetPluginName() { return ""Derived""; }
}");

                var result = PluginLoader.Instance.LoadPlugins<IPluginInfo>();

                // Exactly one loaded plug-in reports Derived. The empty error list shows that the
                // abstract IPluginInfo base in the same assembly caused no load error.
                Assert.Single(result.Data, found => "Derived" == found.GetPluginName());
                Assert.Empty(result.FilesWithLoadErrors);
            }
            finally
            {
                File.Delete(plugin);
                if (!existed)
                {
                    Directory.Delete(folder);
                }
            }
        }
    }

    [Collection("RalleLin")]
    public class TraceUndoTests
    {
        /// <summary>
        /// Traces A to D hold the lines 1, 2, 3 and 4 * (i + 1).
        /// </summary>
        private static TraceCollection FourLines()
        {
            // Line(i + 1, 0) gives trace i the first value i+1, so A to D start at 1, 2, 3 and 4,
            // as the later assertions check.
            var traces = new TraceCollection(4);
            for (uint i = 0; i < 4; i++)
            {
                traces.SetData(i, FTSUserInterfaceTests.Spectra.Line(i + 1, 0));
            }
            return traces;
        }

        [Fact]
        public void UndoAndRedoFollowTheTracesWhenTracesAreRemoved()
        {
            // C is overwritten, then A is removed: C moves to index 1, D to index 2.
            TraceCollection traces = FourLines();
            // PushUndo(2) saves C's data before it is overwritten. Its entry has to follow C when
            // the indices shift.
            traces.PushUndo(2);
            traces.SetData(2, FTSUserInterfaceTests.Spectra.Line(10, 0));
            traces.RemoveTrace(0);

            // Undo returns the index it restored. It is now 1 rather than 2, C's first value is
            // back to 3, and D at index 2 keeps 4.
            Assert.Equal(1, traces.Undo());
            Assert.Equal(3.0, traces[1].Spectrum.Value[0], 4);
            Assert.Equal(4.0, traces[2].Spectrum.Value[0], 4);

            // A and D are overwritten and D's change undone; dropping C and D leaves nothing to
            // redo, and A can still be undone.
            traces = FourLines();
            traces.PushUndo(0);
            traces.SetData(0, FTSUserInterfaceTests.Spectra.Line(10, 0));
            traces.PushUndo(3);
            traces.SetData(3, FTSUserInterfaceTests.Spectra.Line(10, 0));
            // The most recent change, D's, is undone first, so Undo returns 3 and that change now
            // waits to be redone.
            Assert.Equal(3, traces.Undo());
            // Shrinking the capacity to two drops C and D, and with them D's redo entry. A's undo
            // entry at index 0 survives and restores the first value 1.
            traces.SetCapacity(2);

            Assert.Equal(-1, traces.Redo());
            Assert.Equal(0, traces.Undo());
            Assert.Equal(1.0, traces[0].Spectrum.Value[0], 4);
        }
    }

    [Collection("RalleLin")]
    public class UnitConversionTests
    {
        [Fact]
        public void XAxisOfATraceIsConvertedFromWavenumbersToNanometers()
        {
            TraceCollection traces = KnownSpectra.CollectionWithLineInFirstTrace();
            ITraceData data = traces[0].data;

            // nm = 1e7 / cm-1, so the axis reverses. 7000 cm-1 becomes the minimum, 1428.571 nm,
            // and 6000 cm-1 becomes the maximum, 1666.667 nm.
            data.ConvertXAxisDataTo(new NanometersVacuum());

            ISpectrum displayed = data.GetDisplayedSpectrum();
            Assert.Equal(Unit.nmVac, displayed.xAxisUnit.ToInt());
            Assert.Equal(1.0e7 / 7000, displayed.XMin, 3);
            Assert.Equal(1.0e7 / 6000, displayed.XMax, 3);
            // 1e7 / 6500 nm is where the value 6 of the line lies.
            Assert.Equal(6.0, displayed.GetValueAtX(1.0e7 / 6500), 3);
            // The stored data keep their own unit.
            Assert.Equal(Unit.wavenumbers, data.GetSpectrum().xAxisUnit.ToInt());
        }

        [Fact]
        public void PowerFunctionInLogUnitsMatchesAPowerSpectrumInLogUnits()
        {
            // 100 mW as the first sample of a spectrum and as a function trace.
            ITraceData spectrum = FTSUserInterfaceTests.Spectra.Line(100, 0);
            // The units are reinterpreted, not converted, so the constant 100 becomes 100 mW over
            // a wavenumber axis without changing its number.
            TraceDataFunction function = TraceDataFunction.Create(new DortaTo.Scalar(100));
            function.ReinterpretXAxisUnit(new Wavenumbers());
            function.ReinterpretYAxisUnit(new MilliWatt());

            spectrum.ConvertYAxisDataTo(new LogarithmicUnit());
            // Both traces go to the same logarithmic unit. The function is read at 6000 cm-1,
            // where the spectrum's first sample lies.
            function.ConvertYAxisDataTo(new LogarithmicUnit());

            Assert.Equal(spectrum.GetDisplayedSpectrum().Value[0], function.GetValueAtX(6000), 4);
        }

        [Fact]
        public void DbmFunctionWithoutUnitGivesItsPower()
        {
            TraceDataFunction function = TraceDataFunction.Create(new DortaTo.Scalar(20));
            function.ReinterpretXAxisUnit(new Wavenumbers());
            function.ReinterpretYAxisUnit(new PowerdBm());

            // Going from dBm to no unit gives 10^(dBm/10), here 10^2 = 100. For a constant, the x
            // position 6500 makes no difference.
            function.ConvertYAxisDataTo(new NoUnit());

            // 20 dBm is 100 mW.
            Assert.Equal(100.0, function.GetValueAtX(6500), 6);
        }

        [Fact]
        public void ResolutionInWavenumbersIsConvertedToHertz()
        {
            // The result is the wavenumber times the speed of light in cm/s: 1 × 2.99792458e10 =
            // 2.99792458e10 Hz. Precision 0 compares whole hertz.
            var resolution = new SpectralResolution(0);

            // 1 cm-1 is 29.98 GHz.
            Assert.Equal(2.99792458e10, resolution.CalculateResolution(1.0, Unit.hz), 0);
        }

        [Fact]
        public void SpectrumInWavenumbersIsConvertedToHertz()
        {
            var spectrum = new FTSpectrum(11, false, false);
            spectrum.Length = 11;
            spectrum.xAxisUnit = new Wavenumbers();
            spectrum.yAxisUnit = new MilliWatt();
            spectrum.XMin = 6000;
            spectrum.XMax = 7000;

            // ConvertSpectrumTo changes this spectrum in place, which is why the same object's
            // limits and unit are checked afterwards. Frequency rises with wavenumber, so XMin
            // stays the lower end.
            new Hertz().ConvertSpectrumTo(spectrum);

            // 1 cm-1 is 29.98 GHz, so 6000 to 7000 cm-1 is about 1.8e14 to 2.1e14 Hz.
            Assert.Equal(6000 * 2.99792458e10, spectrum.XMin, 6000 * 2.99792458e10 * 1e-6);
            // As for XMin, the tolerance is one millionth of the expected value, here about 2.1e8
            // Hz.
            Assert.Equal(7000 * 2.99792458e10, spectrum.XMax, 7000 * 2.99792458e10 * 1e-6);
            Assert.Equal(Unit.hz, spectrum.xAxisUnit.ToInt());
        }

        [Fact]
        public void ResolutionInHertzConvertsToWavenumbers()
        {
            // 1 cm-1 is 29.98 GHz.
            var resolution = new SpectralResolution(0);
            // This is the inverse of the conversion above: 2.99792458e10 Hz divided by the speed
            // of light gives 1 cm-1.
            Assert.Equal(1.0, resolution.CalculateResolutionInWavenumber(2.99792458e10, new Hertz()), 6);
        }

        [Fact]
        public void ValuesInConvertibleUnitsAreEqualThoughTheConversionRounds()
        {
            // 0.5 mW is -3.0103 dBm, which converts back to 0.5 mW only up to rounding.
            var halfMilliwatt = new PhysicalValue(0.5, new MilliWatt());
            // -3.0103 comes from 10*log10(0.5). The round trip through dBm counts as equal, while
            // -3.0 dBm, 0.0103 dB away, does not.
            Assert.True(PhysicalValue.Equals(halfMilliwatt, new PowerdBm().ConvertValueTo(halfMilliwatt, 0), 0));
            Assert.False(PhysicalValue.Equals(halfMilliwatt, new PhysicalValue(-3.0, new PowerdBm()), 0));
        }

        [Fact]
        public void ValueDividedByOrIntoAPlainNumberHasItsErrorScaledLikeItself()
        {
            var value = new PhysicalValue(10, 1, new MilliWatt());

            // (10 ± 1) / 2 is 5 ± 0.5, and 20 / (10 ± 1) is 2 ± 0.2.
            Assert.Equal(0.5, (value / 2).error, 9);
            Assert.Equal(0.2, (20 / value).error, 9);
        }

        [Fact]
        public void ProductAndQuotientOfTwoValuesHaveTheAbsoluteErrorOfTheResult()
        {
            var two = new PhysicalValue(2, 0.2, Unit.noUnit);
            var four = new PhysicalValue(4, 0.4, Unit.noUnit);

            // Both are 10 % off, so product and quotient are off by 10 % times the square root of 2.
            Assert.Equal(8 * 0.1 * Math.Sqrt(2), PhysicalValue.Multiply(two, four, 0).error, 9);
            // Relative errors add in quadrature: sqrt(0.1² + 0.1²) ≈ 0.1414. Times 8 this gives
            // about 1.131 for the product, and times 0.5 about 0.0707 for the quotient.
            Assert.Equal(0.5 * 0.1 * Math.Sqrt(2), PhysicalValue.Divide(two, four, 0).error, 9);
            // (2 ± 0.2) / 4 is 0.5 ± 0.05.
            Assert.Equal(0.05, PhysicalValue.Divide(two, new PhysicalValue(4, Unit.noUnit), 0).error, 9);
        }
    }

    [Collection("RalleLin")]
    public class StatisticsAnalysisTests
    {
        [Fact]
        public void StatisticsOfALineWithinTheAnalysisRange()
        {
            TraceCollection traces = KnownSpectra.CollectionWithLineInFirstTrace();
            // The controller wraps the analysis. Input data must be set before Update, and the
            // XMin and XMax options select which samples are analysed.
            var controller = new StatisticsAnalysisController(new StatisticsAnalysis());
            // The main window hands every analysis the trace collections of all views.
            controller.SetInputData(new AnalysisInputDataSet
            {
                settings = new SoftwareSettings(),
                SpectrumTraces = traces,
                InterferogramTraces = new TraceCollection(4),
                RawInterferogramTraces = new TraceCollection(4),
                OscilloscopeSamplingTraces = new TraceCollection(4),
                RawSpectrumTraces = new TraceCollection(4),
            });
            // 6050 to 6550 cm-1 lies between the samples 0.5 and 5.5, so the samples 1 to 5 with
            // the values 2 to 6 are analysed.
            controller.Options.Parameters[FTSAnalysisOptions.XMin] = new PhysicalValue(6050, Unit.wavenumbers);
            controller.Options.Parameters[FTSAnalysisOptions.XMax] = new PhysicalValue(6550, Unit.wavenumbers);

            var result = (StatisticsData)controller.Update();

            Assert.True(string.IsNullOrEmpty(result.ErrorMessage), result.ErrorMessage);
            Assert.Equal(5u, result.numberOfValues);
            Assert.Equal(4.0, result.mean, 6);
            Assert.Equal(6.0, result.maxValue, 6);
            // For the values 2 to 6 the mean is 20/5 = 4 and the squared deviations sum to
            // 4+1+0+1+4 = 10. 10/(5-1) = 2.5, so the variance divides by n-1.
            Assert.Equal(2.5, result.variance, 6);
        }

        [Fact]
        public void MinimumAndMaximumSkipANotANumberAtTheStartOfTheRange()
        {
            ISpectrum line = KnownSpectra.CollectionWithLineInFirstTrace()[0].data.GetSpectrum();
            // The first sample of the line 1 to 11 is not a number.
            line.Value[0] = float.NaN;
            // AnalysisTraces builds the controller around this single spectrum, and the range
            // covers the whole line.
            IAnalysisController controller = AnalysisTraces.Controller(new StatisticsAnalysis(), line);
            AnalysisTraces.SetRange(controller, 6000, 7000, Unit.wavenumbers);

            var result = (StatisticsData)controller.Update();

            Assert.True(string.IsNullOrEmpty(result.ErrorMessage), result.ErrorMessage);
            Assert.True(result.containsNaN);
            // With sample 0 (value 1) not a number, the minimum moves to the next value, 2, and
            // the maximum stays 11. containsNaN flags the skipped sample.
            Assert.Equal(2.0, result.minValue, 6);
            Assert.Equal(11.0, result.maxValue, 6);
        }

        [Fact]
        public void EmptyHistogramTakesTheDataAddedToIt()
        {
            var histogram = new RalleLin.Statistics.Histogram();

            foreach (double value in new[] { 3.0, double.NaN, 3.5, 6.0 })
            {
                histogram.AddData(value);
            }

            // Of the four inputs, only the three numbers count as data, and the NaN goes to its
            // own counter.
            Assert.Equal(3u, histogram.DataCount);
            Assert.Equal(1u, histogram.NumberOfNotANumbers);
            Assert.Equal(3.0, histogram.LowerBound);
            // The lower bound equals the smallest value, 3.0. The upper bound only has to reach
            // the largest value, 6.0, so it may lie beyond it.
            Assert.True(histogram.UpperBound >= 6.0);
        }
    }

    [Collection("RalleLin")]
    public class SpectrumFileFormatTests
    {
        [Theory]
        [InlineData("run.spf2", SpectrumFileFormat.ThorlabsSPF2)]
        [InlineData("RUN.SPF2X", SpectrumFileFormat.ThorlabsSPF2X)]
        [InlineData("run.csv", SpectrumFileFormat.CSV)]
        [InlineData("run.csv.zip", SpectrumFileFormat.ZippedCSV)]
        [InlineData("function.xml", SpectrumFileFormat.XML)]
        [InlineData("picture.png", SpectrumFileFormat.Unknown)]
        public void FileFormatIsChosenFromTheEnding(string fileName, SpectrumFileFormat expected)
        {
            // Endings match without regard to case, as RUN.SPF2X shows. The double ending .csv.zip
            // maps to zipped CSV, and an unlisted ending gives Unknown.
            Assert.Equal(expected, SpectrumFileFormatUtil.GetFileFormatFromFileName(fileName));
        }

        [Fact]
        public void FileNameGetsTheEndingOfItsFormat()
        {
            // FormatFileName appends the format's ending to a bare name. An .spf2x file may hold
            // several spectra, and a zipped .txt is not a readable spectrum file.
            Assert.Equal("run.csv", FileSystem.FormatFileName("run", SpectrumFileFormat.CSV));
            Assert.True(SpectrumFileFormatUtil.CanContainMultipleSpectra("run.spf2x"));
            Assert.False(SpectrumFileFormatUtil.IsReadableSpectrumFile("run.txt.zip"));
        }
    }
}
