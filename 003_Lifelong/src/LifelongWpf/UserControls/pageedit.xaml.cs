using System.Windows;
using System.Windows.Controls;

using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.BaseObjects;
using Lifelong.BusinessTier;

using Lifelong.Adorners;


namespace LifelongWpf.UserControls
{
    public partial class PageEdit : Window
    {    
    }
}
