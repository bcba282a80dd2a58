/*
 * Carries one chunk of a file upload as a data contract: a Guid token, a hash string, the chunk's
 * bytes and the path where the file is saved.
 */
namespace Lifelong.BusinessTier
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ChunkUploadRequest
    {
        [DataMember]
        public Guid Token { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public byte[] Chunk { get; set; }

        [DataMember]
        public string FileSavePath { get; set; }

    }
}
