using System;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// Fire this event from you state object to update the upload progress of the file sent.
    /// </summary>
    public class FileSenderProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set this object to the current step value
        /// </summary>
        public int CurrentStep { get; set; }

        /// <summary>
        /// Get/Set TotalSteps value
        /// </summary>
        public int TotalSteps { get; set; }

        /// <summary>
        /// Get/Set StatusMessage value
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// Constructor for event args
        /// </summary>
        public FileSenderProgressChangedEventArgs()
        {
        }

        /// <summary>
        /// Constructor for step and total
        /// </summary>
        /// <param name="step"></param>
        /// <param name="total"></param>
        public FileSenderProgressChangedEventArgs(int step, int total)
        {
            // No range check is made; callers supply a step between zero and the total.
            CurrentStep = step;
            TotalSteps = total;
        }
    }
}
