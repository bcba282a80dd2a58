namespace Lifelong.BusinessTier
{
    /// <summary>
    /// An observer that a list runs once its load has ended.
    /// </summary>
    public interface ILoadHandler
    {
        void Execute(ILoadable sender);
    }
}
