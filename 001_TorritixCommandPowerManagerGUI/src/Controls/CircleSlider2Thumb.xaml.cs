/*
 * A circular slider with two draggable thumbs. Their positions are the Thumb1Rotation and
 * Thumb2Rotation angles in degrees, and a highlight element is clipped to the wedge between them.
 * Each thumb's DragStarted handler stores the dial center, the starting mouse vector and that
 * thumb's angle in fields the two thumbs share. Its DragDelta handler then sets the rotation to
 * that base plus the signed angle swept since the start. A rotation change, the Loaded event and
 * becoming visible all lead to RedrawHighlight, which rebuilds the highlight's clip from the
 * thumbs' current on-screen positions.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Torritix.CommandPowerManager.GUI.Controls
{
    /// <summary>
    /// Interaction logic for CircleSlider2Thumb.xaml
    /// </summary>
    public partial class CircleSlider2Thumb : UserControl
    {
        #region Dependency properties

        // Using a DependencyProperty as the backing store for TrackBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TrackBrushProperty = DependencyProperty.Register("TrackBrush", typeof(Brush), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata((Brush)new SolidColorBrush(Color.FromRgb(0, 0, 0)), FrameworkPropertyMetadataOptions.AffectsRender));

        // Using a DependencyProperty as the backing store for SelectionRangeBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectionRangeBrushProperty = DependencyProperty.Register("SelectionRangeBrush", typeof(Brush), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata((Brush)new SolidColorBrush(Color.FromRgb(204, 204, 204)), FrameworkPropertyMetadataOptions.AffectsRender));


        // Using a DependencyProperty as the backing store for Thumb1Image.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Thumb1ImageProperty = DependencyProperty.Register("Thumb1Image", typeof(Geometry), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata((Geometry)null, FrameworkPropertyMetadataOptions.AffectsRender));

        // Using a DependencyProperty as the backing store for Thumb2Image.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Thumb2ImageProperty = DependencyProperty.Register("Thumb2Image", typeof(Geometry), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata((Geometry)null, FrameworkPropertyMetadataOptions.AffectsRender));

        // Using a DependencyProperty as the backing store for Thumb1ToolTip.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Thumb1ToolTipProperty = DependencyProperty.Register("Thumb1ToolTip", typeof(string), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata(""));

        // Using a DependencyProperty as the backing store for Thumb2ToolTip.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Thumb2ToolTipProperty = DependencyProperty.Register("Thumb2ToolTip", typeof(string), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Both rotation properties call OnThumbChanged on every change, so bound values also move
        /// the highlight. There is no coercion, so any value set from outside is stored as given.
        /// </summary>
        public static readonly DependencyProperty Thumb1RotationProperty = DependencyProperty.Register("Thumb1Rotation", typeof(double), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnThumbChanged)));

        public static readonly DependencyProperty Thumb2RotationProperty = DependencyProperty.Register("Thumb2Rotation", typeof(double), typeof(CircleSlider2Thumb), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnThumbChanged)));

        #endregion
        #region Fields
        /// <summary>
        /// The dragged thumb's rotation at drag start. Each DragDelta adds to this fixed base
        /// rather than to the last value, so whole-degree rounding never accumulates across mouse
        /// moves.
        /// </summary>
        private double _initialAngle;
        /// <summary>
        /// Points from the dial center to the mouse at drag start, in root coordinates; every
        /// DragDelta measures its angle against it.
        /// </summary>
        private Vector _startVector;
        /// <summary>
        /// The dial center in root coordinates, stored at drag start and reused by every DragDelta
        /// of that drag.
        /// </summary>
        private Point _centerPoint;
        #endregion
        public CircleSlider2Thumb()
        {
            InitializeComponent();
            
            this.Background = Brushes.Transparent; // background is required for the control to be the source of mouse events.

            this.Loaded += new System.Windows.RoutedEventHandler(this.CircleSlider_Loaded);
            // Redraws on becoming visible so the highlight matches rotations that changed while
            // the control was hidden.
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.CircleSlider2Thumb_IsVisibleChanged);
        }

        private void CircleSlider2Thumb_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // UpdateLayout runs first so the positions TranslatePoint reads in RedrawHighlight come
            // from the newly visible layout.
            if ((bool)e.NewValue)
            {
                UpdateLayout();
                RedrawHighlight();
            }
        }

        void CircleSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Draws the first highlight once the control is loaded and its thumbs have been
            // placed.
            RedrawHighlight();
        }
        #region properties
        public Brush TrackBrush
        {
            get { return (Brush)GetValue(TrackBrushProperty); }
            set { SetValue(TrackBrushProperty, value); }
        }
        public Brush SelectionRangeBrush
        {
            get { return (Brush)GetValue(SelectionRangeBrushProperty); }
            set { SetValue(SelectionRangeBrushProperty, value); }
        }
        public Geometry Thumb1Image
        {
            get { return (Geometry)GetValue(Thumb1ImageProperty); }
            set { SetValue(Thumb1ImageProperty, value); }
        }
        public Geometry Thumb2Image
        {
            get { return (Geometry)GetValue(Thumb2ImageProperty); }
            set { SetValue(Thumb2ImageProperty, value); }
        }
        public string Thumb1ToolTip
        {
            get { return (string)GetValue(Thumb1ToolTipProperty); }
            set { SetValue(Thumb1ToolTipProperty, value); }
        }
        public string Thumb2ToolTip
        {
            get { return (string)GetValue(Thumb2ToolTipProperty); }
            set { SetValue(Thumb2ToolTipProperty, value); }
        }
        public double Thumb1Rotation
        {
            get { return (double)GetValue(Thumb1RotationProperty); }
            set { SetValue(Thumb1RotationProperty, value); }
        }
        public double Thumb2Rotation
        {
            get { return (double)GetValue(Thumb2RotationProperty); }
            set { SetValue(Thumb2RotationProperty, value); }
        }
        #endregion
        private static void OnThumbChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CircleSlider2Thumb codeBehind = obj as CircleSlider2Thumb;
            if (codeBehind != null)
            {
                // The redraw is queued on the dispatcher at DataBind priority instead of running
                // inside the property callback, so it happens after the change has finished
                // applying. Each change queues its own redraw.
                codeBehind.Dispatcher.BeginInvoke((Action)(() => { codeBehind.RedrawHighlight(); }), System.Windows.Threading.DispatcherPriority.DataBind);
            }
        }


        /// <summary>
        /// Builds a wedge that starts at (100,100), goes out to thumb 1, then runs clockwise along
        /// a radius-100 arc to thumb 2. Used as a Clip, the figure closes itself back to the start,
        /// so only the part of highlight between the two thumbs stays visible.
        /// </summary>
        private void RedrawHighlight()
        {
            // calculate the position of the thumb centers in the canvas coordinate space
            Point pos1 = thumb1.TranslatePoint(new Point(16, 0), root);
            // TranslatePoint applies the transforms between each thumb and root, so the same local
            // point (16, 0) lands at a different place on the circle for each thumb's rotation.
            Point pos2 = thumb2.TranslatePoint(new Point(16, 0), root);

            // create highlight
            LineSegment line = new LineSegment(pos1, false);
            // The radius of 100 matches the start point (100,100), so the wedge edge and the arc
            // describe one circle 200 units across in root coordinates.
            ArcSegment arc1 = new ArcSegment(pos2, new Size(100, 100), 0, ((Thumb2Rotation - Thumb1Rotation) % 360 + 360) % 360 > 180, SweepDirection.Clockwise, false);

            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point(100, 100);
            figure.Segments.Add(line);
            figure.Segments.Add(arc1);
            PathGeometry geom = new PathGeometry();
            geom.Figures.Add(figure);
            // Each redraw replaces the previous clip with a new geometry; highlight itself is not
            // rebuilt.
            highlight.Clip = geom;
        }


        private void Thumb1_DragStarted(object sender, DragStartedEventArgs e)
        {
            // get the canvas coordinates of the thumb's center
            Canvas canvas = VisualTreeHelper.GetParent((VisualTreeHelper.GetParent(sender as DependencyObject) as Grid)) as Canvas;
            // The drag fields are set only when the thumb's grandparent is a Canvas. Otherwise
            // they keep the values from the previous drag.
            if (canvas != null)
            {
                // The dial center is the Canvas's RenderTransformOrigin scaled by its Width and
                // Height, then mapped into root coordinates. For example, origin (0.5,0.5) on a
                // 200x200 canvas gives (100,100) before mapping.
                Point orig = new Point(canvas.Width * canvas.RenderTransformOrigin.X, canvas.Height * canvas.RenderTransformOrigin.Y);
                _centerPoint = canvas.TranslatePoint(orig, root);

                // get the starting mouse vector
                Point mousePos = Mouse.GetPosition(root);
                _startVector = Point.Subtract(mousePos, _centerPoint);

                // save original angle
                _initialAngle = Thumb1Rotation;
            }
        }

        private void Thumb1_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Vector newPos = Point.Subtract(Mouse.GetPosition(root), _centerPoint);
            // AngleBetween gives the signed angle in degrees from the start vector to the current
            // one, between -180 and 180. It is positive for clockwise motion on screen, where y
            // grows downward.
            double angle = Vector.AngleBetween(_startVector, newPos);

            // Rounding moves the rotation in whole degrees. A positive sweep wraps with modulo, so
            // start 350 plus 20 gives 10. A negative sweep adds 360 and wraps the same way, so
            // start 10 minus 30 gives 340 and start 200 minus 10 gives 190.
            if (angle >= 0)
            {
                Thumb1Rotation = (_initialAngle + Math.Round(angle,0)) % 360;
            }
            else
            {
                Thumb1Rotation = (_initialAngle + Math.Round(angle,0) + 360) % 360;
            }
        }

        /// <summary>
        /// Works like Thumb1_DragStarted but saves Thumb2Rotation, overwriting the drag fields the
        /// two thumbs share.
        /// </summary>
        private void Thumb2_DragStarted(object sender, DragStartedEventArgs e)
        {
            // get the canvas coordinates of the thumb's center
            Canvas canvas = VisualTreeHelper.GetParent((VisualTreeHelper.GetParent(sender as DependencyObject) as Grid)) as Canvas;
            if (canvas != null)
            {
                Point orig = new Point(canvas.Width * canvas.RenderTransformOrigin.X, canvas.Height * canvas.RenderTransformOrigin.Y);
                _centerPoint = canvas.TranslatePoint(orig, root);

                // get the starting mouse vector
                Point mousePos = Mouse.GetPosition(root);
                _startVector = Point.Subtract(mousePos, _centerPoint);

                // save original angle
                _initialAngle = Thumb2Rotation;
            }
        }

        /// <summary>
        /// Mirrors Thumb1_DragDelta for Thumb2Rotation; every assignment goes through
        /// OnThumbChanged and queues a highlight redraw.
        /// </summary>
        private void Thumb2_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Vector newPos = Point.Subtract(Mouse.GetPosition(root), _centerPoint);
            double angle = Vector.AngleBetween(_startVector, newPos);

            // Uses the same wrapping as thumb 1, so start 5 minus 15 gives 350 and start 355 plus
            // 10 gives 5.
            if (angle >= 0)
            {
                Thumb2Rotation = (_initialAngle + Math.Round(angle, 0)) % 360;
            }
            else
            {
                Thumb2Rotation = (_initialAngle + Math.Round(angle, 0) + 360) % 360;
            }
        }
    }

}
