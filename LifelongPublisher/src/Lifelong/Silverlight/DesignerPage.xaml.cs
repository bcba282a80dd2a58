/*
 * Hosts the page designer: it picks a flat or book designer control, shows it in the grid, keeps
 * the page list and zoom slider in step with it, and opens the theme, image, text, frame and photo
 * library windows. Global mouse and keyboard hooks are installed in the constructor, so a mouse-up
 * anywhere records undo points and the Delete key works without keyboard focus on the page. The
 * Unloaded handler releases those hooks and the project-loaded subscription. For color-style
 * products the Loaded handler fetches a color-style project, which admins edit directly and other
 * users receive as a copy. A support button downloads a remote-support program on a background
 * thread and starts it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UserControls;
using Page = Lifelong.BusinessTier.Page;
using System.Collections.ObjectModel;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;

namespace Lifelong.Silverlight
{
    public partial class DesignerPage : UserControl
    {
        /// <summary>
        /// Global mouse hook: installed in the constructor and uninstalled in
        /// DesignerPage_Unloaded; its mouse-up event records undo points for the selection.
        /// </summary>
        private MouseHook hook = new MouseHook();
        /// <summary>
        /// Created in DesignerPage_Loaded, once PageListBox exists, so that page previews can be
        /// dragged in the list.
        /// </summary>
        private DragDropManager<Image> pageDragDropManager;
        /// <summary>
        /// When set and the customer is not an admin, DesignerPage_Loaded opens the customer's own
        /// theme library in create mode. ShowMyThemes clears it again.
        /// </summary>
        public bool PromptWizard;
        /// <summary>
        /// The active flat or book designer. SetCurrentDesignerControl replaces it each time the
        /// designer option changes; many handlers here use it without a null check.
        /// </summary>
        public DesignerControl CurrentDesignerControl;

        public DesignerPage()
        {
            // Set before InitializeComponent, which creates the ribbon whose commands read it.
            UIHelper.Designer = this;
            InitializeComponent();

            // Window title is the fixed caption plus the signed-in person's name when there is
            // one.
            if (UIHelper.PersonObjects.Person != null)
            {
                UIHelper.MainWindow.Title = "EltaDor - " + UIHelper.PersonObjects.Person.PersonName;
            }
            else
            {
                UIHelper.MainWindow.Title = "EltaDor ";
            }

            // "Flat" is always added first and "Book" second, so index 1 in the combo box means
            // the book designer in SetCurrentDesignerControl.
            AvailableDesignerOptions = new ObservableCollection<DesignerOption>();
            AvailableDesignerOptions.Add(new DesignerOption("Flat"));
            // The book option is offered only if at least one loaded page is of the Book type.
            if (UIHelper.Pages.Where(p => p.PageType == Page.PageTypes.Book).Count() > 0)
            {
                AvailableDesignerOptions.Add(new DesignerOption("Book"));
            }

            DesignerModeComboBox.ItemsSource = AvailableDesignerOptions;
            // The product's default page type is used as the index, so its numeric value has to
            // match the option order built above.
            DesignerModeComboBox.SelectedIndex = (int)UIHelper.CurrentProduct.DefaultPageType;
            UIHelper.Designer = this;
            Loaded += new RoutedEventHandler(DesignerPage_Loaded);
            // The project's sections and items arrive after the page is built.
            UIHelper.ProjectObjects.Loaded += new EventHandler(ProjectObjects_Loaded);
            MouseUp += new MouseButtonEventHandler(DesignerPage_MouseUp);
            // Library buttons are shown or hidden from the current product and project before the
            // page is displayed.
            SetButtonVisibility();

            // The page-edit button is shown only for IPhone products.
            if (UIHelper.CurrentProduct.ProdType == Product.ProductType.IPhone)
            {
                EditPageButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                EditPageButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            // A mouse-up event is raised here even when it happens outside this control.
            hook.Install();
            hook.MouseUp += new MouseHookEventHandler(hook_MouseUp);
            this.Unloaded += new RoutedEventHandler(DesignerPage_Unloaded);
            // Process-wide keyboard hooks; they stay attached until DesignerPage_Unloaded or
            // HookManager_KeyPress removes them.
            Gma.UserActivityMonitor.HookManager.KeyPress += new System.Windows.Forms.KeyPressEventHandler(HookManager_KeyPress);
            Gma.UserActivityMonitor.HookManager.KeyDown += new System.Windows.Forms.KeyEventHandler(HookManager_KeyDown);

            this.Drop += new DragEventHandler(DesignerPage_Drop);
        }

        void DesignerPage_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// The application window that currently has focus, or null when none of them is active.
        /// The Delete handler uses it so the prompt appears only while the app is in front.
        /// </summary>
        private Window ActiveWindow
        {
            get
            {
                return (from x in System.Windows.Application.Current.Windows.Cast<Window>()
                        where x.IsActive
                        select x).SingleOrDefault();
            }
        }

        /// <summary>
        /// Handles keys from the global hook. Delete removes the current selection unless a single
        /// text item is being edited, so that Delete stays inside the text box.
        /// </summary>
        private void HookManager_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Edit mode is possible only with exactly one selected item, and that item must be a
            // text item.
            bool isInEdit = DesignerCanvas.CurrentSelection != null && DesignerCanvas.CurrentSelection.Count == 1 && DesignerCanvas.CurrentSelection[0] is TextCanvasItemControl;

            if (isInEdit)
            {
                TextCanvasItemControl textElement = DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl;
                isInEdit &= (textElement != null && textElement.IsEditMode);
            }

            // Comparing with Keys.Delete matches only the Delete key, not Backspace.
            if (!isInEdit && e.KeyValue == (int)System.Windows.Forms.Keys.Delete)
            {
                // Deletion also needs UIHelper.AllowDelete and a focused app window, and the user
                // must answer Yes; the dialog's default answer is No.
                if (UIHelper.AllowDelete && ActiveWindow != null && System.Windows.MessageBox.Show("Are you sure you want to delete this item?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    DeleteSelection();
                }
            }
        }

        /// <summary>
        /// Removes the selected items from the canvas, then refreshes command states and the
        /// toolbox layer list so neither still shows the deleted items.
        /// </summary>
        public void DeleteSelection()
        {
            DesignerCanvas.DeleteCanvasItemControls(DesignerCanvas.CurrentSelection);
            UIHelper.LifelongCommands.StateChanged();

            if (UIHelper.Designer.ToolBox != null)
            {
                UIHelper.Designer.ToolBox.DoLayers();
            }
        }

        private void HookManager_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // The global hooks are let go only by a page that is no longer shown; the shown page
            // keeps its Delete key handler.
            if (!this.IsLoaded)
            {
                Gma.UserActivityMonitor.HookManager.KeyPress -= new System.Windows.Forms.KeyPressEventHandler(HookManager_KeyPress);
                Gma.UserActivityMonitor.HookManager.KeyDown -= new System.Windows.Forms.KeyEventHandler(HookManager_KeyDown);
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor. Removing a newly built delegate works
        /// because delegates compare equal when their target and method match.
        /// </summary>
        void DesignerPage_Unloaded(object sender, RoutedEventArgs e)
        {
            UIHelper.ProjectObjects.Loaded -= new EventHandler(ProjectObjects_Loaded);

            if (hook.IsInstalled)
            {
                hook.Uninstall();
            }

            Gma.UserActivityMonitor.HookManager.KeyPress -= new System.Windows.Forms.KeyPressEventHandler(HookManager_KeyPress);
            Gma.UserActivityMonitor.HookManager.KeyDown -= new System.Windows.Forms.KeyEventHandler(HookManager_KeyDown);
        }

        /// <summary>
        /// Raised on the UI thread (the data service's answers come back on the thread that asked)
        /// each time the project's three reads are in; the open designer binds them.
        /// </summary>
        void ProjectObjects_Loaded(object sender, EventArgs e)
        {
            if (CurrentDesignerControl != null)
            {
                CurrentDesignerControl.BindProject(false);
            }
        }

        /// <summary>
        /// Fires on any global mouse-up. Each selected item records an undo point, so a move or
        /// resize that ends outside the canvas is still recorded.
        /// </summary>
        void hook_MouseUp(object sender, MouseHookEventArgs e)
        {

            if (DesignerCanvas.CurrentDesigner != null)
            {
                foreach (CanvasItemControl control in DesignerCanvas.CurrentSelection)
                {
                    control.CreateUndoPoint(false);
                }
            }
        }

        private void DesignerPage_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        public static void SwitchDesignerType()
        {
        }

        /// <summary>
        /// Does nothing until a designer control exists. After saving, the toolbox layer list is
        /// rebuilt to match the saved data.
        /// </summary>
        public void Save()
        {
            if (CurrentDesignerControl != null)
            {
                CurrentDesignerControl.SaveData();
                if (ToolBox != null)
                {
                    ToolBox.DoLayers();
                }
            }
        }

        /// <summary>
        /// Starts an asynchronous read. ColorStyleProject_Loaded continues the work when the
        /// project arrives.
        /// </summary>
        public void LoadColorStyleProject()
        {
            Project p = new Project();
            p.Loaded += new EventHandler(ColorStyleProject_Loaded);
            // The current product's id is passed as the project id to read.
            p.ReadByProjectId(UIHelper.CurrentProduct.ProductId);
        }

        /// <summary>
        /// Builds a new project record that keeps the source project's category, product and name
        /// under a new id. It belongs to the current customer and, if someone is signed in, to that
        /// person.
        /// </summary>
        public void CopyProject(Project copyProject)
        {
            Project p = new Project();
            // A fresh id keeps the copy apart from the source project, whose id is passed
            // separately to SaveCopy.
            p.ProjectId = Guid.NewGuid();
            p.CategoryId = copyProject.CategoryId;
            p.ProductId = copyProject.ProductId;
            p.ProjectName = copyProject.ProjectName;
            p.CustomerId = UIHelper.CurrentCustomer.CustomerId;

            if (UIHelper.PersonObjects.Person != null)
            {
                p.PersonId = UIHelper.PersonObjects.Person.PersonId;
            }

            p.Loaded += new EventHandler(project_Loaded);
            p.SaveCopy(copyProject.ProjectId);
        }

        void project_Loaded(object sender, EventArgs e)
        {
            UIHelper.ProjectObjects.Project = sender as Project;
        }

        /// <summary>
        /// Receives the color-style project read by LoadColorStyleProject.
        /// </summary>
        void ColorStyleProject_Loaded(object sender, EventArgs e)
        {
            // Admins edit the shared project itself and get the color theme dialog. Everyone else
            // gets a personal copy through CopyProject, which then becomes the current project in
            // project_Loaded.
            if (UIHelper.CurrentCustomer.IsAdmin)
            {
                UIHelper.ProjectObjects.Project = sender as Project; //Load Color Style Project
                LifelongWpf.UserControls.ColorThemeLibrary window = new LifelongWpf.UserControls.ColorThemeLibrary();
                window.ShowDialog();
            }
            else
            {
                CopyProject(sender as Project);
            }
        }

        /// <summary>
        /// Sets the library buttons from the current product and project. This runs in the
        /// constructor and can be called again when these change.
        /// </summary>
        public void SetButtonVisibility()
        {
            // Color-style products show none of the five library buttons.
            if (UIHelper.CurrentProduct.IsColorStyle)
            {
                MyImageLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
                MyTextLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
                MyFrameLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
                MyPhotoLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
                MyThemeLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            MyThemeLibraryButton.Visibility = System.Windows.Visibility.Visible;
            MyImageLibraryButton.Visibility = System.Windows.Visibility.Visible;
            MyTextLibraryButton.Visibility = System.Windows.Visibility.Visible;

            if (UIHelper.CurrentProduct.IsReflectionProduct)
            {
                // Hidden keeps the frame button's space in the layout, while Collapsed would
                // remove it.
                MyFrameLibraryButton.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                MyFrameLibraryButton.Visibility = System.Windows.Visibility.Visible;
            }

            MyPhotoLibraryButton.Visibility = System.Windows.Visibility.Visible;

            // The photo library is shown only while a project is open.
            if (UIHelper.ProjectObjects.Project == null)
            {
                MyPhotoLibraryButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs once the page is in the visual tree. It chooses which dialog to show first, then
        /// wires the list and slider handlers.
        /// </summary>
        void DesignerPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (UIHelper.CurrentProduct.IsColorStyle)
            {
                // The color-style project is fetched again unless the open project belongs to this
                // product and to the signed-in person. Having no project or no person also
                // triggers the fetch.
                if (UIHelper.ProjectObjects.Project == null || !(UIHelper.ProjectObjects.Project.ProductId == UIHelper.CurrentProduct.ProductId) ||
                    UIHelper.PersonObjects.Person == null || !(UIHelper.PersonObjects.Person.PersonId == UIHelper.ProjectObjects.Project.PersonId))
                {
                    LoadColorStyleProject();
                }
            }
            else if (this.PromptWizard && !UIHelper.CurrentCustomer.IsAdmin)
            {
                this.ShowMyThemes(false, true);
                this.PromptWizard = false;
            }
            else if (UIHelper.EditTemplate)
            {
                this.ShowMyThemes(true, true);
                UIHelper.EditTemplate = false;
            }

            // These are attached here, not in the constructor. From now on, selecting a page and
            // resizing the slider drive the current designer control.
            PageListBox.SelectionChanged += new SelectionChangedEventHandler(PageListBox_SelectionChanged);
            SliderControl.SizeChanged += new SizeChangedEventHandler(SliderControl_SizeChanged);
            pageDragDropManager = new DragDropManager<Image>(PageListBox);

            AllowDrop = true;
        }

        public void SetLayers()
        {
            UIHelper.LifelongCommands.StateChanged();

            if (ToolBox != null)
            {
                ToolBox.DoLayers();
            }
        }

        /// <summary>
        /// Brings the page list into line with the page the designer is showing. With list pages A,
        /// B, C and current page B, the loop stops at index 1 and selects it if it is not already
        /// selected.
        /// </summary>
        public void SetCurrentPagePreview()
        {
            int index = 0;
            foreach (var item in UIHelper.Designer.PageListBox.Items)
            {
                if ((item as Page).PageId == CurrentDesignerControl.UIPage.CurrentPage.PageId)
                {
                    // SelectedIndex is set only when it differs, so PageListBox_SelectionChanged
                    // is not raised for no reason.
                    if (PageListBox.SelectedIndex == index)
                    {
                        break;
                    }
                    else
                    {
                        PageListBox.SelectedIndex = index;
                        break;
                    }
                }
                index++;
            }

            // Marks the preview button of the current page as the current one, and the first
            // button found with that page id as selected.
            foreach (PagePreviewButton button in UIHelper.FindVisualChildren<PagePreviewButton>(UIHelper.Designer.PageListBox))
            {
                if (button.CurrentPage != null && button.CurrentPage.PageId == CurrentDesignerControl.UIPage.CurrentPage.PageId)
                {
                    PagePreviewButton.CurrentPagePreviewButton = button;
                    button.CurrentPage.IsSelected = true;
                    break;
                }
            }
        }

        void SliderControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CurrentDesignerControl.ResizePageCanvas();
        }

        /// <summary>
        /// Only selections that add an item move the designer. A change that only clears the
        /// selection leaves its page as it is.
        /// </summary>
        void PageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                CurrentDesignerControl.CurrentPageIndex = PageListBox.SelectedIndex;
            }
        }

        private void ImageLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.UserControls.ImageLibraryWindow window = new Lifelong.Silverlight.UserControls.ImageLibraryWindow();
            window.ImageLibrary.IsEditable = true;
            window.ImageLibrary.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            window.Width = 830;
            window.Height = 690;
            window.Title = "Image Library";
            window.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainBorder.Width = this.ActualWidth;
            MainBorder.Height = this.ActualHeight;
        }

        /// <summary>
        /// The page background is set to white first so the printout has a white background.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            CurrentDesignerControl.UIPage.Background = new SolidColorBrush(Colors.White); //always print white
            UIHelper.Print(UIHelper.Designer.CurrentDesignerControl.UIPage);
        }

        private void ThemeLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMasterThemes();
        }

        /// <summary>
        /// Opens the shared (non-personal) theme library as a modal dialog. ProjectLibrary's static
        /// flags tell the dialog which mode to use and report back whether the user asked for their
        /// own themes.
        /// </summary>
        private void ShowMasterThemes()
        {
            ProjectLibrary.MyThemeMode = false;
            ProjectLibrary pl = new ProjectLibrary();
            pl.Title = "Project Theme Library";
            pl.Width = 830;
            pl.Height = 600;
            // Static flag, set before the dialog is built.
            ProjectLibrary.ShowSelect = false;
            pl.Owner = UIHelper.MainWindow as Window;
            pl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pl.ShowDialog();

            // The user asked to switch to their own themes: the flag is cleared before reopening,
            // so the dialogs do not bounce back.
            if (ProjectLibrary.ReturnToMyTheme)
            {
                ProjectLibrary.ReturnToMyTheme = false;
                ShowMyThemes(false);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            TextLibrary tl = new TextLibrary();
            tl.Title = "Text Library";
            tl.Width = 830;
            tl.Height = 600;
            tl.Owner = UIHelper.MainWindow as Window;
            tl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            tl.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            tl.ShowDialog();
        }

        private void SliderControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentDesignerControl != null)
            {
                CurrentDesignerControl.ResizePageCanvas();
            }
        }

        /// <summary>
        /// Zoom is the slider's value. The slider's value-changed handler above resizes the page
        /// canvas when it changes.
        /// </summary>
        public double Zoom
        {
            get { return SliderControl.Value; }
            set { SliderControl.Value = value; }
        }

        public ImageToolbox ToolBox { get; set; }

        public int CurrentPageIndex
        {
            get { return PageListBox.SelectedIndex; }
        }

        public string ProjectFileSize
        {
            get { return FileSizeTextBlock.Text; }
            set { FileSizeTextBlock.Text = value; }
        }

        private void DesignerModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Replaces the designer in the grid with a new book or flat control according to the combo
        /// box. The new control is bound to the project at once if one is open; otherwise
        /// ProjectObjects_Loaded binds it later.
        /// </summary>
        public void SetCurrentDesignerControl()
        {

            DesignerGrid.Children.Clear();
            // Index 1 is the "Book" option added in the constructor; any other index gives the
            // flat designer.
            if (DesignerModeComboBox.SelectedIndex == 1)
            {
                CurrentDesignerControl = new RegisterBookPage();
            }
            else
            {
                CurrentDesignerControl = new NormalDesigner();
            }

            DesignerGrid.Children.Add(CurrentDesignerControl);
            if (UIHelper.ProjectObjects.Project != null)
            {
                CurrentDesignerControl.BindProject(false);
            }
        }

        public ObservableCollection<DesignerOption> AvailableDesignerOptions { get; set; }

        private void DesignerModeComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            DesignerOption item = DesignerModeComboBox.SelectedItem as DesignerOption;
            CurrentDesignerOption = item;
        }

        private DesignerOption _currentDesignerOption;
        /// <summary>
        /// Setting a different option rebuilds the designer control. Setting the same one again
        /// does nothing, so no work is lost.
        /// </summary>
        public DesignerOption CurrentDesignerOption
        {
            get
            {
                return _currentDesignerOption;
            }
            set
            {
                if (_currentDesignerOption != value)
                {
                    _currentDesignerOption = value;
                    SetCurrentDesignerControl();
                }
            }
        }

        /// <summary>
        /// Opens the user's own theme library as a modal dialog. isCreateMode turns on the dialog's
        /// loading animation. If the user asks for the shared themes, that library opens next.
        /// </summary>
        private void ShowMyThemes(bool includeTextLayout, bool isCreateMode = false)
        {
            ProjectLibrary.MyThemeMode = true;
            ProjectLibrary pl = new ProjectLibrary();
            pl.Title = "Project Theme Library";
            pl.Width = 830;
            pl.Height = 600;
            pl.Owner = UIHelper.MainWindow as Window;
            pl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pl.ShowLoadingAnimation = isCreateMode;
            pl.ShowDialog();
            pl.ShowLoadingAnimation = false;

            // The dialog set this flag to ask for the shared library; ShowMasterThemes handles the
            // way back.
            if (ProjectLibrary.ReturnToMyTheme)
            {
                ShowMasterThemes();
            }

            //should be OK here to reset this flag, as it will only be set when the Designer is loaded which calls this method.
            UIHelper.Designer.PromptWizard = false;
        }

        private void MyThemeLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMyThemes(true);
        }

        private void MyImageLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.UserControls.ImageLibrary library = new Lifelong.Silverlight.UserControls.ImageLibrary();
            library.IsEditable = true;
            library.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;

            // Shown without ShowDialog, so the user can keep working in the designer while it is
            // open.
            var window = new LifelongWpf.UserControls.PopupWindowBase();
            window.Height = 650;
            window.Width = 800;
            window.Content = library;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();
          
        }

        private void MyFrameLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            ImageLibraryWindow library = new ImageLibraryWindow();
            library.ImageLibraryControl.IsEditable = true;
            library.ImageLibraryControl.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            library.ImageLibraryControl.CurrentMediaType = MediaItem.MediaTypes.Frames;
            // Non-modal but kept above the other windows, so it stays in view while the designer
            // is used.
            library.Topmost = true;
            library.Show();
        }

        private void MyTextLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            Lifelong.Silverlight.UserControls.TextLibrary library = new Lifelong.Silverlight.UserControls.TextLibrary();
            library.Title = "Text Library";
            library.Width = 830;
            library.Height = 600;
            library.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            library.ShowDialog();
        }

        private void MyPhotoLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless someone is signed in, since the photo library is per person.
            if (UIHelper.PersonObjects.Person != null)
            {
                PhotoLibraryWindow window = new PhotoLibraryWindow();
                window.Title = "Photo Library";
                window.Width = 630;
                window.Height = 500;
                window.PhotoLibraryControl.IsEditable = true;
                window.PhotoLibraryControl.IsMyMode = true;
                window.ShowDialog();
            }
        }
        /// <summary>
        /// Asks whether to save before leaving. Yes saves, No clears UIHelper.Designer, and Cancel
        /// changes nothing; the answer is returned to the caller. With no open project there is
        /// nothing to save, and Yes is returned without asking.
        /// </summary>
        public MessageBoxResult SavePrompt()
        {
            if (UIHelper.ProjectObjects.Project != null)
            {
                MessageBoxResult mr = MessageBox.Show("Would you like to save the changes to your current product?", "Save Product", MessageBoxButton.YesNoCancel);

                if (mr == MessageBoxResult.Yes)
                {
                    UIHelper.ProjectObjects.Project.Save();
                }
                else if (mr == MessageBoxResult.No)
                {
                    UIHelper.Designer = null;
                }
                return mr;
            }
            return MessageBoxResult.Yes;
        }

        /// <summary>
        /// Leaves the designer unless the user cancels the save prompt. The next screen is the
        /// person's product list if someone is signed in, otherwise the product library for admins,
        /// otherwise the project start screen.
        /// </summary>
        private void Home_Click(object sender, RoutedEventArgs e)
        {
            if (SavePrompt() != MessageBoxResult.Cancel)
            {
                UIHelper.ProjectObjects.Project = null;

                if (UIHelper.PersonObjects.Person != null)
                {
                    UIHelper.MainWindow.SwitchControl(new PersonProductList());
                }
                else if (UIHelper.CurrentCustomer.IsAdmin)
                {
                    UIHelper.MainWindow.SwitchControl(new ProductLibrary());
                }
                else
                {
                    UIHelper.MainWindow.SwitchControl(new ProjectStartSelection());
                }
            }
        }

        /// <summary>
        /// The page editor is opened with the same page type as the current designer and with page
        /// moves allowed. The preview buttons are put into edit mode before it opens.
        /// </summary>
        private void EditPage_Click(object sender, RoutedEventArgs e)
        {
            LifelongWpf.BookPageEditor page = new LifelongWpf.BookPageEditor();
            page.AllowPageMove = true;
            PagePreviewButton.IsEditMode = true;
            if (CurrentDesignerControl is RegisterBookPage)
            {
                page.PageType = Page.PageTypes.Book;
            }
            else
            {
                page.PageType = Page.PageTypes.Normal;
            }

            page.ShowDialog();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("Designer-" + UIHelper.CurrentProduct.ProductName);
        }

        /// <summary>
        /// Certificate check for the support download: it returns true only when the platform
        /// reported no SSL policy errors.
        /// </summary>
        public static bool AcceptValidCertificates(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Shows a wait window, then does all network and file work on a thread-pool task. The
        /// outer catch only covers building and showing the window.
        /// </summary>
        private void SupportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LifelongWpf.UserControls.BrowserWindow wb = new LifelongWpf.UserControls.BrowserWindow() { Height = 100, Width = 220, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = UIHelper.MainWindow as System.Windows.Window };
                wb.SetText("Please wait...");
                wb.Show();
                // Everything inside runs off the UI thread, so the window is touched only through
                // its Dispatcher.
                System.Threading.Tasks.Task.Run(new Action(
                () =>
                {
                try
                {
                        // ServicePointManager's callback is static, so it applies to every later
                        // HTTPS request in the process, not just these.
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificates);
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://get.teamviewer.com/examplesupport");
                        request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR 1.0.3705)";
                        WebResponse response = request.GetResponse();

                        string content = new StreamReader(response.GetResponseStream()).ReadToEnd();
                        // Each value is read by plain text search in the page's script. For a page
                        // containing var configId = "abc"; the search finds the '=' and the next
                        // quote, then ends one character past the closing quote.
                        int pos1 = content.IndexOf("var configId");
                        int pos2 = content.IndexOf("=", pos1);
                        pos1 = content.IndexOf("\"", pos2);
                        pos2 = content.IndexOf("\"", pos1 + 1) + 1;
                        // The value keeps its quotes, for example "\"abc\"", so it can go into the
                        // JSON below as a string literal.
                        string configId = content.Substring(pos1, pos2 - pos1);

                        pos1 = content.IndexOf("var version");
                        pos2 = content.IndexOf("=", pos1);
                        pos1 = content.IndexOf("\"", pos2);
                        pos2 = content.IndexOf("\"", pos1 + 1) + 1;
                        string version = content.Substring(pos1, pos2 - pos1);

                        // This value is unquoted: it is the trimmed text between '=' and the next
                        // ';', for example "false".
                        pos1 = content.IndexOf("var isCustomModule");
                        pos1 = content.IndexOf("=", pos1) + 1;
                        pos2 = content.IndexOf(";", pos1);
                        string isCustomModule = content.Substring(pos1, pos2 - pos1).Trim();

                        pos1 = content.IndexOf("var subdomain");
                        pos2 = content.IndexOf("=", pos1);
                        pos1 = content.IndexOf("\"", pos2);
                        pos2 = content.IndexOf("\"", pos1 + 1) + 1;
                        string subdomain = content.Substring(pos1, pos2 - pos1);

                        // This search starts after the subdomain position. The object literal from
                        // '{' to the first '}' becomes the template for the request body.
                        pos1 = content.IndexOf("var requestParameter", pos1);
                        pos2 = content.IndexOf("=", pos1);
                        pos1 = content.IndexOf("{", pos2);
                        pos2 = content.IndexOf("}", pos1 + 1) + 1;
                        string requestParameter = content.Substring(pos1, pos2 - pos1);
                        // The template's variable names are replaced by the values read above,
                        // which turns it into a JSON body.
                        requestParameter = requestParameter.Replace("configId", configId);
                        requestParameter = requestParameter.Replace("version", version);
                        requestParameter = requestParameter.Replace("isCustomModule", isCustomModule);
                        requestParameter = requestParameter.Replace("subdomain", subdomain);
                        // A blank line is added after the JSON before it is posted.
                        requestParameter += "\r\n\r\n";
                        response.Close();


                        request = (HttpWebRequest)WebRequest.Create("https://get.teamviewer.com/api/CustomDesign");
                        request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR 1.0.3705)";
                        request.Method = "POST";
                        request.ContentType = "application/json; charset=utf-8";
                        using (var sw = new StreamWriter(request.GetRequestStream()))
                        {
                            sw.Write(requestParameter);
                        }

                        response = request.GetResponse();
                        content = new StreamReader(response.GetResponseStream()).ReadToEnd();

                        // The download address is taken to start at the first "http" in the
                        // answer.
                        for (int i = 0; i < content.Length; i++)
                        {
                            if (content.Substring(i, 4) == "http")
                            {
                                pos1 = i;
                                break;
                            }
                        }
                        // The address ends at the first ".exe" after its start; the 4 added to the
                        // length keeps ".exe" in it.
                        pos2 = content.IndexOf(".exe", pos1);
                        string sURL = content.Substring(pos1, pos2 - pos1 + 4);

                        response.Close();

                        Uri downloadUri;
                        // Only an absolute https address is followed. Anything else throws and
                        // ends in the catch below.
                        if (!Uri.TryCreate(sURL, UriKind.Absolute, out downloadUri) || downloadUri.Scheme != Uri.UriSchemeHttps)
                        {
                            throw new WebException("Unexpected download address.");
                        }

                        request = (HttpWebRequest)WebRequest.Create(downloadUri);
                        response = request.GetResponse();
                        // The program is saved under a fixed name in the user's application data
                        // folder; File.Create overwrites any earlier copy.
                        string temporaryFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "tv_qs.exe");
                        var temporaryFile = System.IO.File.Create(temporaryFilePath);
                        // The whole body is read into memory first, so a short download can be
                        // detected before the file is written.
                        var downloaded = new MemoryStream();
                        response.GetResponseStream().CopyTo(downloaded);
                        // ContentLength is -1 when the server sends no length, so the check runs
                        // only when a length is known.
                        if (response.ContentLength >= 0 && downloaded.Length < response.ContentLength)
                        {
                            temporaryFile.Close();
                            throw new WebException("The download ended early.");
                        }
                        byte[] buffer = downloaded.ToArray();
                        response.Close();

                        temporaryFile.Write(buffer, 0, buffer.Length);
                        temporaryFile.Close();
                        // After the program starts, the wait window stays up for five more seconds
                        // before it is closed.
                        Process.Start(temporaryFilePath);
                        System.Threading.Thread.Sleep(5000);
                        wb.Dispatcher.BeginInvoke(new Action(() => wb.Close()));
                    }
                    catch (Exception)
                    {
                        // Any failure in the sequence replaces the wait text with an error message
                        // on the UI thread.
                        wb.Dispatcher.BeginInvoke(new Action(() => wb.SetText("Sorry, we can not access a website.")));
                    }
                }
                 ));
            }
            catch
            {                
            }
        }
    }
    
}
