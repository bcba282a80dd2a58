/*
 * Builds the ribbon's command set. Once the XAML is loaded, and only outside a designer, each
 * ribbon button, menu, colour picker and text-editing control listed below is wrapped in a command
 * object. These go into the shared UIHelper.LifelongCommands list, which is emptied first and then
 * notified through StateChanged once the set is complete. The constructor runs InitializeComponent
 * before InitializeCommands because the commands take the named controls it creates. The print
 * history handler opens a modal window for UIHelper's current customer, owned by
 * UIHelper.MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.Text;                  using System.Xml.Serialization; using System.Xml;
using System.ComponentModel;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Adastra.RichEditorLibrary;


using LifelongWpf.UI.Commands;


using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UI.Commands;

using Lifelong.Silverlight.Designer;

namespace LifelongWpf.UserControls 
{
    public partial class LifelongRibbonBar : UserControl
    {
        public LifelongRibbonBar()
        {
            InitializeComponent();

            // In a XAML designer no commands are created and the SizeChanged handler is not
            // attached, so UIHelper's shared list is left untouched there.
            if(!DesignerProperties.GetIsInDesignMode(this)) 
            { InitializeCommands(); }
        }

        private void InitializeCommands()
        {
            // Without this, constructing the ribbon again would append a second set of commands
            // beside the first, still bound to the earlier instance's controls.
            UIHelper.LifelongCommands.Clear();

            // Each entry pairs one command object with the control passed to its constructor, and
            // the list holds them in the order they are added here.
            UIHelper.LifelongCommands.Add(new RemoveCommand(RemoveButton));
            UIHelper.LifelongCommands.Add(new CutCommand(CutButton));                       
            UIHelper.LifelongCommands.Add(new CopyCommand(CopyButton));                               
            UIHelper.LifelongCommands.Add(new CopyImageCommand(CopyImageButton));                        
            UIHelper.LifelongCommands.Add(new EditFrameCommand(EditFrameButton));        
            UIHelper.LifelongCommands.Add(new EditImageCommand(EditImageButton));
            UIHelper.LifelongCommands.Add(new SaveCommand(SaveButton));
            UIHelper.LifelongCommands.Add(new SaveProjectAsCommand(SaveAsButton));
            UIHelper.LifelongCommands.Add(new PrintCommand(PrintButton));
            UIHelper.LifelongCommands.Add(new PrintDialogCommand(PrintDialogMenu)); 
            UIHelper.LifelongCommands.Add(new PrintDuplexCommand(PrintDuplexMenu));
            UIHelper.LifelongCommands.Add(new PrintManualDuplexCommand(PrintManualDuplexMenu));            
            UIHelper.LifelongCommands.Add(new PrintPDFCommand(PrintPDFMenu));
            UIHelper.LifelongCommands.Add(new SendToBackCommand(SendToBackButton));            
            UIHelper.LifelongCommands.Add(new BringToFrontCommand(BringToFrontButton));                       
            UIHelper.LifelongCommands.Add(new PasteCommand(PasteButton));    
            UIHelper.LifelongCommands.Add(new ThemeCommand(ThemeButton, null));          
            UIHelper.LifelongCommands.Add(new ClearSelectionCommand(ClearSelectionButton));    
            UIHelper.LifelongCommands.Add(new SelectAllCommand(SelectAllButton));        
            UIHelper.LifelongCommands.Add(new CopyProjectCommand(CopyProjectButton));        
            UIHelper.LifelongCommands.Add(new PropertiesCommand(PropertiesButton));   
            UIHelper.LifelongCommands.Add(new StretchCommand(StretchButton));

            UIHelper.LifelongCommands.Add(new LayerCommand(LayersButton));
            UIHelper.LifelongCommands.Add(new BlankTextCommand(BlankTextButton));
            UIHelper.LifelongCommands.Add(new PrintBookCommand(PrintBookMenu));
            UIHelper.LifelongCommands.Add(new PrintPreviewCommand(PrintPreviewDuplexMenu));
            UIHelper.LifelongCommands.Add(new CenterItemCommand(CenterButton));
            UIHelper.LifelongCommands.Add(new UndoCommand(UndoButton));
            UIHelper.LifelongCommands.Add(new GridCommand(GridButton, null));
            
            // The line button uses the constructor without a ShapeType, while the four calls below
            // pass the shape explicitly; all five are separate instances of the same command type.
            UIHelper.LifelongCommands.Add(new StartShapeDrawCommand(btnLineShape));
            UIHelper.LifelongCommands.Add(new StartShapeDrawCommand(btnEllipseShape, DrawShapeCanvasItemControl.ShapeType.Ellipse));
            UIHelper.LifelongCommands.Add(new StartShapeDrawCommand(btnFillEllipseShape, DrawShapeCanvasItemControl.ShapeType.FillEllipse));
            UIHelper.LifelongCommands.Add(new StartShapeDrawCommand(btnRectangleShape, DrawShapeCanvasItemControl.ShapeType.Rectangle));
            UIHelper.LifelongCommands.Add(new StartShapeDrawCommand(btnFillRectangleShape, DrawShapeCanvasItemControl.ShapeType.FillRectangle));

            UIHelper.LifelongCommands.Add(new ShapeColorPickCommand(cpStrokeColor));
            // The trailing true is the only argument that sets this instance apart from the
            // stroke-colour picker's command above.
            UIHelper.LifelongCommands.Add(new ShapeColorPickCommand(cpFillColor, true));

            // This is a second ClearSelectionCommand instance, so rrbtnTextFinishEdit and
            // ClearSelectionButton each get their own command of the same type.
            UIHelper.LifelongCommands.Add(new ClearSelectionCommand(rrbtnTextFinishEdit));

            // One command receives the whole text-editing toolset at once: LayoutRoot, the text
            // edit tab, and the formatting, alignment, shadow, font, margin and clipboard
            // controls.
            UIHelper.LifelongCommands.Add(new ShowTextEditorToolsCommand(LayoutRoot, rrtabTextEdit,
                                                                          BoldButton, ItalicButton, UnderlineButton, ColorDropDown, txtCenterButton,
                                                                          txtJustifyButton, txtLeftButton, txtRightButton, ShadowButton, ShadowSettingsButton,
                                                                          FontComboBox, comboFontSize, MarginComboBox, txtCopyButton, txtCutButton, txtPasteButton, txtSelectAll));
            
            // StateChanged is called after the last Add, so it covers every command registered
            // above rather than a partial set.
            UIHelper.LifelongCommands.StateChanged();

            // The handler is subscribed here rather than in the constructor, so it is attached
            // only outside design mode.
            LayoutRoot.SizeChanged += new SizeChangedEventHandler(LayoutRoot_SizeChanged);
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double requiredWidth = LayoutRoot.ActualWidth;

            foreach (var item in LayoutRoot.Children)
            { 
                if(!(item is RadRibbonTab))
                {
                    Control currentFrameworkElement = item as Control;
                    requiredWidth -= currentFrameworkElement.ActualWidth;
                }
            }
        }

        private void RadRibbonSplitButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Lists what the current customer has printed.
        /// </summary>
        private void PrintHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the history window closes, and setting Owner ties the dialog
            // to the main window.
            new Lifelong.Silverlight.UserControls.UserPrintHistoryWindow { CustomerId = UIHelper.CurrentCustomer.CustomerId, Owner = UIHelper.MainWindow }.ShowDialog();
        }

        private void RibbonGroup_LaunchDialog(object sender, RadRoutedEventArgs e)
        {
        }
    }
}
