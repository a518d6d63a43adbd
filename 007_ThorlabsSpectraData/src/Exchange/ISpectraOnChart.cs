using System;
using System.Collections.Generic;

namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
    /// Data transfer object expected by UserInterface chart
    /// </summary>
    public interface ISpectraOnChart: INotifySimpleCollectionChanged
    {
        /// <summary>
        /// Unique identification of particular dset
        /// </summary>
        Guid DatasetID { get; set; }

        /// <summary>
        /// Bundle of all available series for displaying on whole chart
        /// </summary>
        SimpleCollection<ISpectrumSeries> SpectraData {get;}

        /// <summary>
        /// List of keys enumerating ones of all series allowed to demonstrate
        /// </summary>
        SimpleCollection<int> Curves { get; }




        /// <summary>
        /// Source of data for stacked spectra bar chart - reversed dictionary of dictionaries: [X, [Yr, Yv]]
        /// </summary>
        IReadOnlyDictionary<double, IReadOnlyDictionary<int, double>> Transpose { get; }

        /// <summary>
        /// Return compound of stacked data
        /// </summary>
        /// <returns>Compound dictionary</returns>
        IReadOnlyDictionary<double, double> GetStackedCompound(int categoryID);


        /// <summary>
        /// Source of vertical domain of chart for the range provided explicitly or derived from present Curves
        /// </summary>
        /// <param name="rangeID"></param>
        /// <returns>Tuple containing bottom and top limit values</returns>
        Tuple<double, double> GetDynamicRange(int rangeID);
    }
}
