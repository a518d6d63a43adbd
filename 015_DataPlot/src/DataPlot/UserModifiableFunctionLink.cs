/*
 * Links plot shapes to the basis points of a modifiable function: when a mapped shape moves, its
 * location is written into its BasisPoint and the point array is assigned back to the function.
 */
using System;
using System.Collections.Generic;
using RalleLin.Data;
using RalleLin;
using RalleLin.Formatting;
using LinePlot;
using DortaTo;

namespace DataPlot
{
    class UserModifiableFunctionLink
    {
        public Dictionary<IShape, BasisPoint> m_shapes;
        TraceDataModifiableFunction m_dataOwner;
        BasisPoint[] m_points;

        public void Update()
        {
        }

        private void OnShapeMoved(object shape, MoveEventArgs args)
        {
            IShape movedShape = shape as IShape;
            // A shape that is not in m_shapes, or a sender that is not an IShape, leaves the
            // function unchanged.
            if (m_shapes.ContainsKey(movedShape))
            {
                var point = m_shapes[movedShape];
                point.X = movedShape.Location.X;
                point.Y = movedShape.Location.Y;
                m_dataOwner.BasisPoints = m_points;
            }
            GC.KeepAlive(this);
        }
    }
}
