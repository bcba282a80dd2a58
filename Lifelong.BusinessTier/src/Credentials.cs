/*
 * Data contract that pairs a username with a password so both can be serialized together.
 */
namespace Lifelong.BusinessTier
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Credentials
    {
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

    }
}
