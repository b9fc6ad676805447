/*
 * Hides or shows a panel's grid cells by whether they lie in a ScrollViewer's viewport. Setting
 * the attached VirtualizationGroup subscribes one ScrollChanged handler per panel. That handler is
 * kept on the panel in a private attached property so a later change can unsubscribe the same
 * delegate from the old viewer.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syrevel
{
    /// <summary>
    /// Attached to a panel inside a ScrollViewer: on each ScrollChanged of that viewer, the panel's
    /// cells that lie wholly outside the viewport are Hidden and the others Visible. Collapsed
    /// cells are left as they are.
    /// </summary>
    public static class UIVirtualization
    {
        public static readonly DependencyProperty VirtualizationGroupProperty =
            DependencyProperty.RegisterAttached("VirtualizationGroup", typeof(ScrollViewer), typeof(UIVirtualization),
                new PropertyMetadata(null, VirtualizationGroup_Changed));

        private static readonly DependencyProperty ScrollChangedHandlerProperty =
            DependencyProperty.RegisterAttached("ScrollChangedHandler", typeof(ScrollChangedEventHandler), typeof(UIVirtualization));

        public static ScrollViewer GetVirtualizationGroup(DependencyObject obj)
        {
            return (ScrollViewer)obj.GetValue(VirtualizationGroupProperty);
        }

        public static void SetVirtualizationGroup(DependencyObject obj, ScrollViewer value)
        {
            obj.SetValue(VirtualizationGroupProperty, value);
        }

        private static void VirtualizationGroup_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws InvalidCastException when the property is set on something that is
            // not a Panel.
            Panel panel = (Panel)d;
            ScrollChangedEventHandler handler = (ScrollChangedEventHandler)panel.GetValue(ScrollChangedHandlerProperty);

            // Removes the delegate saved by the previous change; without this the old viewer would
            // keep updating the panel.
            if (e.OldValue != null && handler != null)
            {
                ((ScrollViewer)e.OldValue).ScrollChanged -= handler;
            }

            if (e.NewValue != null)
            {
                // A new lambda on each change, saved so that exactly this instance can be removed
                // later; sender is the viewer it is attached to.
                handler = (sender, e2) => { UpdateVisibility(panel, (ScrollViewer)sender); };
                panel.SetValue(ScrollChangedHandlerProperty, handler);
                ((ScrollViewer)e.NewValue).ScrollChanged += handler;
            }
        }

        private static void UpdateVisibility(Panel panel, ScrollViewer viewer)
        {
            // The viewport in the viewer's own coordinates, starting at its top-left corner.
            Rect viewport = new Rect(0, 0, viewer.ViewportWidth, viewer.ViewportHeight);

            foreach (UIElement child in panel.Children)
            {
                SyrevelGridCell cell = child as SyrevelGridCell;
                if (cell == null || cell.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // Maps the cell's rectangle into viewer coordinates; this throws if the viewer is
                // not an ancestor of the cell. Example: a cell 20 high at y = -25 spans -25 to -5,
                // misses the viewport, and is Hidden.
                Rect bounds = cell.TransformToAncestor(viewer).TransformBounds(new Rect(cell.RenderSize));
                // Hidden keeps the cell's layout space, so hiding does not move other cells or
                // change the scroll extent.
                cell.Visibility = bounds.IntersectsWith(viewport) ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
