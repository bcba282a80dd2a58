/*
 * Shows and hides a ribbon tab of text-formatting controls as the designer selection changes. The
 * work happens in the can-execute check, because the execute handler is empty. When exactly one
 * TextCanvasItemControl is selected and the shared TextEdit.TextCommandList is empty, the list is
 * filled with one command per ribbon control, each bound to the same RichTextEditor, and the tab
 * is shown. When the selection stops matching, those commands are disposed and cleared, the edited
 * text is written back and the tab is hidden. UIHelper.EditTextMediaInWindow picks the mode: one
 * edits the selected item's own editor in place, the other lays a private editor over the item on
 * the canvas and copies content in on load and back out on deselection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Adastra.RichEditorLibrary;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.PaintTasks;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UI.Commands;
using Telerik.Windows.Controls;
using LifelongWpf.UserControls;

namespace LifelongWpf.UI.Commands
{
	/// <summary>
	/// Keeps references to every ribbon control so that each selection cycle can build new commands
	/// bound to them.
	/// </summary>
	internal class ShowTextEditorToolsCommand : LifelongCommand
	{
		#region Constructors

		/// <summary>
		/// Editor that the text commands act on. The constructor creates a private one for the
		/// overlay mode. The in-window mode replaces it with the selected item's own editor and
		/// sets it to null after saving.
		/// </summary>
		private RichTextEditor richTB = null;
		private Telerik.Windows.Controls.RadRibbonTab _ribbonTab;
		private StackPanel _ribbonBarLayoutRoot;
		private Telerik.Windows.Controls.RadRibbonToggleButton BoldButton;
		private Telerik.Windows.Controls.RadRibbonToggleButton ItalicButton;
		private Telerik.Windows.Controls.RadRibbonToggleButton UnderlineButton;
		private Telerik.Windows.Controls.RadRibbonDropDownButton ColorDropDown;
		private Telerik.Windows.Controls.RadRibbonRadioButton CenterButton;
		private Telerik.Windows.Controls.RadRibbonRadioButton JustifyButton;
		private Telerik.Windows.Controls.RadRibbonRadioButton LeftButton;
		private Telerik.Windows.Controls.RadRibbonRadioButton RightButton;
		private Telerik.Windows.Controls.RadRibbonToggleButton ShadowButton;
		private Telerik.Windows.Controls.RadRibbonButton ShadowSettingsButton;
		private Telerik.Windows.Controls.RadRibbonComboBox FontComboBox;
		private Telerik.Windows.Controls.RadRibbonComboBox ComboFontSize;
		private Telerik.Windows.Controls.RadRibbonComboBox MarginComboBox;
		private Telerik.Windows.Controls.RadRibbonButton CopyButton;
		private Telerik.Windows.Controls.RadRibbonButton CutButton;
		private Telerik.Windows.Controls.RadRibbonButton SelectAllText;
		private Telerik.Windows.Controls.RadRibbonSplitButton PasteButton;


		/// <summary>
		/// Only stores the controls and builds the overlay grid here. No commands exist until a
		/// matching selection is seen in OnCanCommandExecute.
		/// </summary>
		public ShowTextEditorToolsCommand(
			StackPanel layoutRoot,
			Telerik.Windows.Controls.RadRibbonTab ribbonTab,
			Telerik.Windows.Controls.RadRibbonToggleButton boldButton,
			Telerik.Windows.Controls.RadRibbonToggleButton italicButton,
			Telerik.Windows.Controls.RadRibbonToggleButton underlineButton,
			Telerik.Windows.Controls.RadRibbonDropDownButton colorDropDown,
			Telerik.Windows.Controls.RadRibbonRadioButton centerButton,
			Telerik.Windows.Controls.RadRibbonRadioButton justifyButton,
			Telerik.Windows.Controls.RadRibbonRadioButton leftButton,
			Telerik.Windows.Controls.RadRibbonRadioButton rightButton,
			Telerik.Windows.Controls.RadRibbonToggleButton shadowButton,
			Telerik.Windows.Controls.RadRibbonButton shadowSettingsButton,
			Telerik.Windows.Controls.RadRibbonComboBox fontComboBox,
			Telerik.Windows.Controls.RadRibbonComboBox comboFontSize,
			Telerik.Windows.Controls.RadRibbonComboBox marginComboBox,
			Telerik.Windows.Controls.RadRibbonButton copyButton,
			Telerik.Windows.Controls.RadRibbonButton cutButton,
			Telerik.Windows.Controls.RadRibbonSplitButton pasteButton,
			Telerik.Windows.Controls.RadRibbonButton selectAllText)
			: base()
		{
			_ribbonBarLayoutRoot = layoutRoot;
			_ribbonTab = ribbonTab;
			BoldButton = boldButton;
			ItalicButton = italicButton;
			UnderlineButton = underlineButton;
			ColorDropDown = colorDropDown;
			CenterButton = centerButton;
			JustifyButton = justifyButton;
			LeftButton = leftButton;
			RightButton = rightButton;
			ShadowButton = shadowButton;
			ShadowSettingsButton = shadowSettingsButton;
			FontComboBox = fontComboBox;
			ComboFontSize = comboFontSize;
			MarginComboBox = marginComboBox;
			CopyButton = copyButton;
			CutButton = cutButton;
			PasteButton = pasteButton;
			SelectAllText = selectAllText;

			// The origin of 0.5,0.5 makes the angle copied from the canvas item rotate the overlay
			// about its centre, as the item itself appears, rather than about its top-left corner.
			richTBRotate = new System.Windows.Media.RotateTransform();
			gridTextEditor = new System.Windows.Controls.Grid();
			gridTextEditor.RenderTransformOrigin = new Point(0.5, 0.5);
			gridTextEditor.SetValue(System.Windows.UIElement.RenderTransformProperty, richTBRotate);
			richTB = new RichTextEditor();
			// Loaded copies the item's content into this editor, and it only does so while an
			// overlay session is active.
			richTB.Loaded += RichTB_Loaded;
			richTB.RichTextBox.SelectionChanged += RichTextBox_SelectionChanged;
			gridTextEditor.Children.Add(richTB);

		}
		/// <summary>
		/// Its Angle is kept equal to the edited item's Angle, both at setup and on every adorner
		/// update.
		/// </summary>
		private System.Windows.Media.RotateTransform richTBRotate;
		private System.Windows.Controls.Grid gridTextEditor;
		/// <summary>
		/// Item currently covered by the overlay editor. A null value means no overlay session is
		/// active, and Adorner_Updated and RichTB_Loaded then do nothing.
		/// </summary>
		private TextCanvasItemControl textCanvasItemControl = null;	
		#endregion Constructors

		/// <summary>
		/// Executing does nothing; setup and teardown of the ribbon are driven entirely by the
		/// can-execute check.
		/// </summary>
		public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

		public override bool OnCanCommandExecute(object sender)
		{
			if (UIHelper.EditTextMediaInWindow)
				return OnCanCommandExecuteV1(sender);
			else
				return OnCanCommandExecuteV2(sender);
		}
		private bool OnCanCommandExecuteV1(object sender)
		{
			// True only for a non-null selection of exactly one item that is a
			// TextCanvasItemControl. For example, two selected text items give false, and the
			// branch below tears the tab down.
			bool bConditionToExecute =
				 DesignerCanvas.CurrentSelection != null &&
				 DesignerCanvas.CurrentSelection.Count == 1 &&
				 DesignerCanvas.CurrentSelection[0] is TextCanvasItemControl
				 ;
			// Without a tab there is nothing to show or hide, so only the condition is reported
			// and no commands are built.
			if (_ribbonTab == null)
				return bConditionToExecute;
			// An empty command list marks "not yet set up". Later queries while the same item
			// stays selected fall through to the refocus branch instead of rebuilding.
			if (bConditionToExecute && TextEdit.TextCommandList.Count == 0)
			{
				TextCanvasItemControl tc = DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl;
				richTB = tc.RichTextBox;
				richTB.RichTextBox.IsReadOnly = false;
				richTB.IsHitTestVisible = true;
				// The handler saves the text and locks the editor again when focus leaves it.
				richTB.LostFocus += RichTB_LostFocus;
				richTB.RichTextBox.Focus();
				_ribbonTab.Visibility = Visibility.Visible;
				// Cleared first so repeated setups do not add each system font again.
				FontComboBox.Items.Clear();
				foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
				{
					FontComboBox.Items.Add(fontFamily.Source);
				}
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.BoldCommand(BoldButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.ItalicCommand(ItalicButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontUnderlineCommand(UnderlineButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontColorCommand(ColorDropDown, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CenterCommand(CenterButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.JustifyCommand(JustifyButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.LeftAlignCommand(LeftButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.RightAlignCommand(RightButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontFamilyCommand(FontComboBox, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontSizeCommand(ComboFontSize, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.MarginCommand(MarginComboBox, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CopyTextCommand(CopyButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CutTextCommand(CutButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.SelectTextCommand(SelectAllText, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.PasteTextCommand(PasteButton, richTB));
				// The shadow command also receives the selected CanvasItem, not just the editor.
				TextEdit.TextCommandList.Add(
					new Lifelong.Silverlight.UI.Commands.DropShadowCommand(
						ShadowButton,
						richTB,
						DesignerCanvas.CurrentSelection[0].CanvasItem,
						true)
					);
				// The media item is looked up by the control's MediaItemId. If it reports IsNew,
				// ReadById is called to fill it before the settings command receives it.
				var media = UIHelper.ProjectObjects.MediaItems.GetById(tc.MediaItemId);
				if (media.IsNew)
					media.ReadById();
				TextEdit.TextCommandList.Add(
					new Lifelong.Silverlight.UI.Commands.DropShadowSettingsCommand(
						ShadowSettingsButton,
						richTB,
						media)
					);
				// Hidden rather than collapsed, so the buttons keep their space in the ribbon when
				// there is no editor.
				ShadowButton.Visibility = richTB == null ? Visibility.Hidden : Visibility.Visible;
				ShadowSettingsButton.Visibility = richTB == null ? Visibility.Hidden : Visibility.Visible;

				TextEdit.TextCommandList.StateChanged();
			}
			else if (!bConditionToExecute)
			{
				// Selection no longer matches. Each command is disposed before the list is
				// cleared, so no command keeps acting on the editor.
				_ribbonTab.Visibility = Visibility.Collapsed;
				foreach (Lifelong.Silverlight.UI.Commands.LifelongCommand command in TextEdit.TextCommandList)
				{
					command.Dispose();
				}
				TextEdit.TextCommandList.Clear();
				// Saves while richTB still refers to the item's editor, then locks that editor and
				// drops the reference.
				if (richTB != null)
				{
					SaveTextData(richTB);
					richTB.RichTextBox.IsReadOnly = true;
					richTB.IsHitTestVisible = false;
					richTB = null;
				}
			}
			else if (richTB != null)
			{
				// Removing before adding keeps exactly one LostFocus subscription. Removing a
				// handler that is not attached does nothing, and the lost-focus handler may
				// already have unsubscribed itself.
				richTB.LostFocus -= RichTB_LostFocus;
				richTB.LostFocus += RichTB_LostFocus;
				richTB.RichTextBox.IsReadOnly = false;
				richTB.IsHitTestVisible = true;
				richTB.RichTextBox.Focus();
			}
			return bConditionToExecute;
		}

		private bool OnCanCommandExecuteV2(object sender)
		{
			bool bConditionToExecute =
				 DesignerCanvas.CurrentSelection != null &&
				 DesignerCanvas.CurrentSelection.Count == 1 &&
				 DesignerCanvas.CurrentSelection[0] is TextCanvasItemControl
				 ;
			// Restores the ribbon groups that setup collapsed while text was being edited.
			if (!bConditionToExecute)
			{
				// unselected

				foreach (var item in _ribbonBarLayoutRoot.Children)
				{
					Telerik.Windows.Controls.RadRibbonGroup group = null;
					if (item is Telerik.Windows.Controls.RadRibbonGroup)
						group = item as Telerik.Windows.Controls.RadRibbonGroup;
					if (group != null)
						group.Visibility = Visibility.Visible;
				}
				if (_ribbonTab != null)
					_ribbonTab.Visibility = Visibility.Collapsed;

				foreach (Lifelong.Silverlight.UI.Commands.LifelongCommand command in TextEdit.TextCommandList)
				{
					command.Dispose();
				}
				TextEdit.TextCommandList.Clear();

				// Both references are needed, and textCanvasItemControl is set only by an overlay
				// setup. Text and shadow are written back, the overlay grid is removed, the item's
				// own editor is shown again and the adorner handler is detached.
				if (richTB != null && textCanvasItemControl != null)
				{
					SaveTextData(richTB,textCanvasItemControl);
					textCanvasItemControl.DesignerCanvas.Children.Remove(this.gridTextEditor);
					textCanvasItemControl.RichTextBox.Visibility = Visibility.Visible;
					textCanvasItemControl.Adorner.Updated -= Adorner_Updated;
					textCanvasItemControl = null;
				}
				// Every unmatched selection ends here with false, after teardown.
				return false;
			}

			TextCanvasItemControl textCanvasControl = DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl;
			if (textCanvasControl == null)
				return false;
			// This mode also needs the item to be in edit mode. A selected item that is not in
			// edit mode returns false here without tearing anything down, because teardown only
			// runs when the selection itself stops matching.
			bConditionToExecute = bConditionToExecute && textCanvasControl.IsEditMode;
			if (_ribbonTab == null)
				return bConditionToExecute;
			// The overlay takes the item's left, top, width, height and angle. ZIndex 21000 draws
			// it over any canvas children with a lower ZIndex.
			if (bConditionToExecute && TextEdit.TextCommandList.Count == 0)
			{
				textCanvasItemControl = textCanvasControl;
				DesignerCanvas.CurrentDesigner.Children.Add(this.gridTextEditor);
				this.gridTextEditor.Width = textCanvasControl.Width;
				this.gridTextEditor.Height = textCanvasControl.Height;
				this.richTBRotate.Angle = textCanvasControl.Angle;
				Canvas.SetLeft(gridTextEditor, Canvas.GetLeft(textCanvasControl));
				Canvas.SetTop(gridTextEditor, Canvas.GetTop(textCanvasControl));
				Canvas.SetZIndex(gridTextEditor, 21000);
				//=> have to re-updated in the first time, since the RichText is no loaded richtText.TextArea => size is wrong
				textCanvasControl.RichTextBox.Visibility = Visibility.Hidden;
				textCanvasControl.Adorner.Updated += Adorner_Updated;

				// Loaded does not fire again for an editor that is already loaded, so an overlay
				// reused from an earlier session copies the content here. On the first session,
				// the Loaded event does it once the grid is in the visual tree.
				if (richTB.IsLoaded)
					RichTB_Loaded(richTB, new RoutedEventArgs());

				// Collapses every ribbon group in the layout root, leaving only the text tab
				// visible during editing.
				foreach (var item in _ribbonBarLayoutRoot.Children)
				{
					Telerik.Windows.Controls.RadRibbonGroup group = null;
					if (item is Telerik.Windows.Controls.RadRibbonGroup)
						group = item as Telerik.Windows.Controls.RadRibbonGroup;
					if (group != null)
						group.Visibility = Visibility.Collapsed;
				}
				_ribbonTab.Visibility = Visibility.Visible;
				FontComboBox.Items.Clear();
				foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
				{
					// Each entry shows the font name drawn in its own face at size 16.
					// FontFamilyCommand gets an extra true here, while the in-window mode adds
					// plain name strings.
					Telerik.Windows.Controls.RadRibbonComboBoxItem cbi = new Telerik.Windows.Controls.RadRibbonComboBoxItem();
					cbi.FontFamily = fontFamily;
					cbi.Content = fontFamily.Source;
					cbi.FontSize = 16;
					FontComboBox.Items.Add(cbi);
				}
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.BoldCommand(BoldButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.ItalicCommand(ItalicButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontUnderlineCommand(UnderlineButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontColorCommand(ColorDropDown, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CenterCommand(CenterButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.JustifyCommand(JustifyButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.LeftAlignCommand(LeftButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.RightAlignCommand(RightButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontFamilyCommand(FontComboBox, richTB, true));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.FontSizeCommand(ComboFontSize, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.MarginCommand(MarginComboBox, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CopyTextCommand(CopyButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.CutTextCommand(CutButton, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.SelectTextCommand(SelectAllText, richTB));
				TextEdit.TextCommandList.Add(new Lifelong.Silverlight.UI.Commands.PasteTextCommand(PasteButton, richTB));
				TextEdit.TextCommandList.Add(
					new Lifelong.Silverlight.UI.Commands.DropShadowCommand(
						ShadowButton,
						richTB,
						DesignerCanvas.CurrentSelection[0].CanvasItem,
						true)
					);
				var media = UIHelper.ProjectObjects.MediaItems.GetById(textCanvasControl.MediaItemId);
				if (media.IsNew)
					media.ReadById();
				TextEdit.TextCommandList.Add(
					new Lifelong.Silverlight.UI.Commands.DropShadowSettingsCommand(
						ShadowSettingsButton,
						richTB,
						media)
					);
				ShadowButton.Visibility = richTB == null ? Visibility.Hidden : Visibility.Visible;
				ShadowSettingsButton.Visibility = richTB == null ? Visibility.Hidden : Visibility.Visible;

				TextEdit.TextCommandList.StateChanged();
			}
			return bConditionToExecute;
		}
		/// <summary>
		/// Runs on each adorner update of the edited item, so moving, resizing or rotating the item
		/// while editing keeps the overlay over it. ZIndex is set once at setup and is not
		/// refreshed here.
		/// </summary>
		private void Adorner_Updated()
		{
			if (textCanvasItemControl == null)
				return;
			this.gridTextEditor.Width = textCanvasItemControl.Width;
			this.gridTextEditor.Height = textCanvasItemControl.Height;
			this.richTBRotate.Angle = textCanvasItemControl.Angle;
			Canvas.SetLeft(gridTextEditor, Canvas.GetLeft(textCanvasItemControl));
			Canvas.SetTop(gridTextEditor, Canvas.GetTop(textCanvasItemControl));
		}

		/// <summary>
		/// Copies the item's content as XAML and its drop shadow into the overlay editor. It then
		/// refreshes selection properties and focuses the inner box so typing starts immediately.
		/// </summary>
		private void RichTB_Loaded(object sender, RoutedEventArgs e)
		{
			if (textCanvasItemControl == null)
				return;
			richTB.LoadXaml(textCanvasItemControl.RichTextBox.SaveXaml());
			TextCanvasItemControl.SetShadow(richTB, textCanvasItemControl.RichTextBox.BitmapEffect as DropShadowBitmapEffect);
			richTB.UpdateSelectionProperties(null);
			richTB.RichTextBox.Focus();
		}

		/// <summary>
		/// Selection changes in the overlay's inner box notify the shared command list so the
		/// registered commands can refresh.
		/// </summary>
		private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			TextEdit.TextCommandList.StateChanged();
		}
		/// <summary>
		/// Used by the in-window mode. It saves the text, unsubscribes itself and makes the editor
		/// read-only and non-hit-testable. A later query while the item is still selected
		/// re-subscribes and unlocks it.
		/// </summary>
		private void RichTB_LostFocus(object sender, RoutedEventArgs e)
		{
			var mainWindow = Lifelong.Silverlight.UI.UIHelper.MainWindow;
			System.Windows.Input.FocusManager.GetFocusedElement(mainWindow);

			// Only a RichTextEditor sender is handled; any other sender is ignored.
			RichTextEditor richTextBox = sender as RichTextEditor;
			if (richTextBox == null)
				return;
			SaveTextData(richTextBox);
			richTextBox.LostFocus -= RichTB_LostFocus;
			richTextBox.RichTextBox.IsReadOnly = true;
			richTextBox.IsHitTestVisible = false;
		}

		/// <summary>
		/// Climbs the visual tree from the editor's parent to the nearest TextCanvasItemControl and
		/// stores the editor's DocumentBody in that item's CanvasItem.Html. If the editor is not
		/// inside such an item, or TextEditOnly is false, nothing is saved.
		/// </summary>
		private void SaveTextData(RichTextEditor richTextBox, bool TextEditOnly = true)
		{
			if (richTextBox == null)
				return;
			if (!TextEditOnly) return;
			TextCanvasItemControl canvasItem = null;
			canvasItem = UIHelper.FindVisualParent<TextCanvasItemControl>(UIHelper.FindVisualParent<UIElement>(richTextBox));
			if (canvasItem != null)
				canvasItem.CanvasItem.Html = richTextBox.DocumentBody;
		}

		/// <summary>
		/// Writes the overlay editor's state back to the real item. The source's drop shadow is
		/// wrapped in a DropShaddowTask, applied to the destination editor and stored as text in
		/// ActionText, and then the document body is copied into both the destination editor and
		/// CanvasItem.Html.
		/// </summary>
		private void SaveTextData(RichTextEditor srcTextEditor, TextCanvasItemControl dstTextEditor, bool TextEditOnly = true)
		{
			if (srcTextEditor == null ||
				 dstTextEditor == null)
				return;
			var effect = new DropShaddowTask();
			effect.DropShadowEffect = srcTextEditor.BitmapEffect as System.Windows.Media.Effects.DropShadowBitmapEffect;
			// With TextEditOnly false, the method stops after building the effect and changes
			// nothing on the destination.
			if (!TextEditOnly) return;
			{
				if (TextEditOnly)
				{
					TextCanvasItemControl.SetShadow(dstTextEditor.RichTextBox, effect.DropShadowEffect);
					dstTextEditor.CanvasItem.ActionText = effect.ToString();


					// The body comes from the richTB field rather than the srcTextEditor
					// parameter. The overlay teardown passes richTB as the source, so the two are
					// the same object in that call.
					dstTextEditor.RichTextBox.DocumentBody = richTB.DocumentBody;
					dstTextEditor.CanvasItem.Html = srcTextEditor.DocumentBody;
				}
			}
		}
	}
}
