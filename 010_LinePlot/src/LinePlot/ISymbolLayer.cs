/*
 * Holds shapes: it adds single shapes or sequences and removes them, returning a bool or an int.
 * It clears with a returned count and lists or counts shapes by type.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LinePlot
{
    public interface ISymbolLayer
    {
        uint Count<T>() where T : class;

        IEnumerable<IShape> GetAllShapes();

        IEnumerable<T> ListAll<T>() where T : class;

        void Add(IEnumerable<IShape> shape);

        void Add(IShape shape);

        int Remove(IEnumerable<IShape> shape);

        [return: MarshalAs(UnmanagedType.U1)]
        bool Remove(IShape shape);

        uint Clear();
    }
}
