/*
 * Wraps the HttpWebResponse of a request as a WebResponse whose stream is decompressed when the
 * server sent gzip content. GetResponseStream reads the whole gzip body into memory and returns
 * that buffer rewound to its start. Any other encoding gets the raw network stream. ContentLength
 * reports the buffered length once a non-empty buffer exists, and the server's length before that,
 * so its value depends on whether GetResponseStream has run.
 */
namespace Lifelong.BusinessTier
{
    using System.Net;

    public class HttpWebResponseDecompressed : WebResponse
    {
        HttpWebResponse m_response;
        System.IO.MemoryStream m_decompressedStream;

        public HttpWebResponseDecompressed(WebRequest request)
            : base()
        {
            this.m_response = (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// Use this constructor with the IAsyncResult from BeginGetResponse, because the request is
        /// finished here with EndGetResponse.
        /// </summary>
        public HttpWebResponseDecompressed(WebRequest request, System.IAsyncResult result)
            : base()
        {
            this.m_response = (HttpWebResponse)request.EndGetResponse(result);
        }

        public override long ContentLength
        {
            get
            {
                // Before GetResponseStream runs, or when decompression gave no bytes, the server's
                // length is returned. For example, a 1,200-byte gzip body that inflates to 5,000
                // bytes reports 1,200 at first and 5,000 afterwards.
                if ((m_decompressedStream == null) ||
                    (m_decompressedStream.Length == 0))
                    return m_response.ContentLength;

                return m_decompressedStream.Length;
            }
            set
            {
                this.m_response.ContentLength = value;
            }
        }

        public override string ContentType
        {
            get
            {
                return this.m_response.ContentType;
            }
            set
            {
                this.m_response.ContentType = value;
            }
        }

        public override System.Uri ResponseUri
        {
            get
            {
                return this.m_response.ResponseUri;
            }
        }

        public override WebHeaderCollection Headers
        {
            get
            {
                return this.m_response.Headers;
            }
        }

        public override System.IO.Stream GetResponseStream()
        {
            System.IO.Stream gzipStream = null;

            // Create Decompression Stream
            // based on the Content Encoding
            if (m_response.ContentEncoding == "gzip")
                gzipStream = new System.IO.Compression.GZipStream(m_response.GetResponseStream(),
                                                 System.IO.Compression.CompressionMode.Decompress);

            // gzipStream stays null unless ContentEncoding is exactly "gzip", so any other
            // encoding, such as deflate, skips straight to returning the raw stream.
            if (gzipStream != null)
            {
                m_decompressedStream = new System.IO.MemoryStream();

                // Reads in 4096-byte blocks until Read returns 0. Only the count each Read reports
                // is copied, because a block can come back partly filled.
                int bufferSize = 4096;
                int size = bufferSize;
                byte[] buffer = new byte[bufferSize];
                while (true)
                {
                    size = gzipStream.Read(buffer, 0, bufferSize);
                    if (size > 0)
                    {
                        m_decompressedStream.Write(buffer, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }
                // Writing leaves the position at the end, so without this rewind the caller would
                // read nothing.
                m_decompressedStream.Seek(0, System.IO.SeekOrigin.Begin);
                // Closing the gzip stream also closes the inner network stream, while the memory
                // buffer stays open for the caller.
                gzipStream.Close();

                // return the decompressed stream
                return m_decompressedStream;
            }

            // Not a gzip stream,
            // return the original stream
            return m_response.GetResponseStream();
        }

        /// <summary>
        /// Only the wrapped response is closed here, and the memory buffer is not disposed.
        /// </summary>
        public override void Close()
        {
            this.m_response.Close();
        }

    }
}
