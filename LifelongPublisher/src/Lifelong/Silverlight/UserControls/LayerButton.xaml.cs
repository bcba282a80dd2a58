/*
 * Shows one layer entry in a layer list. Its label is the bound LayerItem's name, and it is
 * highlighted when that layer's canvas control is the first item of the designer's current
 * selection. Clicking selects that control on the canvas.
 */
using System.Linq;
using System.Windows;
using Lifelong.Silverlight.Designer;
using System.Windows.Controls;
using System.Windows.Media;


namespace Lifelong.Silverlight.UserControls
{
    public partial class LayerButton : UserControl
    {
        public LayerButton()
        {
            InitializeComponent();
            Loaded += LayerButton_Loaded;
        }
       
        void LayerButton_Loaded(object sender, RoutedEventArgs e)
        {
            LayerItem _li = DataContext as LayerItem;

            if (_li != null)
            {
                LayerTextBlock.Text = _li.LayerName;
            }


            // Only the first selected item is compared, and the background stays white when
            // nothing is selected.
            if (DesignerCanvas.CurrentSelection.Count == 0)
            {
                LayerGrid.Background = new SolidColorBrush(Colors.White);
                return;
            }

            LayerGrid.Background = _li != null && DesignerCanvas.CurrentSelection[0].ID == _li.CanvasItemControl.ID
                                                 ? new SolidColorBrush(Color.FromArgb(255, 167, 205, 240))
                                                 : new SolidColorBrush(Colors.White);

        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LayerItem _li = DataContext as LayerItem;

            // The DataContext must be a LayerItem here, or this line throws.
            _li.CanvasItemControl.Select(true);
        }

        private void LayerToggleButton_Checked(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
