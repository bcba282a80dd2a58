/*
 * Opens a modeless, topmost properties window owned by the main window, but only when something is
 * selected and UIHelper records no properties window.
 */
using System.Windows;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PropertiesCommand : LifelongCommand
    {
        public PropertiesCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Show returns at once, so this method finishes while the window stays open. Owner
            // makes it close and minimize along with the main window.
            if (UIHelper.PropertiesControl == null)
            {
                var propertiesControl = new LifelongWpf.UserControls.PropertiesControl();
                propertiesControl.Owner = UIHelper.MainWindow;
                propertiesControl.Height = 285;
                propertiesControl.Width = 300;
                propertiesControl.Topmost = true;
                propertiesControl.Show();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return DesignerCanvas.CurrentSelection.Count > 0 && UIHelper.PropertiesControl == null;
        }



    }
}
