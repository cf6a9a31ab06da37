using System;
using System.Windows;
using System.Windows.Controls;

namespace RaltaRo
{
    /// <summary>
    /// A StackPanel that arranges children from the top and CUTS THE ONES THAT DO NOT
    /// FIT instead of pinning the last one to the bottom edge like StackPanel does.
    ///
    /// Placement is greedy in order: a child that fits is placed and everything after
    /// it is treated as overflow. That matches StackPanel exactly whenever everything
    /// fits, and gives "as many children as fit" when it doesn't.
    /// </summary>
    public class FitStackPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                // Measured with unlimited height, so DesiredSize is each child's natural height,
                // which the arrange pass relies on.
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height += child.DesiredSize.Height;
            }

            // Never ask for more height than was offered; children past it are cut.
            if (!double.IsInfinity(availableSize.Height))
                height = Math.Min(height, availableSize.Height);

            // Claim the full width only when it is finite.
            if (!double.IsInfinity(availableSize.Width))
                width = availableSize.Width;

            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double y = 0;
            bool overflowed = false;

            foreach (UIElement child in InternalChildren)
            {
                // A child the app collapsed stays collapsed; the panel itself only hides.
                if (child.Visibility == Visibility.Collapsed)
                    continue;

                // Half a pixel of tolerance absorbs layout rounding.
                double h = child.DesiredSize.Height;

                // Once one child has failed to fit, every later child is cut too, even a smaller
                // one. This keeps the visible children contiguous from the top.
                if (!overflowed && y + h <= finalSize.Height + 0.5)
                {
                    child.Arrange(new Rect(0, y, finalSize.Width, h));
                    // Set back to Visible because an earlier arrange may have hidden this child.
                    child.Visibility = Visibility.Visible;
                    y += h;
                }
                else
                {
                    overflowed = true;
                    // StackPanel arranges children past its bounds; here they are cut.
                    child.Arrange(new Rect(0, 0, 0, 0));
                    child.Visibility = Visibility.Hidden;
                }
            }

            return finalSize;
        }
    }
}
