using System.Windows;
using System.Windows.Controls;

using Lifelong.Silverlight.UI;
using Lifelong.BusinessTier;



namespace LifelongWpf.UserControls
{
    public partial class PageEdit : Window
    {    
    }
}
