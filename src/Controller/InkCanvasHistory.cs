using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;

namespace RaltaRo.Controller
{
    // gives the InkCanvas a plain undo/redo history. Strokes come from
    // StrokesChanged; everything that is not strokes - dragging, resizing,
    // adding and removing elements, property edits - is recorded by hand and
    // put back by setting the properties it touched.
    internal class InkCanvasHistory
    {
        // One gesture, in the order its changes were made: applying the list in
        // reverse puts things back as they were before it.
        private readonly System.Collections.Generic.List<System.Collections.Generic.List<InkCanvasHistory.IChange>> undo;
        // Undone steps, most recent last. Redoing pops the last one, which is the
        // step undone most recently.
        private readonly System.Collections.Generic.List<System.Collections.Generic.List<InkCanvasHistory.IChange>> redo;
        // The gesture in progress, which includes anything made while it has the
        // mouse captured. Null outside one.
        private System.Collections.Generic.List<InkCanvasHistory.IChange> openStep;
        /// <summary>
        /// True while Undo or Redo applies a step. The property, stroke and element changes made
        /// then are not recorded as new edits.
        /// </summary>
        private bool replaying;

        /// <summary>
        /// The selected strokes' points and elements' bounds, taken when a move or resize starts.
        /// RecordTransform pairs them with the values afterwards and then empties both lists.
        /// </summary>
        private System.Collections.Generic.List<System.ValueTuple<System.Windows.Ink.Stroke, System.Windows.Input.StylusPointCollection>> strokesBeforeTransform;
        private System.Collections.Generic.List<System.ValueTuple<System.Windows.UIElement, InkCanvasHistory.ElementBounds>> elementsBeforeTransform;

        public InkCanvasHistory(InkCanvas ink)
        {
            this.undo = new System.Collections.Generic.List<System.Collections.Generic.List<IChange>>();
            this.redo = new System.Collections.Generic.List<System.Collections.Generic.List<IChange>>();
            this.strokesBeforeTransform = new System.Collections.Generic.List<(Stroke, StylusPointCollection)>();
            this.elementsBeforeTransform = new System.Collections.Generic.List<(UIElement, ElementBounds)>();
            this.ink = ink;
            // Listens to the canvas's current stroke collection. When that collection is replaced,
            // the handler moves to the new one and the history is dropped, because its steps refer
            // to strokes no longer shown.
            ink.Strokes.StrokesChanged += this.Strokes_StrokesChanged;
            ink.StrokesReplaced += delegate (object s, InkCanvasStrokesReplacedEventArgs e)
            {
                e.PreviousStrokes.StrokesChanged -= this.Strokes_StrokesChanged;
                e.NewStrokes.StrokesChanged += this.Strokes_StrokesChanged;
                this.Clear();
            };

            // A press opens a step, and a release or lost capture closes it, so a whole stroke or
            // drag undoes at once. Closing a step that is already closed does nothing, so a
            // release followed by lost capture is harmless.
            ink.PreviewMouseDown += delegate (object s, MouseButtonEventArgs e) { this.BeginStep(); };
            ink.PreviewStylusDown += delegate (object s, StylusDownEventArgs e) { this.BeginStep(); };
            ink.PreviewMouseUp += delegate (object s, MouseButtonEventArgs e) { this.EndStep(); };
            ink.PreviewStylusUp += delegate (object s, StylusEventArgs e) { this.EndStep(); };
            ink.LostMouseCapture += delegate (object o, MouseEventArgs e) { this.EndStep(); };
            // Moving and Resizing fire before the change, Moved and Resized after it. The first
            // snapshots the selection and the second records the difference.
            ink.SelectionMoving += delegate (object s, InkCanvasSelectionEditingEventArgs e) { this.RememberSelection(); };
            ink.SelectionResizing += delegate (object s, InkCanvasSelectionEditingEventArgs e) { this.RememberSelection(); };
            ink.SelectionMoved += delegate (object s, EventArgs e) { this.RecordTransform(); };
            ink.SelectionResized += delegate (object s, EventArgs e) { this.RecordTransform(); };
        }

        private readonly InkCanvas ink;
        public bool CanUndo
        {
            get
            {
                if (undo.Count > 0) return true;
                // A gesture in progress that has already changed something counts too.
                return (this.openStep != null ? this.openStep.Count : 0) > 0;
            }
        }
        public bool CanRedo
        {
            get { return redo.Count > 0; }
        }

        // A loaded note is not an edit, so it starts with nothing to undo.
        public void Clear()
        {
            undo.Clear();
            redo.Clear();
            openStep = null;
        }

