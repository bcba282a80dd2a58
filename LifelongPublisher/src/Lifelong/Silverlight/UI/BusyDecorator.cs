/*
 * Overlays its content with a half-transparent white veil holding a "Please wait..." animation.
 * The IsBusyIndicatorShowing dependency property switches the decorator between visible and
 * collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lifelong.Silverlight.UserControls;

namespace Lifelong.Silverlight.UI
{
    /// <summary>
    /// Covers what lies under it with a veil and a loading animation while IsBusyIndicatorShowing
    /// is true, so nothing can be clicked; hidden otherwise.
    /// </summary>
    public class BusyDecorator : Decorator
    {
        /// <summary>
        /// The default of false matches the Collapsed visibility that the constructor sets.
        /// </summary>
        public static readonly DependencyProperty IsBusyIndicatorShowingProperty =
            DependencyProperty.Register("IsBusyIndicatorShowing", typeof(bool), typeof(BusyDecorator),
                new FrameworkPropertyMetadata(false, OnIsBusyIndicatorShowingChanged));

        public bool IsBusyIndicatorShowing
        {
            get { return (bool)GetValue(IsBusyIndicatorShowingProperty); }
            set { SetValue(IsBusyIndicatorShowingProperty, value); }
        }

        public BusyDecorator()
        {
            LoadingAnimation animation = new LoadingAnimation() { DisplayText = "Please wait...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            animation.SetBorder();
            // Alpha 0x80 out of 0xFF makes the white about half transparent, so the content stays
            // faintly visible underneath.
            Grid veil = new Grid() { Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)) };
            veil.Children.Add(animation);
            Child = veil;
            // Needed because the change callback does not run for the default value; without this
            // line the veil would show at start.
            Visibility = Visibility.Collapsed;
        }

        private static void OnIsBusyIndicatorShowingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BusyDecorator)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
