/*
 * Contract for a shape built from parts, which it exposes as a sequence of shapes.
 */
using System.Collections.Generic;

namespace LinePlot
{
    public interface ICompositeShape
    {
        IEnumerable<IShape> ListParts();
    }
}