        // Runs an edit the user did not make, as one undo step. <see cref="BeginStep"/> does nothing
        // while a gesture is open, so an edit made from a mouse handler joins that gesture's step;
        // with none open one is started and ended here.
        public void RunAsOneStep(Action action)
        {
            bool ownStep = openStep == null;
            BeginStep();
            try { action(); }
            finally { if (ownStep) EndStep(); }
        }

        // Records an element that has just been added.
        public void ElementAdded(UIElement element)
        {
            // The index is read after the insert, so redo puts the element back at the same
            // position.
            this.Record(new InkCanvasHistory.ElementChange
            {
                Element = element,
                Index = ink.Children.IndexOf(element),
                WasAdded = true
            });
        }

        // Records an element that is still there, before it goes.
        public void ElementRemoving(UIElement element)
        {
            // Must be called while the element is still a child. Afterwards IndexOf gives -1, and
            // Insert would clamp that to the front.
            this.Record(new InkCanvasHistory.ElementChange
            {
                Element = element,
                Index = ink.Children.IndexOf(element),
                WasAdded = false
            });
        }

        // Sets a dependency property and records what it was, so the edit can be undone. Ones put
        // back by undo/redo are not recorded again.
        public void SetProperty(DependencyObject target, DependencyProperty property, object value)
        {
            // ReadLocalValue gives UnsetValue when no local value was set. PropertyChange then
            // clears the property on undo rather than setting it.
            object before = target.ReadLocalValue(property);
            target.SetValue(property, value);
            // The value is still set while replaying. Only the recording is skipped.
            if (replaying) return;

            // A run of the same property, with no gesture open, continues the previous
            // step instead of starting a new one, so holding a shortcut down is one undo.
            if (openStep == null && undo.Count > 0 && undo[undo.Count - 1].Count == 1 &&
                undo[undo.Count - 1][0] is InkCanvasHistory.PropertyChange &&
                ((InkCanvasHistory.PropertyChange)undo[undo.Count - 1][0]).Target == target &&
                ((InkCanvasHistory.PropertyChange)undo[undo.Count - 1][0]).Property == property)
            {
                ((InkCanvasHistory.PropertyChange)undo[undo.Count - 1][0]).After = value;
                // Before keeps the value from the run's first edit, so one undo goes back past the
                // whole run. This path skips Record, so redo is emptied here instead.
                redo.Clear();
                return;
            }

            Record(new InkCanvasHistory.PropertyChange { Target = target, Property = property, Before = before, After = value });
        }

        // Changes the strokes' drawing attributes through modify and records them before and after,
        // as one change.
        public void SetStrokeAttributes(System.Collections.Generic.IEnumerable<Stroke> strokes, Action<DrawingAttributes> modify)
        {
            var step = new StrokeAttributesChange();
            foreach (var stroke in strokes)
            {
                // Both sides are clones, and the stroke gets a further clone. Later edits to the
                // stroke's attributes cannot alter what is stored for undo or redo.
                var before = stroke.DrawingAttributes.Clone();
                var after = before.Clone();
                modify(after);
                stroke.DrawingAttributes = after.Clone();
                step.Strokes.Add((stroke, before, after));
            }
            // An empty set of strokes records nothing, so no empty undo step appears.
            if (step.Strokes.Count > 0) Record(step);
        }

        public void Undo()
        {
            // Closes a gesture that is still open, so its changes are the first ones undone.
            EndStep();
            if (undo.Count == 0) return;
            var step = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);
            Replay(() =>
            {
                for (int i = step.Count - 1; i >= 0; i--) step[i].Undo(ink);
            });
            // The step moves to redo as a whole. Undo followed by Redo leaves both lists as they
            // were.
            redo.Add(step);
        }

        public void Redo()
        {
            EndStep();
            if (redo.Count == 0) return;
            var step = redo[redo.Count - 1];
            redo.RemoveAt(redo.Count - 1);
            Replay(() =>
            {
                // Redo applies the changes in recorded order, the reverse of Undo.
                foreach (var change in step) change.Redo(ink);
            });
            undo.Add(step);
        }

        private void BeginStep()
        {
            // A press that raises both stylus and mouse down events still opens only one step.
            if (openStep == null)
                openStep = new System.Collections.Generic.List<IChange>();
        }

        private void EndStep()
        {
            if (openStep == null) return;
            // A step with no changes, such as a click that drew nothing, is dropped rather than
            // becoming an undo that does nothing.
            if (openStep.Count > 0) undo.Add(openStep);
            openStep = null;
        }

        private void Replay(Action action)
        {
            // Strokes dragged out of a selection stay selected afterwards, so
            // putting them back has to let go of them as well.
            if (ink.EditingMode == InkCanvasEditingMode.Select)
            {
                ink.Select(new System.Windows.Ink.StrokeCollection());
            }

            // Reset in finally, so a change that throws cannot leave recording switched off for
            // good.
            replaying = true;
            try
            {
                action();
            }
            finally
            {
                replaying = false;
            }
        }

