/*
 * Shows a titled colour swatch. A mouse click opens a modal ColorPickerDialog seeded with the
 * current colour, and an accepted choice repaints the swatch and bubbles OnSelectedColorChanged to
 * ancestor elements. Disabling the control fades it to low opacity rather than hiding it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Samples.CustomControls;
using System.Windows.Media;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for ColorPickerUC.xaml
    /// </summary>
    public partial class ColorPickerUC : UserControl
    {
        #region Properties

        private ColorPickerDialog dlg;

        public string TitleText
        {
            get { return Title.Text; }
            set { Title.Text = value; }
        }
        private Color _selectedColor;
        /// <summary>
        /// Setting this repaints the RectColor swatch with a new brush but raises no event, so only
        /// a choice made in the dialog raises OnSelectedColorChanged.
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return this._selectedColor; }
            set
            {
                this._selectedColor = value;
                RectColor.Fill = new SolidColorBrush(_selectedColor);
            }
        }
        #endregion

        public ColorPickerUC()
        {
            InitializeComponent();
            // Starts white so the swatch has a fill before the user picks anything.
            SelectedColor = Colors.White;
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ColorPickerUC_IsEnabledChanged);
        }

        void ColorPickerUC_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEnabled)
                this.Opacity = 1;
            else
                this.Opacity = 0.1;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            dlg = new ColorPickerDialog();
            dlg.StartingColor = this.SelectedColor;
            // ShowDialog returns a nullable bool and only an explicit true counts as acceptance,
            // so cancelling or closing the dialog keeps the old colour and raises nothing.
            bool? b = dlg.ShowDialog();
            if (b.HasValue && b.Value)
            {
                this.SelectedColor = dlg.SelectedColor;
                this.RaiseEvent(new RoutedEventArgs(OnSelectedColorChangedEvent, this));
            }
            // Marking the preview event handled stops the matching MouseUp from being raised for
            // elements inside the control.
            e.Handled = true;
        }

        public static readonly RoutedEvent OnSelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("OnSelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPickerUC));

        public event RoutedEventHandler OnSelectedColorChanged
        {
            add { AddHandler(OnSelectedColorChangedEvent, value); }
            remove { RemoveHandler(OnSelectedColorChangedEvent, value); }
        }

       
    }
}
