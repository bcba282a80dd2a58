using Adastra.RichEditorLibrary;
using Lifelong.BusinessTier;

using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LifelongWpf.UserControls;


namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Opens the shadow settings dialog, then rebuilds any shadow already shown with the new
    /// settings.
    /// </summary>
    public class DropShadowSettingsCommand : LifelongTextCommand
    {
        public MediaItem MediaItem;

        public DropShadowSettingsCommand(ButtonBase CommandButton, RichTextEditor Editor, MediaItem MediaItem)
            : base(CommandButton, Editor)
        {
            this.MediaItem = MediaItem;
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            
            
            ShadowSettings ss = new ShadowSettings();
            ss.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ss.ResizeMode = ResizeMode.NoResize;
            ss.ShowDialog();

            // ShowDialog blocks, so this runs after the dialog closes. The type match is exact,
            // and only a shadow that is already on is rebuilt, on the control that shows it: the
            // editor itself on the page, its text box in the text editor window.
            foreach (LifelongCommand lc in TextEdit.TextCommandList)
            {
                if (lc.GetType() == typeof(DropShadowCommand))
                {
                    if (Editor.BitmapEffect != null)
                    {
                        (lc as DropShadowCommand).AddBitmapEffectOnDesignerEditor();
                    }
                    else if (Editor.RichTextBox.BitmapEffect != null)
                    {
                        (lc as DropShadowCommand).AddBitmapEffect();
                    }
                }
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return true;
        }
    }
}