        private void Record(InkCanvasHistory.IChange change)
        {
            if (replaying) return;
            // Any new edit makes the undone steps unreachable.
            redo.Clear();
            if (openStep != null)
            {
                openStep.Add(change);
                return;
            }

            // With no gesture open, each change is its own step.
            undo.Add(new System.Collections.Generic.List<IChange>() { change });
        }

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            if (replaying) return;

            // Stroke changes that follow one another within a gesture are folded into one change.
            InkCanvasHistory.StrokesChange strokesChange = null;
            // Only the step's last change is reused. Any other change in between starts a new
            // StrokesChange, which keeps the order right when the step is applied in reverse.
            if (openStep != null && openStep.Count > 0)
            {
                strokesChange = openStep[openStep.Count - 1] as InkCanvasHistory.StrokesChange;
            }
            if (strokesChange == null)
            {
                strokesChange = new InkCanvasHistory.StrokesChange();
                // Recorded while still empty and filled in below. The step holds this same object.
                Record(strokesChange);
            }
            else
            {
                // Reusing the change skips Record, so redo has to be emptied here.
                redo.Clear();
            }

            foreach (Stroke removed in e.Removed)
            {
                // A stroke both added and removed within the gesture leaves no trace. Undo then
                // does not try to remove a stroke that is gone, and redo does not add it back.
                if (strokesChange.Added.Contains(removed))
                {
                    strokesChange.Added.Remove(removed);
                }
                else
                {
                    strokesChange.Removed.Add(removed);
                }
            }

