/*
 * Handles keyboard shortcuts and mouse-wheel gestures for the drawing editor page. Keys reads the
 * current key state through Keyboard.IsKeyDown rather than key events, so it acts only when it is
 * called, and it must be called repeatedly to notice presses and releases. It sends Ctrl and
 * Ctrl+Shift combinations to save, clear, export, recording, tool and popup actions, and rotates a
 * lone selected element with plus and minus. The allowSave, allowClear, allowExport, allowRecord,
 * allowLeft and allowRight flags carry state between calls, so each latched action fires once per
 * key press. The wheel handler zooms with Ctrl held, and otherwise resizes the ink canvas height,
 * or its width with Shift, without shrinking below its content. The two rotate buttons apply the
 * same 5-degree step.
 */
using NAudio.Wave;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Clipboard = System.Windows.Clipboard;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace RaltaRo
{
    /// <summary>
    /// Interaction logic for EditDrawing.xaml
    /// </summary>
    public partial class EditDrawing : Page
    {
        /// <summary>
        /// Every combination checks only the left-hand Ctrl, Shift, Win and Alt keys, so the
        /// right-hand modifiers neither trigger nor block a shortcut. Latched combinations clear
        /// their flag when they fire and set it again once the key is released. Unlatched ones
        /// (Ctrl+Shift+C, F, G and A, and Ctrl+1 to 4) run again on every call for as long as the
        /// keys are held.
        /// </summary>
        private void Keys()
        {
            if(Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.S) && allowSave)
            {
                // Clearing the latch before SaveButton means later calls made while S is still
                // held skip the save; the flag comes back only when S is up.
                allowSave = false;
                SaveButton();
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.W) && allowClear)
            {
                allowClear = false;
                Clear();
            }
            // No latch here, so OpenConfig runs on every call while Ctrl+Shift+C stays down.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.C))
            {
                OpenConfig();
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.F))
            {
                // The colour popup opens only while the pen tool is checked; with any other tool
                // Ctrl+Shift+F does nothing.
                if (pen_btn.IsChecked == true)
                {
                    color_popup.IsOpen = true;
                }
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.G))
            {
                shapes_popup.IsOpen = true;
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.E) && allowExport)
            {
                allowExport = false;
                Export();
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.A))
            {
                AddLink();
            }
            // Ctrl+Shift+R toggles recording, using the button's checked state as the current
            // recording state and keeping the button in step with the call made.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.R) && allowRecord)
            {
                // A null IsChecked does not equal false, so an indeterminate button takes the stop
                // branch.
                if (Recorder_Btn.IsChecked == false)
                {
                    Recorder_Btn.IsChecked = true;
                    StartRecording();
                }
                else
                {
                    Recorder_Btn.IsChecked = false;
                    StopRecording();
                }
                allowRecord = false;
            }
            // Unlike the save, clear and export latches, the record latch comes back only when
            // Ctrl, Shift and R are all released. Releasing and pressing R again while Ctrl+Shift
            // stay held therefore does not toggle recording a second time.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyUp(Key.R) && !allowRecord)
            {
                allowRecord = true;
            }
            // This latch resets on S alone, whatever the modifiers, so releasing S while still
            // holding Ctrl lets the next Ctrl+S save again.
            if (Keyboard.IsKeyUp(Key.S) && !allowSave)
            {
                allowSave = true;
            }
            if (Keyboard.IsKeyUp(Key.W) && !allowClear)
            {
                allowClear = true;
            }
            if (Keyboard.IsKeyUp(Key.E) && !allowExport)
            {
                allowExport = true;
            }
            // Ctrl plus a digit on the top row or the numpad picks a tool, but only while
            // Utilities.isTabMenuOpen is false. There is no latch, so the tool method runs on
            // every call while the keys are held.
            if(Utilities.isTabMenuOpen == false && Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (Keyboard.IsKeyDown(Key.D1) || Keyboard.IsKeyDown(Key.NumPad1))
                {
                    Select();
                }
            }
            if (Utilities.isTabMenuOpen == false && Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (Keyboard.IsKeyDown(Key.D2) || Keyboard.IsKeyDown(Key.NumPad2))
                {
                    Pen();
                }
            }
            if (Utilities.isTabMenuOpen == false && Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (Keyboard.IsKeyDown(Key.D3) || Keyboard.IsKeyDown(Key.NumPad3))
                {
                    Erase();
                }
            }
            if (Utilities.isTabMenuOpen == false && Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (Keyboard.IsKeyDown(Key.D4) || Keyboard.IsKeyDown(Key.NumPad4))
                {
                    StrokeErase();
                }
            }
            // Plus and minus rotate only when exactly one element is selected and it does not have
            // focus. This keeps those keys from rotating a rich text box the user is typing in.
            // Strokes in the selection do not count toward the single element.
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0].IsFocused == false)
            {
                // val stays 0 when neither key is newly pressed. The element's transform is still
                // rebuilt below with an unchanged angle, which recentres the rotation on its
                // current Width and Height.
                int val = 0;
                // Plus wins when both keys are down. Example: on the first call with plus held,
                // val is 5 and allowRight goes false. Later calls while it is still held leave val
                // at 0, so one press rotates by exactly 5 degrees.
                if (Keyboard.IsKeyDown(Key.OemPlus) && allowRight)
                {
                    val = 5;
                    allowRight = false;
                }
                else if (Keyboard.IsKeyDown(Key.OemMinus) && allowLeft)
                {
                    val = -5;
                    allowLeft = false;
                }
                // The latches reset only inside this single-selection branch, and at most one
                // resets per call, with the plus latch checked first.
                if (Keyboard.IsKeyUp(Key.OemPlus) && !allowRight)
                {
                    allowRight = true;
                }
                else if (Keyboard.IsKeyUp(Key.OemMinus) && !allowLeft)
                {
                    allowLeft = true;
                }
                // Only RichTextBox, Image, Rectangle and Ellipse selections rotate. A selected
                // Grid, Line or any other element is left unchanged.
                if (ink.GetSelectedElements()[0] is System.Windows.Controls.RichTextBox)
                {
                    var textBox = ink.GetSelectedElements()[0] as System.Windows.Controls.RichTextBox;
                    if (textBox != null)
                    {
                        double angle = 0;
                        // The previous angle is kept only if the current RenderTransform is a
                        // RotateTransform. Any other transform, or none, counts as 0 degrees and
                        // is replaced. Example: an existing 30-degree rotation plus a plus press
                        // gives RotateTransform(35, Width/2, Height/2).
                        if ((textBox.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        // The centre comes from the explicit Width and Height properties, not the
                        // rendered size.
                        textBox.RenderTransform = new RotateTransform(angle + val, textBox.Width / 2, textBox.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is Image)
                {
                    var im = ink.GetSelectedElements()[0] as System.Windows.Controls.Image;
                    if (im != null)
                    {
                        double angle = 0;
                        if ((im.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        im.RenderTransform = new RotateTransform(angle + val, im.Width / 2, im.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Rectangle)
                {
                    var Rect = ink.GetSelectedElements()[0] as System.Windows.Shapes.Rectangle;
                    if (Rect != null)
                    {
                        double angle = 0;
                        if ((Rect.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Rect.RenderTransform = new RotateTransform(angle + val, Rect.Width / 2, Rect.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Ellipse)
                {
                    var Ellip = ink.GetSelectedElements()[0] as System.Windows.Shapes.Ellipse;
                    if (Ellip != null)
                    {
                        double angle = 0;
                        if ((Ellip.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Ellip.RenderTransform = new RotateTransform(angle + val, Ellip.Width / 2, Ellip.Height / 2);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the explicit Width as X and Height as Y for six element types, and (0,0) for any
        /// other type. An unset Width or Height comes back as NaN.
        /// </summary>
        Point GetUIElementSize(UIElement ui)
        {
            if(ui is RichTextBox)
            {
                var richTextBox = ui as RichTextBox;
                return new Point(richTextBox.Width, richTextBox.Height);
            }
            else if (ui is Grid)
            {
                var grid = ui as Grid;
                return new Point(grid.Width, grid.Height);
            }
            else if (ui is Ellipse)
            {
                var ellipse = ui as Ellipse;
                return new Point(ellipse.Width, ellipse.Height);
            }
            else if (ui is System.Windows.Shapes.Rectangle)
            {
                var rectangle = ui as System.Windows.Shapes.Rectangle;
                return new Point(rectangle.Width, rectangle.Height); 
            }
            else if (ui is System.Windows.Shapes.Line)
            {
                var line = ui as System.Windows.Shapes.Line;
                return new Point(line.Width, line.Height);
            }
            else if (ui is Image)
            {
                var image = ui as Image;
                return new Point(image.Width, image.Height);
            }
            // The (0,0) fallback never raises the content extent computed in ink_MouseWheel.
            return new Point();
        }
        /// <summary>
        /// Ctrl+wheel zooms through the S_Zoom slider. With no modifiers the wheel changes the
        /// canvas height, and with only Shift it changes the width. Other modifier mixes do
        /// nothing.
        /// </summary>
        private void ink_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                // Any non-positive Delta counts as zoom out. The step is 0.1 per wheel event,
                // whatever the Delta size, and the slider limits the result to its own range.
                if (e.Delta > 0)
                {
                    S_Zoom.Value += 0.1;
                }
                else
                {
                    S_Zoom.Value -= 0.1;
                }
            }
            else if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                // Here a positive Delta (wheel up) shrinks the canvas height and any other Delta
                // grows it, in steps of 10.
                if (e.Delta > 0)
                {
                    var elements = ink.Children;
                    StrokeCollection strokes = ink.Strokes;
                    // Only the Y fields are used. Starting them at 0 means content above the top
                    // edge cannot lower the extent below 0.
                    Point HighestUIElement = new Point(0, 0);
                    Point HighestStroke = new Point(0, 0);
                    Point HighestFinal = new Point(0, 0);
                    foreach (UIElement elem in elements)
                    {
                        // An element's bottom edge is its InkCanvas top plus its height. If either
                        // value is NaN, the comparison is false and that element is skipped.
                        if (HighestUIElement.Y < (InkCanvas.GetTop(elem) + GetUIElementSize(elem).Y))
                        {
                            HighestUIElement.Y = InkCanvas.GetTop(elem) + GetUIElementSize(elem).Y; ;
                        }
                    }
                    foreach(Stroke stroke in strokes)
                    {
                        // Finds the lowest stylus point of each stroke, then keeps the largest
                        // such Y across all strokes.
                        Point highest = new Point(0, 0);
                        foreach (var point in stroke.StylusPoints)
                        {
                            if(highest.Y < point.Y)
                            {
                                highest = (Point)point;
                            }
                        }
                        if(HighestStroke.Y < highest.Y)
                        {
                            HighestStroke.Y = highest.Y;
                        }
                    }
                    // The content's bottom edge is the larger of the element and stroke extents.
                    if(HighestUIElement.Y > (HighestStroke.Y))
                    {
                        HighestFinal.Y = HighestUIElement.Y;
                    }
                    else
                    {
                        HighestFinal.Y = HighestStroke.Y;
                    }
                    // The canvas shrinks only if the new height still reaches the content's bottom
                    // and is no smaller than the visible CanvasArea. Example: with a height of
                    // 800, content ending at 795 and CanvasArea at 600, 790 is too small and
                    // nothing changes. With content ending at 700, the height becomes 790.
                    if(ink.Height-10 >= HighestFinal.Y && ink.Height - 10 >= CanvasArea.ActualHeight)
                    {
                        ink.Height -= 10;
                    }
                }
                else
                {
                    // Growing has no upper bound; each wheel-down adds 10.
                    ink.Height += 10;
                }
                Console.WriteLine("TestHeight " +  ink.Height.ToString());
            }
            else if (!Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
            {
                Console.WriteLine("TestWidth " + ink.Width.ToString());
                if (e.Delta > 0)
                {
                    var elements = ink.Children;
                    StrokeCollection strokes = ink.Strokes;
                    Point HighestUIElement = new Point(0, 0);
                    Point HighestStroke = new Point(0, 0);
                    Point HighestFinal = new Point(0, 0);
                    // The element's right edge is InkCanvas.GetLeft plus its width. NaN values
                    // skip the element, as they do for heights.
                    foreach (UIElement elem in elements)
                    {
                        if (HighestUIElement.X < (InkCanvas.GetLeft(elem) + GetUIElementSize(elem).X))
                        {
                            HighestUIElement.X = InkCanvas.GetLeft(elem) + GetUIElementSize(elem).X;
                        }
                    }
                    foreach (Stroke stroke in strokes)
                    {
                        Point highest = new Point(0, 0);
                        foreach (var point in stroke.StylusPoints)
                        {
                            if (highest.X < point.X)
                            {
                                highest = (Point)point;
                            }
                        }
                        if (HighestStroke.X < highest.X)
                        {
                            HighestStroke.X = highest.X;
                        }
                    }
                    if (HighestUIElement.X > (HighestStroke.X))
                    {
                        HighestFinal.X = HighestUIElement.X;
                    }
                    else
                    {
                        HighestFinal.X = HighestStroke.X;
                    }
                    // Same guard as for height: the width must stay at or beyond the rightmost
                    // content and no narrower than CanvasArea's visible width.
                    if (ink.Width - 10 >= HighestFinal.X && ink.Width - 10 >= CanvasArea.ActualWidth)
                    {
                        ink.Width -= 10;
                    }
                }
                else
                {
                    ink.Width += 10;
                    // After widening, SV_1 scrolls to its right end.
                    SV_1.ScrollToRightEnd();
                }
            }
        }
        /// <summary>
        /// A button that drops the current ink canvas selection.
        /// </summary>
        private void ClearSelection_Btn_Click(object sender, RoutedEventArgs e)
        {
            ClearInkCanvasSelection();
        }
        void ClearInkCanvasSelection()
        {
            // Passing null for both strokes and elements leaves nothing selected.
            ink.Select(null, null);
        }
        /// <summary>
        /// One click rotates the lone selected unfocused element 5 degrees counter-clockwise, with
        /// the same type checks and centring as the minus key in Keys. No latch is needed because
        /// each click is a separate event.
        /// </summary>
        private void RotateLeft_Btn_Click(object sender, RoutedEventArgs e)
        {
            int val = -5;
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0].IsFocused == false)
            {
                if (ink.GetSelectedElements()[0] is System.Windows.Controls.RichTextBox)
                {
                    var textBox = ink.GetSelectedElements()[0] as System.Windows.Controls.RichTextBox;
                    if (textBox != null)
                    {
                        double angle = 0;
                        if((textBox.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        // The new transform replaces any non-rotation RenderTransform and
                        // recentres on the current Width and Height.
                        textBox.RenderTransform = new RotateTransform(angle + val, textBox.Width / 2, textBox.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is Image)
                {
                    var Imge = ink.GetSelectedElements()[0] as System.Windows.Controls.Image;
                    if (Imge != null)
                    {
                        double angle = 0;
                        if ((Imge.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Imge.RenderTransform = new RotateTransform(angle + val, Imge.Width / 2, Imge.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Rectangle)
                {
                    var Rect = ink.GetSelectedElements()[0] as System.Windows.Shapes.Rectangle;
                    if (Rect != null)
                    {
                        double angle = 0;
                        if ((Rect.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Rect.RenderTransform = new RotateTransform(angle + val, Rect.Width / 2, Rect.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Ellipse)
                {
                    var Ellip = ink.GetSelectedElements()[0] as System.Windows.Shapes.Ellipse;
                    if (Ellip != null)
                    {
                        double angle = 0;
                        if ((Ellip.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Ellip.RenderTransform = new RotateTransform(angle + val, Ellip.Width / 2, Ellip.Height / 2);
                    }
                }
            }
        }
        /// <summary>
        /// One click rotates the lone selected unfocused element 5 degrees clockwise, matching the
        /// plus key in Keys.
        /// </summary>
        private void RotateRight_Btn_Click(object sender, RoutedEventArgs e)
        {
            int val = 5;
            if (ink.GetSelectedElements().Count == 1 && ink.GetSelectedElements()[0].IsFocused == false)
            {
                if (ink.GetSelectedElements()[0] is System.Windows.Controls.RichTextBox)
                {
                    var textBox = ink.GetSelectedElements()[0] as System.Windows.Controls.RichTextBox;
                    if (textBox != null)
                    {
                        double angle = 0;
                        if ((textBox.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        // A previous angle of, say, 355 becomes 360. The angle is not wrapped, so
                        // repeated clicks keep adding 5 without limit.
                        textBox.RenderTransform = new RotateTransform(angle + val, textBox.Width / 2, textBox.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is Image)
                {
                    var Imge = ink.GetSelectedElements()[0] as System.Windows.Controls.Image;
                    if (Imge != null)
                    {
                        double angle = 0;
                        if ((Imge.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Imge.RenderTransform = new RotateTransform(angle + val, Imge.Width / 2, Imge.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Rectangle)
                {
                    var Rect = ink.GetSelectedElements()[0] as System.Windows.Shapes.Rectangle;
                    if (Rect != null)
                    {
                        double angle = 0;
                        if ((Rect.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Rect.RenderTransform = new RotateTransform(angle + val, Rect.Width / 2, Rect.Height / 2);
                    }
                }
                else if (ink.GetSelectedElements()[0] is System.Windows.Shapes.Ellipse)
                {
                    var Ellip = ink.GetSelectedElements()[0] as System.Windows.Shapes.Ellipse;
                    if (Ellip != null)
                    {
                        double angle = 0;
                        if ((Ellip.RenderTransform as RotateTransform) is RotateTransform rotation)
                        {
                            angle = rotation.Angle;
                        }
                        Ellip.RenderTransform = new RotateTransform(angle + val, Ellip.Width / 2, Ellip.Height / 2);
                    }
                }
            }
        }
    }
}
