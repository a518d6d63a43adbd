using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using RalleLin.Data;

namespace RalleLin.Spectroscopy.Fit
{
    /// <summary>
    /// Encapsulates the result of a fitting the references to the spectrum-
    /// </summary>
    public class FitResult
    {
        /// <summary>
        /// Order matches the order references were added to the fit; indices used by
        /// UpdateChemicalInfo and GetFittedCoefficient rely on it.
        /// </summary>
        private List<SingleFitResult> allResults;

        /// <summary>
        /// Creates a new empty fit result, with room for as many results as the fitting was done with.
        /// </summary>
        public FitResult()
        {
            allResults = new List<SingleFitResult>();
        }

        /// <summary>
        /// Adds the result of a single fit process to the total results.
        /// The results must be added in the same order as the reference in the fitting procedure was performed.
        /// </summary>
        /// <remarks>The fit result is respresented with the reference spectrum that has been scaled and shifted, so that it matches best</remarks>
        /// <param name="coefficient">the scaling factor(coefficient) for the reference</param>
        /// <param name="shift">the shift for the reference</param>
        public virtual void AddReferenceResult(ISpectrum scaledAndShiftedReference, PhysicalValue coefficient, double shift)
        {
            SingleFitResult result = new SingleFitResult(scaledAndShiftedReference.Name, coefficient, shift);
            result.ScaledAndShiftedReference = scaledAndShiftedReference;
            allResults.Add(result);
        }

        /// <summary>
        /// Adds chemical information about the fitted reference.
        /// </summary>
        /// <remarks>
        /// This is a separate functon, as the chemical information isn't part of the fitted resulting spectrum.
        /// </remarks>
        /// <param name="index">For which reference is chemical information added (index according to order of adding the references).</param>
        /// <param name="info">the chemical information.</param>
        public virtual void UpdateChemicalInfo(int index, MoleculeInfo info)
        {
            // The uint cast is redundant after the negative check; valid range is 0 to Count-1.
            if (index < 0 || (uint)index >= allResults.Count)
                throw new ArgumentException(String.Format("Invalid index {0:D} passed to FitResult", index));

            // SingleFitResult is a struct, so the list returns a copy; it must be written back for
            // the change to persist.
            SingleFitResult result = allResults[index];
            result.ChemicalInfo = info;
            allResults[index] = result;
        }

        /// <summary>
        /// Get the number of references for which the fit is performed.
        /// </summary>
        /// <returns></returns>
        public int NumberOfReferences()
        {
            return allResults.Count;
        }

        /// <summary>
        /// Method for accessing and creating the references used in fitting.
        /// </summary>
        /// <returns>List of the references used in fitting</returns>
        public List<ISpectrum> GetScaledReferences()
        {
            List<ISpectrum> references = new List<ISpectrum>(allResults.Count);

            for (int i = 0; i < allResults.Count; i++)
            {
                references.Add(allResults[i].ScaledAndShiftedReference);
            }

            return references;
        }

        /// <summary>
        /// Get all the results from fitting the references.
        /// </summary>
        /// <returns>the results in the same order as the references were fitted.</returns>
        public IEnumerable<SingleFitResult> GetResults()
        {
            return allResults;
        }

        /// <summary>
        /// Gets the fit coefficient of a certain reference which was fitted.
        /// </summary>
        /// <param name="referenceIndex">The index of the reference (in the order the references where given to the fit)</param>
        public PhysicalValue GetFittedCoefficient(int referenceIndex)
        {
            if (referenceIndex < 0 || referenceIndex >= allResults.Count)
            {
                throw new ArgumentException("Invalid reference index passed to fit result", "referenceIndex");
            }

            return allResults[referenceIndex].FitCoefficient;
        }

        /// <summary>
        /// Stays null when the fit returned no polynomial.
        /// </summary>
        public Data.TraceDataFunction Polynomial { get; set; }

        public DataTable GenerateTable()
        {
            DataTable table = new DataTable();

            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Fit Result", typeof(string));
            table.Columns.Add("Shift", typeof(string));

            foreach (SingleFitResult res in allResults)
            {
                // Column order here must match the three columns added above.
                object[] data = new object[table.Columns.Count];
                data[0] = res.Name;
                data[1] = RalleLin.Formatting.NumberFormat.FormatValue(res.FitCoefficient);
                // The shift is formatted without a unit.
                data[2] = RalleLin.Formatting.NumberFormat.FormatValue(res.Shift, (Unit)Unit.noUnit);

                table.Rows.Add(data);
            }

            return table;
        }
    }
}
