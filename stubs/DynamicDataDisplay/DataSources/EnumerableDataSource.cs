// Replacement of the DynamicDataDisplay chart library (Microsoft.Research.DynamicDataDisplay), which
// no package serves: data sources that turn a collection of items into chart points.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>A source of the points that a graph draws.</summary>
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    /// <summary>
    /// Holds a collection of items and maps each one to a point through the X and Y mappings.
    /// The collection is read again each time the points are asked for.
    /// </summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            this.data = data;
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
        }

        public IEnumerable<Point> GetPoints()
        {
            foreach (var item in data)
                yield return new Point(xMapping(item), yMapping(item));
        }
    }
}
