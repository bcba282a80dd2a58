/*
 * Lets a customer page through their messages one at a time in a rich text editor. Admins can also
 * add, edit, delete and save them. For others the editor is read-only and each message is marked
 * read when left. Loading is asynchronous: InitializeData starts the read, messages_Loaded shows
 * the message at _currentIndex, and moves away from a message go through UnBindData so its editor
 * text is kept. Editor text reaches the server only through the Save button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight
{
    public partial class MessageList : Window
    {
        private Messages _messages;
        /// <summary>
        /// Index into _messages of the message shown in the editor; BindData expects it to be in
        /// range.
        /// </summary>
        private int _currentIndex;

        public enum EditType
        {
            Edit,
            Delete,
            Archive,
            Unarchive
        }

        public EditType CurrentEditType { get; set; }

        public MessageList()
        {
            InitializeComponent();

            UIHelper.MainWindow.Title = "Lifelong Publisher - Your Messages";

            // Closing stores the open editor text and, for non-admins, marks the shown message
            // read; nothing is saved to the server.
            this.Closing += new System.ComponentModel.CancelEventHandler(MessageList_Closing);
        }

        void MessageList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UnBindData();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AdminPanel.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;

            InitializeData();
        }

        /// <summary>
        /// Reloads the whole list from the server and starts again at the first message, discarding
        /// unsaved edits held in the old list.
        /// </summary>
        private void InitializeData()
        {
            this._currentIndex = 0;
            this._messages = new Messages();
            this._messages.Loaded -= new EventHandler(messages_Loaded);
            this._messages.Loaded += new EventHandler(messages_Loaded);
            this._messages.ReadAll(UIHelper.CurrentCustomer.CustomerId);
        }

        void messages_Loaded(object sender, EventArgs e)
        {
            // An empty list gets one blank message so that index 0 exists when BindData runs.
            if (_messages.Count == 0)
                AddNew();

            BindData();
        }

        private void BindData()
        {
            this.rtb.Document.Blocks.Clear();
            this.rtb.LoadXaml(this._messages[this._currentIndex].MessageText);
            // With 3 messages at index 2, Next is disabled and Previous enabled; at index 0 only
            // Next is enabled.
            this.nextMessage.IsEnabled = this._currentIndex < this._messages.Count - 1;
            this.prevMessage.IsEnabled = this._currentIndex > 0;
            this.rtb.RichTextBox.IsReadOnly = !UIHelper.CurrentCustomer.IsAdmin;
        }

        /// <summary>
        /// Must run before _currentIndex changes. It stores the editor text into the message at the
        /// current index and, for non-admins, marks that message read. While the list is still
        /// loading there is no such message and nothing is done.
        /// </summary>
        private void UnBindData()
        {
            if (this._currentIndex >= this._messages.Count)
                return;

            if (!UIHelper.CurrentCustomer.IsAdmin)
                new Messages().MarkRead(UIHelper.CurrentCustomer.CustomerId, _messages[this._currentIndex].MessageId);

            _messages[this._currentIndex].MessageText = this.rtb.SaveXaml();
        }

        /// <summary>
        /// The new message gets a fresh id and becomes the current one; it exists only locally
        /// until Save.
        /// </summary>
        private void AddNew()
        {
            Message message = new Message();
            message.MessageId = Guid.NewGuid();
            this._messages.Add(message);
            _currentIndex = _messages.Count - 1;
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            AddNew();
            BindData();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The default answer is No. After deleting on the server, the list is reloaded and the
            // view returns to the first message.
            if (MessageBox.Show("Are you sure you want to delete this item?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                if (_messages.Count > 0)
                {
                    _messages[_currentIndex].DeleteById();
                    InitializeData();
                }
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // The editor's text is copied into the current message first, then every message in
            // the list is saved, including new ones.
            UnBindData();
            foreach (var message in _messages)
            {
                message.Save();
            }
        }

        private void prevMessage_Click(object sender, RoutedEventArgs e)
        {
            // UnBindData must run before the index moves; the enabled state set by BindData keeps
            // the index in range.
            UnBindData();
            _currentIndex--;
            BindData();
        }

        private void nextMessage_Click(object sender, RoutedEventArgs e)
        {
            UnBindData();
            _currentIndex++;
            BindData();
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
