using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Opens the layer list of the current page canvas. Only one list is open at a time; while it
    /// is open it is the designer's ToolBox.
    /// </summary>
    public class LayerCommand : LifelongCommand
    {
        public LayerCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (UIHelper.Designer.ToolBox == null)
            {
                ImageToolbox toolbox = new ImageToolbox();
                toolbox.Owner = UIHelper.MainWindow;
                toolbox.Height = 400;
                toolbox.Width = 250;
                toolbox.Topmost = true;
                UIHelper.Designer.ToolBox = toolbox;
                toolbox.Show();
                toolbox.DoLayers();
                UIHelper.LifelongCommands.StateChanged();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && DesignerCanvas.CurrentDesigner != null && UIHelper.Designer.ToolBox == null;
        }
    }
}
