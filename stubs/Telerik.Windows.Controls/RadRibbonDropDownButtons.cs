// Stand-in for Telerik RadControls for WPF: RadRibbonDropDownButton and RadRibbonSplitButton, ribbon buttons that open
// their DropDownContent in a WPF popup below the button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A click opens the drop-down; DropDownClosed is raised when it closes again (a click elsewhere, or a menu item
    /// chosen in it).
    /// </summary>
    public class RadRibbonDropDownButton : RadRibbonButton
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadRibbonDropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent(
            "DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadRibbonDropDownButton));

        private readonly Popup dropDown;
        private readonly ContentControl dropDownHost = new ContentControl();

        public RadRibbonDropDownButton()
        {
            dropDown = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = new Border
                {
                    Background = SystemColors.MenuBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = dropDownHost
                }
            };
            dropDown.Closed += (sender, e) => RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
            dropDown.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((sender, e) => dropDown.IsOpen = false));
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        /// <summary>
        /// Whether a click on the button itself opens the drop-down.
        /// </summary>
        internal virtual bool OpensOnClick
        {
            get { return true; }
        }

        internal void OpenDropDown()
        {
            dropDown.IsOpen = true;
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (OpensOnClick)
            {
                OpenDropDown();
            }
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRibbonDropDownButton)d).dropDownHost.Content = e.NewValue;
        }
    }

    /// <summary>
    /// The button part raises Click; the arrow part beside the caption opens the drop-down.
    /// </summary>
    public class RadRibbonSplitButton : RadRibbonDropDownButton
    {
        public RadRibbonSplitButton()
        {
            var caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            caption.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text") { Source = this });

            // The arrow is a button of its own: it takes the mouse press, so the outer button does not click.
            var arrow = new Button
            {
                Content = "\u25BE",
                Padding = new Thickness(2, 0, 2, 0),
                Margin = new Thickness(4, 0, 0, 0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                Focusable = false
            };
            arrow.Click += (sender, e) =>
            {
                e.Handled = true;
                OpenDropDown();
            };

            var panel = new DockPanel();
            DockPanel.SetDock(arrow, Dock.Right);
            panel.Children.Add(arrow);
            panel.Children.Add(caption);
            Content = panel;
        }

        internal override bool OpensOnClick
        {
            get { return false; }
        }
    }
}