            foreach (Stroke added in e.Added)
            {
                strokesChange.Added.Add(added);
            }
        }

        private void RememberSelection()
        {
            strokesBeforeTransform = new System.Collections.Generic.List<System.ValueTuple<System.Windows.Ink.Stroke, System.Windows.Input.StylusPointCollection>>();
            foreach (Stroke stroke in ink.GetSelectedStrokes())
            {
                // The points are cloned so the move cannot change the copy kept here.
                strokesBeforeTransform.Add((stroke, stroke.StylusPoints.Clone()));
            }

            elementsBeforeTransform = new System.Collections.Generic.List<System.ValueTuple<System.Windows.UIElement, InkCanvasHistory.ElementBounds>>();
            foreach (UIElement element in ink.GetSelectedElements())
            {
                elementsBeforeTransform.Add((element, InkCanvasHistory.ElementBounds.Of(element)));
            }
        }

        // Runs after the drag or resize has finished, so the strokes and elements already hold their new coordinates.
        private void RecordTransform()
        {
            var change = new InkCanvasHistory.TransformChange();
            foreach (var (stroke, pointsBefore) in strokesBeforeTransform)
                change.Strokes.Add((stroke, pointsBefore, stroke.StylusPoints.Clone()));

            foreach (var (element, boundsBefore) in elementsBeforeTransform)
                change.Elements.Add((element, boundsBefore, InkCanvasHistory.ElementBounds.Of(element)));

            // Emptied so that a Moved or Resized without a fresh snapshot records nothing.
            strokesBeforeTransform = new System.Collections.Generic.List<System.ValueTuple<System.Windows.Ink.Stroke, System.Windows.Input.StylusPointCollection>>();
            elementsBeforeTransform = new System.Collections.Generic.List<System.ValueTuple<System.Windows.UIElement, InkCanvasHistory.ElementBounds>>();
            if (change.Strokes.Count > 0 || change.Elements.Count > 0)
                Record(change);
        }

        // Where an element on the canvas has been put, and how large it is.
        private class ElementBounds
        {
            /// <summary>
            /// Left, Top, Width and Height are NaN when unset. An element that is not a
            /// FrameworkElement gets NaN for its size, and ApplyTo never touches its size.
            /// </summary>
            public static ElementBounds Of(UIElement element)
            {
                var framework = element as FrameworkElement;
                return new ElementBounds
                {
                    Left = InkCanvas.GetLeft(element),
                    Top = InkCanvas.GetTop(element),
                    Width = framework != null ? framework.Width : double.NaN,
                    Height = framework != null ? framework.Height : double.NaN
                };
            }

            public double Left;
            public double Top;
            public double Width;
            public double Height;

            public void ApplyTo(UIElement element)
            {
                InkCanvas.SetLeft(element, Left);
                InkCanvas.SetTop(element, Top);
                if (element is FrameworkElement framework)
                {
                    // Writing NaN back restores automatic sizing.
                    framework.Width = Width;
                    framework.Height = Height;
                }
            }
        }

        // One edit, and how to take it back out and put it in again.
        private interface IChange
        {
            void Undo(InkCanvas ink);
            void Redo(InkCanvas ink);
        }

        /// <summary>
        /// Undo takes out what was added and puts back what was removed. Redo does the reverse.
        /// </summary>
        private class StrokesChange : IChange
        {
            // Strokes the change added and strokes it removed.
            public StrokeCollection Added { get; } = new StrokeCollection();
            public StrokeCollection Removed { get; } = new StrokeCollection();

            public void Undo(InkCanvas ink)
            {
                RemoveExisting(ink.Strokes, Added);
                AddMissing(ink.Strokes, Removed);
            }

            public void Redo(InkCanvas ink)
            {
                RemoveExisting(ink.Strokes, Removed);
                AddMissing(ink.Strokes, Added);
            }
        }

        /// <summary>
        /// Membership is checked, so applying a change whose strokes are already gone or already
        /// present does nothing.
        /// </summary>
        private static void RemoveExisting(StrokeCollection target, StrokeCollection strokes)
        {
            foreach (var stroke in strokes)
            {
                if (target.Contains(stroke)) target.Remove(stroke);
            }
        }

        private static void AddMissing(StrokeCollection target, StrokeCollection strokes)
        {
            foreach (var stroke in strokes)
            {
                if (!target.Contains(stroke)) target.Add(stroke);
            }
        }

        private class ElementChange : IChange
        {
            public UIElement Element { get; set; }
            public int Index { get; set; }
            public bool WasAdded { get; set; }

            public void Undo(InkCanvas ink)
            {
                if (WasAdded) Remove(ink);
                else Insert(ink);
            }

            public void Redo(InkCanvas ink)
            {
                if (WasAdded) Insert(ink);
                else Remove(ink);
            }

            private void Insert(InkCanvas ink)
            {
                if (!ink.Children.Contains(Element))
                {
                    // Clamped because the canvas may hold fewer children than when the change was
                    // recorded, or the index may be -1.
                    ink.Children.Insert(Math.Clamp(Index, 0, ink.Children.Count), Element);
                }
            }

            private void Remove(InkCanvas ink)
            {
                ink.Children.Remove(Element);
            }
        }

        // Strokes' points and elements' bounds, before and after the selection was dragged or resized.
        private class TransformChange : IChange
        {
            public void Undo(InkCanvas ink)
            {
                // Cloned so the stored points never become the stroke's live collection, and the
                // step can be undone and redone repeatedly.
                foreach (var (stroke, before, after) in Strokes) stroke.StylusPoints = before.Clone();
                foreach (var (element, before, after) in Elements) before.ApplyTo(element);
            }

            public void Redo(InkCanvas ink)
            {
                foreach (var (stroke, before, after) in Strokes) stroke.StylusPoints = after.Clone();
                foreach (var (element, before, after) in Elements) after.ApplyTo(element);
            }

            public System.Collections.Generic.List<(Stroke Stroke, StylusPointCollection Before, StylusPointCollection After)> Strokes { get; } = new System.Collections.Generic.List<(Stroke, StylusPointCollection, StylusPointCollection)>();

            public System.Collections.Generic.List<(UIElement Element, InkCanvasHistory.ElementBounds Before, InkCanvasHistory.ElementBounds After)> Elements { get; } = new System.Collections.Generic.List<(UIElement, InkCanvasHistory.ElementBounds, InkCanvasHistory.ElementBounds)>();
        }

        private class PropertyChange : IChange
        {
            public void Undo(InkCanvas ink) { Apply(Before); }
            public void Redo(InkCanvas ink) { Apply(After); }

            private void Apply(object value)
            {
                // UnsetValue stands for "no local value", so clearing lets the style or default
                // value apply again.
                if (value == DependencyProperty.UnsetValue)
                    Target.ClearValue(Property);
                else
                    Target.SetValue(Property, value);
            }
            public DependencyObject Target { get; set; }
            public DependencyProperty Property { get; set; }
            public object Before { get; set; }
            public object After { get; set; }
        }

        private class StrokeAttributesChange : IChange
        {
            // Each edit is a new attributes object, so undoing is putting the other back.
            public void Undo(InkCanvas ink)
            {
                foreach (var (stroke, before, after) in Strokes) stroke.DrawingAttributes = before.Clone();
            }

            public void Redo(InkCanvas ink)
            {
                foreach (var (stroke, before, after) in Strokes) stroke.DrawingAttributes = after.Clone();
            }

            public System.Collections.Generic.List<(Stroke Stroke, DrawingAttributes Before, DrawingAttributes After)> Strokes { get; } = new System.Collections.Generic.List<(Stroke, DrawingAttributes, DrawingAttributes)>();
        }
    }
}
