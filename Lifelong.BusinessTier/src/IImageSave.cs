namespace Lifelong.BusinessTier
{
    using System;

    /// <summary>
    /// The record of a file that FileSender uploads: its id is the upload token, the hash of the
    /// whole file is handed to it, and it is saved once the upload has finished.
    /// </summary>
    public interface IImageSave
    {
        Guid GetId();

        string GetKey();

        void SetHash(string hash);

        void Save();
    }
}
