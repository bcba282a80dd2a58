namespace Lifelong.BusinessTier
{
    using System;

    public class Enums
    {
        /// <summary>
        /// Holds the response that was sent to client.
        /// </summary>
        [Serializable]
        public enum ResponsStatus
        {
            /// <summary>
            /// As response is not set, most likely call was not sucessful
            /// </summary>
            NotSet = 0,
            /// <summary>
            /// The Call has succeeded no errors.
            /// </summary>
            Success = 1,
            /// <summary>
            /// Call was not sucessful
            /// </summary>
            Fail = 20,
            /// <summary>
            /// Full hash check failed, call back with ADD WITH_CHECKPOINTS flag, usually. 
            /// </summary>
            FailFullHashCheck = 21,
            /// <summary>
            /// Chunk hash check failed, when withcheckpoints flag was used, call again to restart file transfer.
            /// </summary>
            FailChunkHashCheck = 22,
            /// <summary>
            /// Failed Authentication
            /// </summary>
            FailAuthentication = 23,
            /// <summary>
            /// Failed in Tracker operation
            /// </summary>
            FailTracker = 24
        }
    }
}
