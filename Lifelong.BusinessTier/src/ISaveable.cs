namespace Lifelong.BusinessTier
{
    using System.Collections.Generic;

    /// <summary>
    /// An object that knows whether it needs saving and saves itself.
    /// </summary>
    public interface ISaveable
    {
        bool DoSave();

        void Save();

        List<string> GetErrors();
    }
}
