namespace Lifelong.Silverlight.UserControls
{
    using Lifelong.BusinessTier;

    /// <summary>
    /// A library whose tiles (ImageLibraryButton, ImageLibraryButtonSTL) ask it how to show
    /// themselves, and which they tell to search again after a change.
    /// </summary>
    public interface ILibrary
    {
        bool CheckEditable();
        bool CheckMyMode();
        bool CheckAdmin();
        MediaItem.MediaTypes GetMediaType();
        void Search();
    }
}
