// Stand-in for Telerik RadControls for WPF: the ribbon buttons (RadRibbonButton, RadRibbonToggleButton, RadRibbonRadioButton),
// WPF buttons that show their Text and take a ribbon size.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// How much room a ribbon button takes in its group.
    /// </summary>
    public enum ButtonSize
    {
        Small,
        Medium,
        Large
    }

    public class RadRibbonButton : Button
    {
        /// <summary>
        /// The caption; it becomes the Content while no other content was given.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(RadRibbonButton), new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size", typeof(ButtonSize), typeof(RadRibbonButton), new PropertyMetadata(ButtonSize.Medium, OnSizeChanged));

        public RadRibbonButton()
        {
            Initialize(this);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        internal static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ContentControl)d;
            if (control.Content == null || Equals(control.Content, e.OldValue))
            {
                control.Content = e.NewValue;
            }
        }

        internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ApplySize((Control)d, (ButtonSize)e.NewValue);
        }

        /// <summary>
        /// Spacing and the default (medium) size of a new ribbon button.
        /// </summary>
        internal static void Initialize(Control control)
        {
            control.Margin = new Thickness(1);
            control.Padding = new Thickness(4, 1, 4, 1);
            ApplySize(control, ButtonSize.Medium);
        }

        /// <summary>
        /// Large buttons fill the group's height; medium and small ones stack three to a column.
        /// </summary>
        internal static void ApplySize(Control control, ButtonSize size)
        {
            // Size sets only minimum sizes and content alignment in this stub; the library's
            // ribbon buttons also use it to choose between their SmallImage and LargeImage and
            // whether the text is shown.
            control.MinHeight = size == ButtonSize.Large ? 66 : 20;
            control.MinWidth = size == ButtonSize.Large ? 48 : (size == ButtonSize.Medium ? 40 : 0);
            control.VerticalContentAlignment = size == ButtonSize.Large ? VerticalAlignment.Bottom : VerticalAlignment.Center;
        }
    }

    public class RadRibbonToggleButton : RadToggleButton
    {
        public static readonly DependencyProperty TextProperty = RadRibbonButton.TextProperty.AddOwner(
            typeof(RadRibbonToggleButton), new PropertyMetadata(null, RadRibbonButton.OnTextChanged));

        public static readonly DependencyProperty SizeProperty = RadRibbonButton.SizeProperty.AddOwner(
            typeof(RadRibbonToggleButton), new PropertyMetadata(ButtonSize.Medium, RadRibbonButton.OnSizeChanged));

        public RadRibbonToggleButton()
        {
            RadRibbonButton.Initialize(this);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
    }

    public class RadRibbonRadioButton : RadioButton
    {
        public static readonly DependencyProperty TextProperty = RadRibbonButton.TextProperty.AddOwner(
            typeof(RadRibbonRadioButton), new PropertyMetadata(null, RadRibbonButton.OnTextChanged));

        public static readonly DependencyProperty SizeProperty = RadRibbonButton.SizeProperty.AddOwner(
            typeof(RadRibbonRadioButton), new PropertyMetadata(ButtonSize.Medium, RadRibbonButton.OnSizeChanged));

        public RadRibbonRadioButton()
        {
            RadRibbonButton.Initialize(this);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
    }
}
