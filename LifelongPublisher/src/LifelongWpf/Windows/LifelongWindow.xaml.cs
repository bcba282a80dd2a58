/*
 * Plain window whose constructor only loads its XAML-defined content and adds no behavior of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.BusinessTier;
using LifelongWpf.Classes;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UserControls;

namespace LifelongWpf.Windows
{
    public partial class LifelongWindow : Window
    {
        #region Constructor
        public LifelongWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
