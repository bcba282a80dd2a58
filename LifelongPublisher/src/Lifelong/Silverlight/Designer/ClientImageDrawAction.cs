/*
 * Subclasses ImageDrawAction, passing the action name and parameter to its base; DoAction takes a
 * bitmap by reference and leaves it unchanged.
 */
using Lifelong.BusinessTier;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lifelong.Silverlight.Designer
{
    public class ClientImageDrawAction : ImageDrawAction
    {
        public ClientImageDrawAction(string ActionName, string ActionParameter) : base(ActionName, ActionParameter)
        {
        }

        public void DoAction(ref WriteableBitmap CurrentImage)
        {
        }
    }
}
