using System;

namespace Lifelong.BusinessTier
{
    public delegate void FileSenderProgressChangedEventHandler(object sender, FileSenderProgressChangedEventArgs e);

    public delegate void FileSenderCompletedEventHandler(object sender, FileSenderCompletedEventArgs e);

    /// <summary>
    /// Outcome of an upload: the status, the server's message or the transport error, and the
    /// name the server gave the file.
    /// </summary>
    public class FileSenderCompletedEventArgs : EventArgs
    {
        public Exception Error { get; set; }

        public FileSender.SendStatus Status { get; set; }

        public string Message { get; set; }

        public string NewFilename { get; set; }
    }
}
