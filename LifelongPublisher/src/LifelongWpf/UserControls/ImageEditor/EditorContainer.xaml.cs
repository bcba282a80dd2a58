/*
 * Hosts a mask or border control in a window and reports the user's choice: Save marks Saved and
 * raises one save event with the stored control as sender before closing, while Cancel just
 * closes.
 */
namespace LifelongWpf.UserControls.ImageEditor
{
    using Border;
    using LifelongWpf.UserControls.Mask;
    using System;
    using System.Windows;

    public partial class EditorContainer
    {
        public EditorContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays false when the window is closed through Cancel.
        /// </summary>
        public bool Saved;

        public MaskControl Mask;
        public BorderControl Border;

        public event EventHandler SaveMask;
        public event EventHandler SaveBorder;

        public void AddMask(MaskControl content)
        {
            Mask = content;
            ContentControl.Children.Add(content);
        }

        public void AddBorder(BorderControl content)
        {
            Border = content;
            ContentControl.Children.Add(content);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Saved = true;
            // Only one event fires; if both have handlers, SaveMask wins and SaveBorder is
            // skipped.
            if (SaveMask != null)
                SaveMask(Mask, null);
            else if (SaveBorder != null)
                SaveBorder(Border, null);
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
