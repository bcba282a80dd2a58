/*
 * Binds menu, ribbon, button and color-picker controls to overridable command hooks. Each
 * constructor stores the control in CommandButton and subscribes a private handler that forwards
 * the control's event to OnExecuted, OnSelectionChanged or OnColorSelectionChanged, passing
 * CommandButton as sender. Subclasses override these hooks and OnCanCommandExecute.
 * LifelongCommands walks its members, writes each result into IsEnabled, then redraws the page
 * preview. Dispose removes the subscription by testing the stored control's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using LifelongWpf.UserControls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class LifelongCommand : IDisposable
    {
        /// <summary>
        /// Null when the parameterless constructor is used, or when the menu-item constructor
        /// receives null.
        /// </summary>
        public Control CommandButton;

        public LifelongCommand()
        {
        }

        public LifelongCommand(Telerik.Windows.Controls.RadMenuItem CommandButton)
        {
            this.CommandButton = CommandButton;
            // Only this constructor tolerates a null control; the other constructors subscribe
            // directly and need a non-null one.
            if (CommandButton != null)
                CommandButton.Click += CommandButton_Click;
        }

        private void CommandButton_Click(object sender, RadRoutedEventArgs e)
        {
            // The event args are dropped and null is passed, so OnExecuted overrides must not read
            // e.
            OnExecuted(CommandButton, null);
        }

        public LifelongCommand(Telerik.Windows.Controls.RadRibbonComboBox CommandButton)
        {
            this.CommandButton = CommandButton;
            CommandButton.SelectionChanged += CommandButton_SelectionChanged;
        }

        private void CommandButton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionChanged(CommandButton, e);
        }

        public LifelongCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton)
        {
            this.CommandButton = CommandButton;
            CommandButton.Click += CommandButton_Click;
        }

        public LifelongCommand(Telerik.Windows.Controls.RadRibbonSplitButton CommandButton)
        {
            this.CommandButton = CommandButton;
            CommandButton.Click += CommandButton_Click;
        }

        private void CommandButton_Click(object sender, RoutedEventArgs e)
        {
            OnExecuted(CommandButton, null);
        }

        public LifelongCommand(LifelongWpf.UserControls.ColorPickerUC ColorPickerControl)
        {
            this.CommandButton = ColorPickerControl;
            ColorPickerControl.OnSelectedColorChanged += ColorPickerControl_OnSelectedColorChanged;
        }

        private void ColorPickerControl_OnSelectedColorChanged(object sender, RoutedEventArgs e)
        {
            OnColorSelectionChanged(CommandButton, null);
        }

        public virtual void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        public virtual bool OnCanCommandExecute(object sender)
        {
            // The default is disabled, so a subclass that does not override this is greyed out
            // after each StateChanged.
            return false;
        }

        public virtual void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public virtual void OnColorSelectionChanged(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }



        public virtual void Dispose()
        {
            if (CommandButton == null)
            {
                return;
            }

            // The branches test the runtime type in order, and only the first matching branch
            // runs.
            if (CommandButton is RadMenuItem)
            {
                var btn = CommandButton as RadMenuItem;
                if (btn != null) btn.Click -= CommandButton_Click;
            }
            else if (CommandButton is RadRibbonComboBox)
            {
                var btn = CommandButton as RadRibbonComboBox;
                if (btn != null) btn.SelectionChanged -= CommandButton_SelectionChanged;
            }
            else if (CommandButton is System.Windows.Controls.Primitives.ButtonBase)
            {
                var btn = CommandButton as System.Windows.Controls.Primitives.ButtonBase;
                if (btn != null) btn.Click -= CommandButton_Click;
            }
            else if (CommandButton is RadRibbonSplitButton)
            {
                var btn = CommandButton as RadRibbonSplitButton;
                if (btn != null) btn.Click -= CommandButton_Click;
            }
            
            else if (CommandButton is ColorPickerUC)
            {
                var btn = CommandButton as ColorPickerUC;
                if (btn != null) btn.OnSelectedColorChanged -= ColorPickerControl_OnSelectedColorChanged;
            }
        }
    }

    /// <summary>
    /// Command collection; the instance reached through UIHelper.LifelongCommands is refreshed by
    /// many commands after they execute.
    /// </summary>
    public class LifelongCommands : List<LifelongCommand>
    {

        public LifelongCommands()
        {

        }

        public void StateChanged()
        {
            
            // Overrides run inside this foreach, so they must not add or remove list entries,
            // which would throw InvalidOperationException.
            foreach (LifelongCommand lc in this)
            {
                if (lc.CommandButton != null)
                {
                    lc.CommandButton.IsEnabled = lc.OnCanCommandExecute(lc.CommandButton);
                }
                else
                {
                    // A command without a control is still asked, so side effects of its
                    // OnCanCommandExecute still run; the result is discarded.
                    lc.OnCanCommandExecute(lc.CommandButton);
                }
            }
            // The preview is redrawn only when a designer with a loaded page exists, and only
            // after every enabled state is set.
            if (UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null && UIHelper.Designer.CurrentDesignerControl.UIPage != null)
            {
                UIHelper.Designer.SetCurrentPagePreview();
            }
        }
    }


}
