/*
 * Tests whether a WPF element lies inside a container's area by mapping the element's bounds into
 * the container's coordinates. One test needs the whole element inside; the other needs only its
 * top-left or bottom-right corner inside.
 */
using System.Windows;
using System.Windows.Forms.Integration;

namespace FTSUserInterface
{
  static class WPFUtil
  {
    //refer to https://stackoverflow.com/a/6640993
    public static bool IsEntireElementVisibleToUser(FrameworkElement element, FrameworkElement container)
    {
      if (!element.IsVisible)
        return false;

      // TransformToAncestor requires the container to be a visual ancestor of the element; hidden
      // elements return false before this is reached.
      Rect elementBounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
      Rect containerBounds = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
      return containerBounds.Contains(elementBounds);
    }

    public static bool IsControlVisibleToUser(FrameworkElement element, FrameworkElement container)
    {
      if (!element.IsVisible)
        return false;

      Rect elementBounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
      Rect containerBounds = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
      return containerBounds.Contains(elementBounds.TopLeft) || containerBounds.Contains(elementBounds.BottomRight);
    }
  }
}
