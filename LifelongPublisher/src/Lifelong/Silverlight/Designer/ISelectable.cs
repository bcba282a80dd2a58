namespace Lifelong.Silverlight.Designer
{
    /// <summary>
    /// An element of the designer that can be selected.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }

        void Select(bool value);
    }
}
