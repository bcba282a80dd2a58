namespace Lifelong.BusinessTier
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// An object or list that BusinessHelper fills from a query result, or from a credits number.
    /// </summary>
    public interface ILoadable
    {
        event EventHandler Loaded;

        bool CheckLoading();

        void Load(XDocument document);

        void Load(int value);

        void Load(double value);
    }
}
