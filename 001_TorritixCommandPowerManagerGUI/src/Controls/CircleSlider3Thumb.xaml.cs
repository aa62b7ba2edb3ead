/*
 * A circular slider with three draggable thumbs for the peak-shift day: Thumb1Rotation (on
 * battery), Thumb2Rotation (on power, no charge) and Thumb3Rotation (on power with charge), in
 * degrees with 0 at the top. Built like CircleSlider2Thumb: a drag adds the signed angle swept
 * around the dial centre since the drag started to the thumb's starting rotation, and every
 * rotation change redraws the two highlights, clipped to the wedges thumb1-thumb2 and
 * thumb2-thumb3.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Torritix.CommandPowerManager.GUI.Controls
{
    public partial class CircleSlider3Thumb : UserControl
    {
        /// <summary>
        /// Brush defaults are black for the track, light grey for the first highlight and mid grey
        /// for the second; each default brush is one object shared by every slider that does not
        /// set its own.
        /// </summary>
        public static readonly DependencyProperty TrackBrushProperty = DependencyProperty.Register("TrackBrush", typeof(Brush), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0))));
        public static readonly DependencyProperty SelectionRangeBrushProperty = DependencyProperty.Register("SelectionRangeBrush", typeof(Brush), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(204, 204, 204))));
        public static readonly DependencyProperty SelectionRange2BrushProperty = DependencyProperty.Register("SelectionRange2Brush", typeof(Brush), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(128, 128, 128))));
        /// <summary>
        /// Images and tooltips have no default and stay null until they are set.
        /// </summary>
        public static readonly DependencyProperty Thumb1ImageProperty = DependencyProperty.Register("Thumb1Image", typeof(Geometry), typeof(CircleSlider3Thumb));
        public static readonly DependencyProperty Thumb2ImageProperty = DependencyProperty.Register("Thumb2Image", typeof(Geometry), typeof(CircleSlider3Thumb));
        public static readonly DependencyProperty Thumb3ImageProperty = DependencyProperty.Register("Thumb3Image", typeof(Geometry), typeof(CircleSlider3Thumb));
        public static readonly DependencyProperty Thumb1ToolTipProperty = DependencyProperty.Register("Thumb1ToolTip", typeof(string), typeof(CircleSlider3Thumb));
        public static readonly DependencyProperty Thumb2ToolTipProperty = DependencyProperty.Register("Thumb2ToolTip", typeof(string), typeof(CircleSlider3Thumb));
        public static readonly DependencyProperty Thumb3ToolTipProperty = DependencyProperty.Register("Thumb3ToolTip", typeof(string), typeof(CircleSlider3Thumb));
        /// <summary>
        /// Rotations are in degrees. A drag stores 0 to 359, but a value set from outside is stored
        /// as given. Each change queues a redraw of both highlights.
        /// </summary>
        public static readonly DependencyProperty Thumb1RotationProperty = DependencyProperty.Register("Thumb1Rotation", typeof(double), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(0.0, OnThumbChanged));
        public static readonly DependencyProperty Thumb2RotationProperty = DependencyProperty.Register("Thumb2Rotation", typeof(double), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(0.0, OnThumbChanged));
        public static readonly DependencyProperty Thumb3RotationProperty = DependencyProperty.Register("Thumb3Rotation", typeof(double), typeof(CircleSlider3Thumb), new FrameworkPropertyMetadata(0.0, OnThumbChanged));

        /// <summary>
        /// The dial centre in root coordinates: root is 200x200 and every thumb canvas turns about
        /// its middle.
        /// </summary>
        private static readonly Point Center = new Point(100, 100);
        /// <summary>
        /// Both fields are set at DragStarted and read by every DragDelta of the same drag; one
        /// pair serves all three thumbs.
        /// </summary>
        private double _initialAngle;
        private Vector _startVector;

        public CircleSlider3Thumb()
        {
            InitializeComponent();
            // A transparent background, unlike none, lets the whole control take mouse input.
            Background = Brushes.Transparent;
            // The highlights depend on where the thumbs are laid out, so they are drawn once
            // loading has placed them.
            Loaded += (s, e) => RedrawHighlights();
            IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // UpdateLayout makes the thumb positions current before TranslatePoint reads
                    // them.
                    UpdateLayout();
                    RedrawHighlights();
                }
            };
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
        public Brush SelectionRange2Brush
        {
            get { return (Brush)GetValue(SelectionRange2BrushProperty); }
            set { SetValue(SelectionRange2BrushProperty, value); }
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
        public Geometry Thumb3Image
        {
            get { return (Geometry)GetValue(Thumb3ImageProperty); }
            set { SetValue(Thumb3ImageProperty, value); }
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
        public string Thumb3ToolTip
        {
            get { return (string)GetValue(Thumb3ToolTipProperty); }
            set { SetValue(Thumb3ToolTipProperty, value); }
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
        public double Thumb3Rotation
        {
            get { return (double)GetValue(Thumb3RotationProperty); }
            set { SetValue(Thumb3RotationProperty, value); }
        }
        #endregion

        private static void OnThumbChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Queued like CircleSlider2Thumb, so the redraw sees the turned canvases.
            CircleSlider3Thumb slider = (CircleSlider3Thumb)obj;
            // Setting all three rotations in a row queues three redraws, and each of them reads
            // all the current values.
            slider.Dispatcher.BeginInvoke((Action)slider.RedrawHighlights, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        private void RedrawHighlights()
        {
            // Each highlight is clipped to the wedge between two neighbouring thumbs; the sweep
            // passed in is the raw difference, and Wedge folds it.
            highlight1.Clip = Wedge(thumb1, thumb2, Thumb2Rotation - Thumb1Rotation);
            highlight2.Clip = Wedge(thumb2, thumb3, Thumb3Rotation - Thumb2Rotation);
        }

        /// <summary>
        /// The wedge from the centre to the first thumb, then clockwise along the circle to the
        /// second; the arc is the large one when the clockwise sweep passes 180 degrees.
        /// </summary>
        private Geometry Wedge(Thumb from, Thumb to, double sweep)
        {
            PathFigure figure = new PathFigure { StartPoint = Center };
            // The point (16, 0) of each thumb, translated into root coordinates, is where the edge
            // line ends and where the arc starts and ends, so the wedge follows the thumbs as they
            // are drawn, not the property values.
            figure.Segments.Add(new LineSegment(from.TranslatePoint(new Point(16, 0), root), false));
            // Radius 100 matches the centre at (100, 100). The double modulo folds any sweep into
            // 0 to 359 before the large-arc test: Thumb1 at 300 and Thumb2 at 60 give -240, folded
            // to 120, a small arc; a difference of 200 gives a large one.
            figure.Segments.Add(new ArcSegment(to.TranslatePoint(new Point(16, 0), root), new Size(100, 100), 0, (sweep % 360 + 360) % 360 > 180, SweepDirection.Clockwise, false));
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        private DependencyProperty RotationOf(object thumb)
        {
            // Any sender other than thumb1 or thumb2 maps to Thumb3Rotation.
            return thumb == thumb1 ? Thumb1RotationProperty : thumb == thumb2 ? Thumb2RotationProperty : Thumb3RotationProperty;
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The start vector runs from the dial centre to the mouse in root coordinates, the
            // same frame that DragDelta measures in.
            _startVector = Point.Subtract(Mouse.GetPosition(root), Center);
            // The rotation is read once at the start, so each delta adds the whole sweep to it
            // instead of adding up steps from event to event.
            _initialAngle = (double)GetValue(RotationOf(sender));
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Signed degrees swept since the drag started, clockwise positive, kept in 0..359.
            double angle = Vector.AngleBetween(_startVector, Point.Subtract(Mouse.GetPosition(root), Center));
            // Vector.AngleBetween gives -180 to 180 degrees, so a sweep past half a turn reads as
            // its negative complement, which is the same position modulo 360. The sweep is rounded
            // to whole degrees, and the added 360 keeps the dividend non-negative for rotations in
            // 0 to 359: a start of 10 and a sweep of -30 give (10 - 30 + 360) % 360 = 340, and a
            // start of 350 and a sweep of 20 give 10.
            SetValue(RotationOf(sender), (_initialAngle + Math.Round(angle, 0) + 360) % 360);
        }
    }
}
