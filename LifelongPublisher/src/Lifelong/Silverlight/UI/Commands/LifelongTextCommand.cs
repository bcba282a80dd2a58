/*
 * Base class for ribbon commands that act on a RichTextEditor. Each constructor passes its control
 * to the matching LifelongCommand constructor and keeps the editor in Editor, which the derived
 * text commands read and change.
 */
using System.Windows.Controls;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class LifelongTextCommand : LifelongCommand
    {
        internal RichTextEditor Editor;
         
        public LifelongTextCommand(RadRibbonComboBox ComboBox, RichTextEditor Editor)
            : base(ComboBox)
        {
            this.Editor = Editor;
        }
        public LifelongTextCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor) : base(CommandButton)
        {
            this.Editor = Editor;
        }
        public LifelongTextCommand(RadRibbonSplitButton CommandButton, RichTextEditor Editor) : base(CommandButton)
        {
            this.Editor = Editor;
        }
        

        
    }
}
