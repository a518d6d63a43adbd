/*
 * Builds the DataPlotControl for a given software settings object and trace collection. The only
 * creation method is virtual, so a derived factory can return a different plot control.
 */
using RalleLin;
using DataPlot;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    public class ComponentsFactory
    {
        /// <summary>
        /// Passes both arguments straight to the DataPlotControl constructor and returns a new
        /// instance on each call.
        /// </summary>
        public virtual DataPlotControl NewDataPlot(SoftwareSettings s, ITraceCollection t)
        {
            return new DataPlotControl(s, t);
        }
    }
}
