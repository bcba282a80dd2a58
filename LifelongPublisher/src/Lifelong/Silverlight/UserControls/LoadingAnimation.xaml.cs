using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lifelong.Silverlight.UserControls
{
    /// <summary>
    /// A spinning ring with a line of text under it, shown while something loads.
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }

        public string DisplayText
        {
            get { return DisplayTextBlock.Text; }
            set { DisplayTextBlock.Text = value; }
        }

        /// <summary>
        /// Frames the animation in a white box, so it stands out over the content under it.
        /// </summary>
        public void SetBorder()
        {
            LayoutBorder.Background = Brushes.White;
            LayoutBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 58, 127, 180));
            LayoutBorder.BorderThickness = new Thickness(1);
        }
    }
}
