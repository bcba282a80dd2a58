/*
 * Toggles a drop shadow on the text being edited and records it on the canvas item. OnExecuted
 * checks whether the target already has a BitmapEffect. If it does, the shadow is cleared and
 * ActionText is emptied. If not, one of the two Add methods builds a DropShaddowTask from the
 * current customer's shadow settings, applies its effect and stores the task's text in ActionText.
 * DropShadowSettingsCommand calls the Add methods directly to rebuild an active shadow after the
 * settings change.
 */
using Adastra.RichEditorLibrary;
using Lifelong.BusinessTier;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lifelong.Silverlight.PaintTasks;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;


namespace Lifelong.Silverlight.UI.Commands
{
    public class DropShadowCommand : LifelongTextCommand
    {
        public CanvasItem CanvasItem;
        /// <summary>
        /// Selects the control that carries the shadow: the RichTextEditor itself when true, its
        /// inner RichTextBox when false.
        /// </summary>
        bool isOnDesignerEditor = false;

        public DropShadowCommand(ButtonBase CommandButton, RichTextEditor Editor, CanvasItem CanvasItem)
            : base(CommandButton, Editor)
        {
            this.CanvasItem = CanvasItem;
        }
        /// <summary>
        /// Choosing this constructor puts the command in designer-editor mode.
        /// </summary>
        public DropShadowCommand(ButtonBase CommandButton, RichTextEditor Editor, CanvasItem CanvasItem, bool onDesignerEditor)
            : base(CommandButton, Editor)
        {
            this.CanvasItem = CanvasItem;
            isOnDesignerEditor = true;
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (isOnDesignerEditor)
            {
                if (Editor.BitmapEffect != null)
                {
                    TextCanvasItemControl.SetShadow(Editor, null);
                    CanvasItem.ActionText = string.Empty;
                }
                else
                {
                    AddBitmapEffectOnDesignerEditor();
                }
            }
            else
            {
                if (Editor.RichTextBox.BitmapEffect != null)
                {
                    TextCanvasItemControl.SetShadow(Editor.RichTextBox, null);
                    CanvasItem.ActionText = string.Empty;
                }
                else
                {
                    AddBitmapEffect();
                }
            }

            // The item is saved after both branches, so adding and removing a shadow are both
            // persisted.
            CanvasItem.Save();
            if (!UIHelper.EditTextMediaInWindow)
                Editor.RichTextBox.Focus();
        }

        public void AddBitmapEffect()
        {


            DropShaddowTask dst = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);


            TextCanvasItemControl.SetShadow(Editor.RichTextBox, dst.DropShadowEffect);
            CanvasItem.ActionText = dst.ToString();


        }

        public void AddBitmapEffectOnDesignerEditor()
        {
            DropShaddowTask dst = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);


            TextCanvasItemControl.SetShadow(Editor, dst.DropShadowEffect);
            CanvasItem.ActionText = dst.ToString();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            // Without a canvas item the command is disabled. Otherwise the toggle button is
            // checked exactly when the target control has an effect, so it matches what OnExecuted
            // will toggle.
            if (CanvasItem == null)
                return false;

            (CommandButton as RadToggleButton).IsChecked = isOnDesignerEditor ? Editor.BitmapEffect != null : Editor.RichTextBox.BitmapEffect != null;
            return true;
        }
    }
}
