/*
 * Re-docks every child of a DockPanel between two Dock values, depending on whether the watched
 * width or height is above Threshold. Three paths set the docks. The SizeChanged handler acts only
 * when a resize crosses the threshold. The three property-changed callbacks re-evaluate the
 * current actual size at once through ApplyDock. OnVisualChildrenChanged docks a newly added child
 * to match the current state. All of them take the above/below pair from GetDocks, so
 * DefaultOrientation alone decides whether Left or Top counts as above.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Controls
{
    /// <summary>
    /// Selects which dimension of the panel is compared against the threshold.
    /// </summary>
    public enum TriggerPropertyType
    {
        /// <summary>
        /// Compare the panel width
        /// </summary>
        Width,

        /// <summary>
        /// Compare the panel height
        /// </summary>
        Height
    }

    /// <summary>
    /// Dock panel that re-docks all of its children when the watched dimension
    /// crosses the threshold.
    /// </summary>
    public class SizeReactivePanel : DockPanel
    {
        /// <summary>
        /// Defaults to 0, so once the panel has any positive watched size, the children use the
        /// above dock.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register(
            "Threshold",
            typeof(double),
            typeof(SizeReactivePanel),
            new FrameworkPropertyMetadata(
                0d,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                OnThresholdChanged));

        public static readonly DependencyProperty TriggerProperty = DependencyProperty.Register(
            "Trigger",
            typeof(TriggerPropertyType),
            typeof(SizeReactivePanel),
            new FrameworkPropertyMetadata(
                TriggerPropertyType.Width,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                OnTriggerChanged));

        /// <summary>
        /// The Vertical default maps to Left above the threshold and to Top at or below it, through
        /// GetDocks.
        /// </summary>
        public static readonly DependencyProperty DefaultOrientationProperty = DependencyProperty.Register(
            "DefaultOrientation",
            typeof(Orientation),
            typeof(SizeReactivePanel),
            new FrameworkPropertyMetadata(
                Orientation.Vertical,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                OnDefaultOrientationChanged));

        public SizeReactivePanel()
        {
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Size at which the children switch their docking
        /// </summary>
        public double Threshold
        {
            get { return (double)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        /// <summary>
        /// Dimension compared against the threshold
        /// </summary>
        public TriggerPropertyType Trigger
        {
            get { return (TriggerPropertyType)GetValue(TriggerProperty); }
            set { SetValue(TriggerProperty, value); }
        }

        /// <summary>
        /// Orientation that decides which dock is used above and below the threshold
        /// </summary>
        public Orientation DefaultOrientation
        {
            get { return (Orientation)GetValue(DefaultOrientationProperty); }
            set { SetValue(DefaultOrientationProperty, value); }
        }

        /// <summary>
        /// This handler acts only on a crossing. With Threshold 500 and Width watched, a resize
        /// from 400 to 600 docks all children Left under the Vertical default, while a resize from
        /// 600 to 700 changes nothing. A Dock set on a child between crossings therefore survives
        /// later resizes.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double previousSize;
            double newSize;
            if (Trigger == TriggerPropertyType.Height)
            {
                previousSize = e.PreviousSize.Height;
                newSize = e.NewSize.Height;
            }
            else
            {
                previousSize = e.PreviousSize.Width;
                newSize = e.NewSize.Width;
            }

            Dock aboveDock;
            Dock belowDock;
            GetDocks(DefaultOrientation, out aboveDock, out belowDock);

            // A size equal to Threshold counts as below, matching the strict > used by ApplyDock
            // and OnVisualChildrenChanged. A resize from 600 to exactly 500 switches to the below
            // dock.
            if (newSize > Threshold && previousSize <= Threshold)
            {
                SetChildrenDock(aboveDock);
            }
            else if (newSize <= Threshold && previousSize > Threshold)
            {
                SetChildrenDock(belowDock);
            }
        }

        private static void OnThresholdChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SizeReactivePanel panel = obj as SizeReactivePanel;
            if (panel != null)
            {
                // Unlike the resize handler, this does not wait for a crossing: every child is
                // re-docked right away from the current actual size.
                panel.ApplyDock(panel.GetTriggerSize(panel.Trigger), (double)e.NewValue, panel.DefaultOrientation);
            }
        }

        private static void OnTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SizeReactivePanel panel = obj as SizeReactivePanel;
            if (panel != null)
            {
                // The new trigger is passed in, so the size of the newly selected dimension is the
                // one compared.
                panel.ApplyDock(panel.GetTriggerSize((TriggerPropertyType)e.NewValue), panel.Threshold, panel.DefaultOrientation);
            }
        }

        private static void OnDefaultOrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SizeReactivePanel panel = obj as SizeReactivePanel;
            if (panel != null)
            {
                panel.ApplyDock(panel.GetTriggerSize(panel.Trigger), panel.Threshold, (Orientation)e.NewValue);
            }
        }

        /// <summary>
        /// visualAdded is null when a child is only removed, so removals leave the remaining docks
        /// as they are. An added child gets its dock here, and the other children are not touched.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            UIElement element = visualAdded as UIElement;
            if (element == null)
            {
                return;
            }

            Dock aboveDock;
            Dock belowDock;
            GetDocks(DefaultOrientation, out aboveDock, out belowDock);

            // Before the first layout, ActualWidth and ActualHeight are 0. With the default
            // Threshold of 0, a child added then gets the below dock, because 0 > 0 is false.
            if (GetTriggerSize(Trigger) > Threshold)
            {
                element.SetValue(DockProperty, aboveDock);
                return;
            }
            element.SetValue(DockProperty, belowDock);
        }

        private double GetTriggerSize(TriggerPropertyType trigger)
        {
            return trigger == TriggerPropertyType.Height ? ActualHeight : ActualWidth;
        }

        private void ApplyDock(double size, double threshold, Orientation orientation)
        {
            Dock aboveDock;
            Dock belowDock;
            GetDocks(orientation, out aboveDock, out belowDock);

            SetChildrenDock(size > threshold ? aboveDock : belowDock);
        }

        /// <summary>
        /// Horizontal gives Top above and Left below, and Vertical gives the reverse, so the two
        /// docks are always swapped between the orientations.
        /// </summary>
        private static void GetDocks(Orientation orientation, out Dock aboveDock, out Dock belowDock)
        {
            if (orientation == Orientation.Horizontal)
            {
                aboveDock = Dock.Top;
                belowDock = Dock.Left;
            }
            else
            {
                aboveDock = Dock.Left;
                belowDock = Dock.Top;
            }
        }

        private void SetChildrenDock(Dock dock)
        {
            // Overwrites whatever Dock each child had, including one set in markup.
            foreach (UIElement child in Children)
            {
                child.SetValue(DockProperty, dock);
            }
        }
    }
}
