namespace Lifelong.BusinessTier
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Hashes and XML (de)serialization for the upload messages.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// SHA-256 of the bytes, as Base64 text.
        /// </summary>
        public static string GetSHA256Hash(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(data));
            }
        }

        /// <summary>
        /// SHA-256 of the stream from its current position to its end, as Base64 text.
        /// </summary>
        public static string GetSHA256Hash(Stream stream)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(stream));
            }
        }

        public static string SerializeXml(object obj)
        {
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.WriteObject(writer, obj);
            }
            return text.ToString();
        }

        /// <summary>
        /// Returns null for a body that is not a serialized object of the type.
        /// </summary>
        public static object DeserializeXml(Type type, string xml)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    return new DataContractSerializer(type).ReadObject(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Local name of the document's root element, or an empty string when the text is not XML.
        /// </summary>
        public static string GetTopElement(string xml)
        {
            try
            {
                return XDocument.Parse(xml).Root.Name.LocalName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
