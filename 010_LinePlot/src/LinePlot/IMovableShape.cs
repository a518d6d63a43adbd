/*
 * Extends a shape with dragging: a screen active region, an allowed drag direction and data range,
 * a user-movable switch marshaled as one byte, and an OnMove event.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LinePlot
{
    public interface IMovableShape : IShape
    {
        RectangleF ActiveRegion
        {
            get;
        }

        DragDirection AllowedMoveDirection
        {
            get;
            set;
        }

        RectangleD AllowedRange
        {
            get;
            set;
        }

        bool IsUserMovable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        event EventHandler<MoveEventArgs> OnMove;
    }
}
