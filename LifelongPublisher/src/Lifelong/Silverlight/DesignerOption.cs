/*
 * Holds one option name, given to the constructor and changeable afterwards.
 */
namespace Lifelong.Silverlight
{
    public class DesignerOption
    {
        public DesignerOption(string OptionName)
        {
            this.OptionName = OptionName;
        }

        public string OptionName { get; set; }
    }
}
