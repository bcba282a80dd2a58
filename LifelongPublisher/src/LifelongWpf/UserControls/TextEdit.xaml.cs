/*
 * Hosts a rich-text editing window for a text media item, in one of two modes chosen by
 * TextEditOnly. In the full mode, assigning MediaItem fills the name, keyword and category fields
 * and downloads the stored body over HTTP; saving writes the item record, then its body, then, for
 * non-admins, a customer link. In text-only mode the body comes from the first selected
 * designer-canvas text control, and saving writes text and shadow back to that control. Formatting
 * buttons are wired through the static shared command list on load and taken out again when the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using System.Linq;
using Lifelong.Silverlight;
using Lifelong.Silverlight.PaintTasks;
using System.Windows.Media.Effects;
using System.Windows.Media;
using Lifelong.Silverlight.UI;
using System.ComponentModel;
using Lifelong.Silverlight.UI.Commands;
using System.Net;
using System.Windows;

namespace LifelongWpf.UserControls
{
  public partial class TextEdit 
  {
    /// <summary>
    /// Must be set before MediaItem is assigned, because the setter's BindData reads it to choose
    /// between copying from the canvas and downloading.
    /// </summary>
    public bool TextEditOnly;
    int _originalWidth;
    int _originalHeight;
    /// <summary>
    /// Set just before SaveText closes the window, so Window_Closing skips its save prompt.
    /// </summary>
    bool _suppressCloseSaveMessage;
    public static bool IsOpen;

    /// <summary>
    /// One list shared by every TextEdit window and created on first use. Each load adds its
    /// commands again, bound to that window's controls, and closing the window takes them out.
    /// </summary>
    public static LifelongCommands TextCommandList
    {
      get
      {
        if (_lifelongCommands == null) _lifelongCommands = new LifelongCommands();
        return _lifelongCommands;
      }
    }

    /// <summary>
    /// Deleting stays off while this window is open and is turned back on in TextEdit_Closed. The
    /// window stays disabled until BindData runs, or until the body that BindData downloads arrives.
    /// </summary>
    public TextEdit()
    {
      InitializeComponent();
      UIHelper.AllowDelete = false;
      Loaded += TextEdit_Loaded; 
      IsEnabled = false;
      SizeChanged += TextEdit_SizeChanged; 
    }

    void TextEdit_Loaded(object sender, RoutedEventArgs e)
    {
      InitializeData();

      // Starts at double size; both zoom buttons change this same ScaleTransform in steps of 0.1,
      // moving X and Y together so the text keeps its proportions.
      richTB.LayoutTransform = new ScaleTransform(2, 2);
      // Subscribed on load, so the command cleanup runs only for windows that loaded and
      // registered commands.
      Closed += TextEdit_Closed;
      ZoomInButton.Click += ZoomInButton_Click; 
      ZoomOutButton.Click += ZoomOutButton_Click; 
    }

    private void ZoomOutButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      var st = richTB.LayoutTransform as ScaleTransform;

      // Shrinking stops once X has reached 0.5 or less.
      if (st.ScaleX > .5)
      {
        st.ScaleX -= .1;
        st.ScaleY -= .1;
      }
    }

    private void ZoomInButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      var st = richTB.LayoutTransform as ScaleTransform;

      // Growth stops once X reaches 10; from the starting 2.0 that takes about 80 clicks.
      if (st.ScaleX < 10)
      {
        st.ScaleX += .1;
        st.ScaleY += .1;
      }
    }

    void TextEdit_Closed(object sender, System.EventArgs e)
    {
      UIHelper.AllowDelete = true;
      // This window's commands leave the shared list, so the ribbon's text tab sets up its own
      // commands again when a text item is next selected.
      foreach (LifelongCommand command in TextCommandList.Where(c => Window.GetWindow(c.CommandButton) == this).ToList())
      {
        // The matches are taken as a snapshot first, so removing them here does not alter the
        // sequence being looped over; a command counts as this window's when its button sits in
        // this window.
        command.Dispose();
        TextCommandList.Remove(command);
      }
    }


    void TextEdit_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
    }

    MediaItem _mediaItem;
    public MediaItem MediaItem
    {
      get { return _mediaItem; }
      set
      {
        // Assigning the same item again does nothing; a different item runs BindData, which in
        // full mode also starts a fresh download.
        if (_mediaItem != value)
        {
          _mediaItem = value;
          BindData();
        }
      }
    }

    public void SetCurrentDropShadowToRichTextBox()
    {
      if (CurrentCanvasItem == null)
        return;

      // Content and drop shadow are copied only when the selected canvas item is the one being
      // edited; with no text control selected the method has already returned.
      if (CurrentCanvasItem.MediaItemId == MediaItem.MediaItemId)
      {
        richTB.LoadXaml(CurrentCanvasControl.RichTextBox.SaveXaml());
        TextCanvasItemControl.SetShadow(richTB.RichTextBox, CurrentCanvasControl.RichTextBox.BitmapEffect as DropShadowBitmapEffect);
      }
    }


    /// <summary>
    /// Cached text-category query; AddCategory clears it so the next Categories read builds it
    /// again.
    /// </summary>
    IEnumerable<Category> _categories;
    /// <summary>
    /// Set by text changes and cleared after a download or a save; Window_Closing saves only while
    /// it is set.
    /// </summary>
    bool _isChanged;

    void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
    {
      // A failed or cancelled download leaves the editor content as it was, but the window is
      // still enabled below.
      if (e.Error == null && !e.Cancelled)
      {
        System.IO.StreamReader r = new System.IO.StreamReader(e.Result);
        string text = r.ReadToEnd();

        richTB.DocumentBody = text;
        SetCurrentDropShadowToRichTextBox();

        r.Close(); 
        r.Dispose();

        // Cleared last, so text changes caused by loading the body do not count as edits.
        _isChanged = false; 
      }
      // Editing starts once the download is over, so typed text is not replaced by the body.
      IsEnabled = true;
    }

    void InitializeData()
    {
      richTB.Background = new SolidColorBrush(Colors.LightGray); 
      TextCommandList.Add(new BoldCommand(BoldButton, richTB));
      TextCommandList.Add(new ItalicCommand(ItalicButton, richTB));
      TextCommandList.Add(new CenterCommand(CenterButton, richTB));
      TextCommandList.Add(new JustifyCommand(JustifyButton, richTB));
      TextCommandList.Add(new LeftAlignCommand(LeftButton, richTB));
      TextCommandList.Add(new RightAlignCommand(RightButton, richTB));
      TextCommandList.Add(new CopyTextCommand(CopyButton, richTB));
      TextCommandList.Add(new CutTextCommand(CutButton, richTB));
      TextCommandList.Add(new PasteTextCommand(PasteButton, richTB));
      // The font list is filled from the fonts installed on the machine, as the ribbon does.
      foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
      {
        FontComboBox.Items.Add(fontFamily.Source);
      }
      TextCommandList.Add(new FontFamilyCommand(FontComboBox, richTB));
      TextCommandList.Add(new FontSizeCommand(comboFontSize, richTB));
      TextCommandList.Add(new SaveTextCommand(SaveButton, richTB));
      TextCommandList.Add(new SaveTextAsWordDocCommand(SaveAsWordButton, richTB));
      TextCommandList.Add(new FontUnderlineCommand(UnderlineButton, richTB));
      TextCommandList.Add(new FontColorCommand(ColorDropDown, richTB));
      // The shadow command gets the canvas item selected at load time and the settings command
      // gets MediaItem as it is at load time; both buttons are hidden when no text control is
      // selected.
      TextCommandList.Add(new DropShadowCommand(ShadowButton, richTB, CurrentCanvasItem));
      TextCommandList.Add(new MarginCommand(MarginComboBox, richTB));
      TextCommandList.Add(new DropShadowSettingsCommand(ShadowSettingsButton, richTB, MediaItem));

      ShadowButton.Visibility = (CurrentCanvasItem == null) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
      ShadowSettingsButton.Visibility = (CurrentCanvasItem == null) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

      richTB.IsSpellCheckEnabled = true;
      // LostFocus is marked handled on both the inner RichTextBox and its wrapper, so handlers
      // further up the tree do not see it.
      richTB.RichTextBox.LostFocus += RichTextBox_LostFocus;
      richTB.LostFocus += richTB_LostFocus;
      richTB.RichTextBox.SelectionChanged += RichTextBox_SelectionChanged;

      TextCommandList.StateChanged();
      TextCommandList.StateChanged();

      SetCurrentDropShadowToRichTextBox();
    }

    void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
      // Lets the shared commands refresh their state for the new selection.
      TextCommandList.StateChanged(); 
    }

    void richTB_LostFocus(object sender, RoutedEventArgs e)
    {
      e.Handled = true; 
    }
    void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      e.Handled = true;
    }

    void BindData()
    {
      if (!TextEditOnly)
      {
        // Category names are appended to the combo box, and the one whose id matches the item's
        // category becomes the shown text.
        NameTextBox.Text = MediaItem.MediaName;
        KeywordsTextBox.Text = MediaItem.Keywords;

        foreach (Category c in Categories)
        {
          CategoryComboBox.Items.Add(c.CategoryName);
          if (c.CategoryId == MediaItem.CategoryId)
            CategoryComboBox.Text = c.CategoryName;

        }
      }

      MediaItemStackPanel.Visibility = (TextEditOnly) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

      if (TextEditOnly)
      {
        // Uses the first selected canvas control and loads from it only if it is a text control
        // for this same item; otherwise the editor keeps its current content.
        TextCanvasItemControl control = DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl;
        if (control != null && control.MediaItemId == MediaItem.MediaItemId)
        {
          richTB.LoadXaml(control.RichTextBox.SaveXaml());
          SetCurrentDropShadowToRichTextBox();
        }
      }
      else
      {
        WebClient mywebClient = new WebClient();
        mywebClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);

        // The random Refresh value makes each URL unique, so a cached copy of the file is not
        // returned.
        Uri u = new Uri(UIHelper.RootUrl + String.Format("/GetFile.aspx?file={0}&Refresh={1}", MediaItem.MediaItemId, Guid.NewGuid()));
        mywebClient.OpenReadAsync(u);
      }

      // With a download under way, the window is enabled when it completes.
      IsEnabled = TextEditOnly;
    }

    public TextCanvasItemControl CurrentCanvasControl
    {
      get
      {
        // Null when nothing is selected or when the first selection is not a text control.
        if (DesignerCanvas.CurrentSelection.Count > 0 )
          return DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl ;

        return null;
      }
    }

    public CanvasItem CurrentCanvasItem
    {
      get
      {
        if (CurrentCanvasControl != null)
          return CurrentCanvasControl.CanvasItem;

        return null;
      }
    }

    public bool Save()
    {
      if (TextEditOnly)
        SaveText(null);
      else
      {
        // A category must be typed or picked. An existing text category with that name is used,
        // and only admins may create a new one.
        if (CategoryComboBox.Text.Trim().Length == 0)
        {
            MessageBox.Show("You must select a category.");
          return false;
        }
        Category category = null;

        // The name match is exact and case-sensitive, and only text-type categories are
        // considered.
        var matchingCategories = from c in BaseObjects.Default.Categories where c.CategoryName == CategoryComboBox.Text && c.MediaType == MediaItem.MediaTypes.Text select c;

        if (matchingCategories.Count() == 0)
        {
          if (UIHelper.CurrentCustomer.IsAdmin)
            category = AddCategory();
          else
          {
              MessageBox.Show("Please select from one of the existing text categories to continue.");
            return false; 
          }
        }
        else
          category = matchingCategories.First();

        SaveText(category);
      }

      // Text-only saves also return true, since they need no category.
      return true;
    }

    private void SaveText(Category category)
    {
      // The task holds the editor's drop shadow; its string form becomes the item's Effect in full
      // mode or the canvas item's ActionText in text-only mode.
      DropShaddowTask task = new DropShaddowTask();

      task.DropShadowEffect = richTB.RichTextBox.BitmapEffect as DropShadowBitmapEffect;

      if (!TextEditOnly)
      {

        // A non-admin editing an admin item does not overwrite it: the customer's link to that
        // item is deleted and the item is saved under a new id as a new item, which then becomes
        // the customer's own.
        if (!UIHelper.CurrentCustomer.IsAdmin && MediaItem.IsAdmin)
        {
          new CustomerMediaItem() {MediaItemId = MediaItem.MediaItemId, CustomerId = UIHelper.CurrentCustomer.CustomerId}.Delete();
          MediaItem.MediaItemId = Guid.NewGuid();
          MediaItem.IsNew = true;
        }
        MediaItem.MediaName = NameTextBox.Text;
        MediaItem.CategoryId = category.CategoryId;
        MediaItem.Keywords = KeywordsTextBox.Text + " "; // My stored proc needs for there to be a space at the end. 
        MediaItem.Effect = task.ToString();
        MediaItem.MediaType = MediaItem.MediaTypes.Text;
        MediaItem.IsAdmin = UIHelper.CurrentCustomer.IsAdmin; 
        MediaItem.Save();


        // IsNew is read after Save, so the item joins the project's list only if Save leaves the
        // flag set.
        if (MediaItem.IsNew)
        {
          if (UIHelper.ProjectObjects.MediaItems != null)
            UIHelper.ProjectObjects.MediaItems.Add(MediaItem);
        }

        List<ObjectParameter> list = new List<ObjectParameter>();
        // The body is sent apart from the item record, keyed by the item id as a string, through
        // the SaveTextFile work call.
        list.Add(ObjectParameter.GetObjectParameter(MediaItem.MediaItemId.ToString(), richTB.DocumentBody));

        Person person = new Person();
        BusinessHelper.DoWork("SaveTextFile", list, person);

        // Non-admins get a link row, with its own fresh id, between their customer id and the
        // item.
        if (!UIHelper.CurrentCustomer.IsAdmin)
          new CustomerMediaItem() { CustomerMediaItemId = Guid.NewGuid(), MediaItemId = MediaItem.MediaItemId, CustomerId = UIHelper.CurrentCustomer.CustomerId }.Save();

      }

      if (TextEditOnly)
      {
        TextCanvasItemControl control = DesignerCanvas.CurrentSelection[0] as TextCanvasItemControl;

        // The effect, body and Html are written only if the selected canvas control still shows
        // this item; otherwise nothing is written, but the window still closes.
        if (control != null && control.MediaItemId == MediaItem.MediaItemId)
        {
          control.CanvasItem.ActionText = task.ToString();
          control.ApplyEffect(control.CanvasItem);
          control.RichTextBox.DocumentBody = richTB.DocumentBody;
          control.CanvasItem.Html = richTB.DocumentBody;
          _isChanged = false;
        }
      }

      try
      {
        // Closing from here skips the prompt; any exception from Close is caught, so a save that
        // already completed still reports success.
        _suppressCloseSaveMessage = true;
        Close();
      }
      catch (Exception) { }
    }

    public IEnumerable<Category> Categories
    {
      get
      {
        if (_categories == null)
          _categories = from c in BaseObjects.Default.Categories where c.MediaType == MediaItem.MediaTypes.Text select c;

        return _categories;
      }
    }
    Category AddCategory()
    {
      // The new category takes the name typed in the combo box and is saved before joining the
      // shared list.
      Category category = new Category() { CategoryId = Guid.NewGuid(), MediaType = MediaItem.MediaTypes.Text, CategoryName = CategoryComboBox.Text };
      category.Save();
      BaseObjects.Default.Categories.Add(category);
      _categories = null;
      return category;
    }

    private void C1ToolbarButton_Click(object sender, RoutedEventArgs e)
    {
      // A refused save keeps the window open with its edits still marked as changed.
      if (Save())
        _isChanged = false;
    }

    private static LifelongCommands _lifelongCommands;

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Unless SaveText closed the window, the user is asked. Cancel keeps it open, No closes
      // without saving, and Yes saves only if text changed; a refused save keeps the window open.
      if (!_suppressCloseSaveMessage)
      {
          MessageBoxResult r = MessageBox.Show("Would you like to save your changes before closing?", "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

          if (r == MessageBoxResult.Cancel)
          {
              e.Cancel = true;
              return;
          }

          if (_isChanged && r == MessageBoxResult.Yes)
              if (!Save())
                  e.Cancel = true;
      }
    }

    private void richTB_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Any text change marks the window as changed; only a save or a completed download clears
      // the flag.
      _isChanged = true;
    }
  }
}
