/*
 * Groups constant values shared by the UI, nested by area such as products.
 */
namespace Lifelong.Silverlight
{
    public class UIConstants
    {
        public class Products
        {
            public static System.Guid TwoUpFolder = new System.Guid("00000000-0000-0000-0000-000000000000");
        }
    }
}
