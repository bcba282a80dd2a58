/*
 * Uploads a byte array to an HTTP handler in chunks of 102400 bytes. Each chunk is POSTed as an
 * XML-serialized ChunkUploadRequest carrying the chunk, its SHA-256 hash, the save path and the id
 * from ImageMetaInfo, and a FinishRequest with the hash of the whole file follows the last chunk.
 * Send starts a chain of asynchronous calls: SendNextChunk or FinishUpload builds _Message,
 * BeginSendRequest opens a POST, WriteToRequestStream writes it, and ReadResponseStream routes the
 * reply by its root XML element to ProcessUploadResponse or ProcessFinishResponse, which send the
 * next message or end the upload. Only one request is in flight at a time because _Message,
 * _CurrentWriteLength, FilePosition and _RetryCount are shared along the chain. The callbacks run
 * off the UI thread, so every event is raised through the dispatcher given to the constructor.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.IO;
using System.Net;
using System.Threading;
using System.Text;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// One instance runs one upload at a time; calling Send again while a chain is running would
    /// replace the stream and counters the pending callbacks read. ImageMetaInfo and FileSavePath
    /// must be set before Send.
    /// </summary>
    public sealed class FileSender : IDisposable
    {
        #region Events
        /// <summary>
        /// The public events only forward to the private backing events, which OnProgressChanged
        /// and OnCompleted check for null before queuing them on the dispatcher.
        /// </summary>
        public event FileSenderProgressChangedEventHandler ProgressChanged
        {
            add { _ProgressChanged += value; }
            remove { _ProgressChanged -= value; }
        }

        public event FileSenderCompletedEventHandler Completed
        {
            add { _Completed += value; }
            remove { _Completed -= value; }
        }

        private event FileSenderProgressChangedEventHandler _ProgressChanged;
        private event FileSenderCompletedEventHandler _Completed;
        #endregion

        #region Properties
        /// <summary>
        /// Steps is the chunk count computed by Send, and CurrentStep rises by one per accepted
        /// chunk; both are passed in FileSenderProgressChangedEventArgs.
        /// </summary>
        public int Steps { get; set; }

        public int CurrentStep { get; set; }

        public long FileLength { get; set; }

        /// <summary>
        /// Offset of the next chunk to read; it advances only when the server accepts a chunk, so a
        /// retry rereads the same bytes.
        /// </summary>
        public long FilePosition { get; set; }

        /// <summary>
        /// Number of resends allowed for one chunk after its first attempt; with the default of 4 a
        /// chunk is sent at most five times.
        /// </summary>
        public int ChunkRetryAttempts { get; set; }

        /// <summary>
        /// Endpoint that every chunk and finish request is POSTed to; the constructor sets a
        /// default that callers can replace before Send.
        /// </summary>
        public Uri Uri { get; set; }

        public string FileSavePath { get; set; }

        /// <summary>
        /// Status reported in FileSenderCompletedEventArgs; the code in this class reports only
        /// Failed and Success.
        /// </summary>
        public enum SendStatus
        {
            Cancelled = 1,
            Failed = 2,
            Success = 3
        };

        #endregion

        #region Local Variables
        /// <summary>
        /// The memory stream based on the source image
        /// </summary>
        private System.IO.MemoryStream _FileStream;
        /// <summary>
        /// The object holding the file information that we are sending our request to
        /// </summary>
        public IImageSave ImageMetaInfo;

        /// <summary>
        /// Message to be sent to the handler as a request using the streams
        /// </summary>
        private string _Message;

        /// <summary>
        /// Number of bytes to send
        /// </summary>
        private int _CurrentWriteLength = 0;

        /// <summary>
        /// The number of times we have retried a chunk in a row - we drop out eventually
        /// </summary>
        private int _RetryCount;

        /// <summary>
        /// The UI Thread
        /// </summary>
        private System.Windows.Threading.Dispatcher _UIDispatcher;
        #endregion

        /// <summary>
        /// The dispatcher should belong to the thread that must receive ProgressChanged and
        /// Completed, since every event is queued onto it with BeginInvoke.
        /// </summary>
        public FileSender(System.Windows.Threading.Dispatcher controlDispatcher)
        {
            FilePosition = 0;
            Steps = 0;
            CurrentStep = 0;
            FileLength = 0;
            ChunkRetryAttempts = 4;
            _CurrentWriteLength = 0;

            _UIDispatcher = controlDispatcher; 
            Uri = new Uri("http://www.uploads.example/FileReceiver.ashx");
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream, resets the counters and starts the first chunk; it
        /// returns once the first request is started, and the outcome arrives later through
        /// Completed.
        /// </summary>
        public void Send(Byte[] fileBytes)
        {
            _FileStream = new MemoryStream(fileBytes);
            _RetryCount = 0;
            FileLength = fileBytes.Length;
            FilePosition = 0;
            // Example: 250000 bytes gives Steps = ceil(250000 / 102400) = 3, sent as chunks of
            // 102400, 102400 and 45200 bytes.
            Steps = (int)Math.Ceiling((double)FileLength / 102400);
            CurrentStep = 0;

            SendNextChunk();
        }

        /// <summary>
        /// Reads up to 102400 bytes from FilePosition, trims the buffer to the bytes read and
        /// serializes a ChunkUploadRequest for BeginSendRequest. Each call counts as an attempt in
        /// _RetryCount, retries of the same chunk included.
        /// </summary>
        private void SendNextChunk()
        {
            _RetryCount++;

            // maximum of chunk size at a time.
            Byte[] buffer = new byte[102400];

            // create a new position - just in case.
            // this covers a few situations.
            if (FilePosition != _FileStream.Position)
            {
                // After a failed chunk the previous read has already moved the stream past it, so
                // the stream is moved back to FilePosition to resend the same bytes.
                _FileStream.Seek(FilePosition, SeekOrigin.Begin);
            }
            // Kept so ProcessUploadResponse can advance FilePosition by exactly the number of
            // bytes in the chunk the server accepted.
            _CurrentWriteLength = _FileStream.Read(buffer, 0, 102400);

            if (_CurrentWriteLength != 102400)
            {
                // this means we are at the end.
                // if the write length is 0, we just do nothing as all data is sent
                if (_CurrentWriteLength > 0)
                {
                    // we need to readjust the size of the array now.
                    Byte[] newBuffer = new byte[_CurrentWriteLength];

                    // Copying to an exact-size array makes both the hash and the serialized chunk
                    // cover only the bytes read, not the zero tail of the 102400-byte buffer.
                    for (int i = 0; i < _CurrentWriteLength; i++)
                    {
                        newBuffer[i] = buffer[i];
                    }

                    // now we clear - and the new buffer stays for the transfer 
                    buffer = null;
                    buffer = newBuffer;
                }
            }

            var chunkRequest = new ChunkUploadRequest();
            chunkRequest.Chunk = buffer;
            chunkRequest.FileSavePath = this.FileSavePath;
            // The hash is taken over the trimmed buffer, the same bytes placed in Chunk.
            chunkRequest.Hash = BusinessTier.Utility.GetSHA256Hash(buffer);
            // ImageMetaInfo must be set by now; its id is sent as the token with every chunk and
            // with the finish request.
            chunkRequest.Token = ImageMetaInfo.GetId();
            _Message = BusinessTier.Utility.SerializeXml(chunkRequest);

            BeginSendRequest();
        }

        /// <summary>
        /// Called once FilePosition reaches FileLength: hashes the whole stream, stores that hash
        /// on ImageMetaInfo, disposes the stream and posts a FinishRequest with an empty Extension.
        /// </summary>
        private void FinishUpload()
        {
            // there is no more data
            var finishRequest = new FinishRequest();
            finishRequest.Extension = string.Empty;
            finishRequest.FileSavePath = this.FileSavePath;

            // we need to seek to the position of the memory stream to read the data
            if (_FileStream != null)
            {
                // Reading the chunks left the stream at its end, so it is rewound and the full
                // hash starts at the first byte.
                _FileStream.Seek(0, SeekOrigin.Begin);
            }
            finishRequest.FullHash = Utility.GetSHA256Hash(_FileStream);
            ImageMetaInfo.SetHash(finishRequest.FullHash); //set back to meta to save to database

            // After this the stream cannot be read again, so no chunk can be resent once the
            // finish request has been built.
            _FileStream.Dispose(); // no longer needed...

            finishRequest.Token = ImageMetaInfo.GetId();

            _Message = Utility.SerializeXml(finishRequest);

            BeginSendRequest();
        }

        /// <summary>
        /// A new WebRequest is created for every message, and the request object travels to both
        /// callbacks as the AsyncState.
        /// </summary>
        private void BeginSendRequest()
        {
            WebRequest webRequest = WebRequest.Create(Uri);
            webRequest.Method = "POST";

            // asynchronously get a stream for the request
            webRequest.BeginGetRequestStream(new AsyncCallback(WriteToRequestStream), webRequest);
        }

        /// <summary>
        /// Async callback for the request stream: writes _Message as UTF-8, closes the stream to
        /// end the body, then asks for the response asynchronously.
        /// </summary>
        private void WriteToRequestStream(IAsyncResult result)
        {
            WebRequest webRequest = (WebRequest)result.AsyncState;
            Stream postStream;
            try
            {
                postStream = webRequest.EndGetRequestStream(result);
            }
            catch (WebException ex)
            {
                // An unreachable server ends the upload as Failed, as a failed response does.
                OnCompleted(ex);
                return;
            }

            //Build the stream data and write it to the handler. 
            byte[] messageFragment = System.Text.Encoding.UTF8.GetBytes(_Message);

            // don't need it anymore!
            _Message = null;

            postStream.Write(messageFragment, 0, messageFragment.Length);
            postStream.Close();

            // The body is complete once the stream is closed; the reply is handled in
            // ReadResponseStream.
            webRequest.BeginGetResponse(new AsyncCallback(ReadResponseStream), webRequest);
        }

        /// <summary>
        /// Reads the whole reply as UTF-8 and switches on its root element name, trimmed and
        /// lower-cased, so UploadResponse and uploadresponse both match; any other root ends the
        /// upload as Failed. Only WebException is caught here, and it also ends the upload as
        /// Failed.
        /// </summary>
        private void ReadResponseStream(IAsyncResult result)
        {
            WebRequest webRequest = (WebRequest)result.AsyncState;

            try
            {
                WebResponse response = webRequest.EndGetResponse(result);
                Stream stream = response.GetResponseStream();

                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                string resultXml = sr.ReadToEnd();
                response.Close();

                //Get XML Tag
                switch (Utility.GetTopElement(resultXml).Trim().ToLower())
                {
                    case "uploadresponse":
                        ProcessUploadResponse(resultXml);
                        break;
                    case "finishresponse":
                        ProcessFinishResponse(resultXml);
                        break;
                    default:
                        OnCompleted(SendStatus.Failed, null, "Invalid response from server");
                        break;
                }

            }
            catch (WebException ex)
            {
                OnCompleted(ex);
            }
        }

        /// <summary>
        /// On Success it saves ImageMetaInfo, which by then holds the full hash from FinishUpload,
        /// raises a last progress event and reports the server's new file name. A failed status
        /// passes on the server message, and XML that does not deserialize as FinishResponse
        /// reports Failed.
        /// </summary>
        void ProcessFinishResponse(string xml)
        {
            FinishResponse response = Utility.DeserializeXml(typeof(FinishResponse), xml) as FinishResponse;

            if (response != null)
            {
                if (response.Status == Enums.ResponsStatus.Success)
                {
                    //add to database on success
                    ImageMetaInfo.Save(); 

                    OnProgressChanged();
                    OnCompleted(SendStatus.Success, response.NewFilename, null);
                }
                else
                {
                    OnCompleted(SendStatus.Failed, null, response.Message);
                }
            }
            else
            {
                OnCompleted(SendStatus.Failed, null, "Invalid response from server");
            }
        }

        /// <summary>
        /// Handles the reply to one chunk: Success accepts it, Fail and FailFullHashCheck end the
        /// upload, and any other status resends the same chunk while retries remain.
        /// </summary>
        void ProcessUploadResponse(string xml)
        {
            UploadResponse response = Utility.DeserializeXml(typeof(UploadResponse), xml) as UploadResponse;
            if (response != null)
            {

                if (response.Status == Enums.ResponsStatus.Success)
                {
                    // Only an accepted chunk moves the offset, by the length just sent, e.g. from
                    // 102400 to 204800.
                    FilePosition += _CurrentWriteLength;

                    // Resetting here makes the retry limit apply to each chunk on its own rather
                    // than to the whole file.
                    _RetryCount = 0;
                    CurrentStep += 1;
                    OnProgressChanged();

                    //do next chunk
                    if (FilePosition < FileLength)
                    {
                        // Each accepted chunk starts the next request from this callback; when
                        // FilePosition equals FileLength, e.g. 250000 after three chunks,
                        // FinishUpload runs instead.
                        SendNextChunk();
                    }
                    else
                    {
                        // no more - finish the upload!
                        FinishUpload();
                    }
                }
                else if (response.Status == Enums.ResponsStatus.Fail
                    || response.Status == Enums.ResponsStatus.FailFullHashCheck)
                {
                    if (response.Status == Enums.ResponsStatus.Fail)
                    {
                        OnCompleted(SendStatus.Failed, null, "Failed: " + response.Message);
                    }
                    else
                    {
                        OnCompleted(SendStatus.Failed, null, "Failed: Invalid file hash. Please resend file.");
                    }
                }
                else
                {
                    //verification failed...retry if below maximum
                    if (_RetryCount <= ChunkRetryAttempts)
                    {
                        // _RetryCount rose with each send of this chunk: the first send makes it
                        // 1, failures at counts 1 to 4 resend, and a failure at count 5 exceeds
                        // the default limit of 4 and ends with Failed.
                        SendNextChunk();
                    }
                    else
                    {
                        OnCompleted(SendStatus.Failed, null, "Uploaded attempt failed. Please try again later.");
                    }
                }
            }
            else
            {
                OnCompleted(SendStatus.Failed, null, "Invalid response from server.");
            }
        }

        /// <summary>
        /// Queues the progress event on the dispatcher with a null sender and the current step and
        /// total; nothing is queued when no handler is attached.
        /// </summary>
        private void OnProgressChanged()
        {
            if (_ProgressChanged != null)
            {
                var dlg = new FileSenderProgressChangedEventHandler(this._ProgressChanged);
                var arg = new FileSenderProgressChangedEventArgs(CurrentStep, Steps);
                this._UIDispatcher.BeginInvoke(DispatcherPriority.Normal, dlg, null, arg);
            }
        }

        /// <summary>
        /// Reports a transport error as Failed, carrying the exception and its message.
        /// </summary>
        private void OnCompleted(Exception ex)
        {
            if (_Completed != null)
            {
                var dlg = new FileSenderCompletedEventHandler(this._Completed);
                var arg = new FileSenderCompletedEventArgs();
                arg.Error = ex;
                arg.Status = SendStatus.Failed;
                arg.Message = ex.Message;
                this._UIDispatcher.BeginInvoke(DispatcherPriority.Normal, dlg, null, arg);
            }
        }

        /// <summary>
        /// Reports an outcome decided from the server reply; callers pass newFilename only on
        /// Success and a message only on failure.
        /// </summary>
        private void OnCompleted(SendStatus status, string newFilename, string message)
        {
            if (_Completed != null)
            {
                var dlg = new FileSenderCompletedEventHandler(this._Completed);
                var arg = new FileSenderCompletedEventArgs();
                arg.NewFilename = newFilename;
                arg.Status = status;
                arg.Message = message;
                this._UIDispatcher.BeginInvoke(DispatcherPriority.Normal, dlg, null, arg);
            }
        }

        /// <summary>
        /// Does nothing when Send was never called and no stream exists.
        /// </summary>
        public void Dispose()
        {
            if (_FileStream != null)
                _FileStream.Dispose();
        }        
    }

    /// <summary>
    /// Serialized as the final POST body; it carries the same Token as every chunk and the SHA-256
    /// hash of the whole file.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class FinishRequest
    {
        [System.Runtime.Serialization.DataMember]
        public string FullHash { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Extension { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Guid Token { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string FileSavePath { get; set; }
    }

    /// <summary>
    /// Reply to the finish request; NewFilename is handed to Completed on success.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class FinishResponse : ResponseBase
    {
        [System.Runtime.Serialization.DataMember]
        public string NewFilename { get; set; }
    }

    /// <summary>
    /// Minimal IImageSave: GetId and GetKey expose Id, while SetHash and Save have empty bodies, so
    /// as ImageMetaInfo it keeps no hash and saves nothing when an upload finishes.
    /// </summary>
    public class ImageMetaData : IImageSave
    {
        public Guid Id;

        public void SetHash(string hash)
        {
        }

        public Guid GetId()
        {
            return Id;
        }

        public string GetKey()
        {
            return Id.ToString();
        }

        public void Save()
        {
        }
    }

    /// <summary>
    /// A RESTed response to our request
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class UploadResponse : ResponseBase
    {
        [System.Runtime.Serialization.DataMember]
        public Guid Token { get; set; }
    }

    /// <summary>
    /// Shared reply fields: Status picks the branch in ProcessUploadResponse and
    /// ProcessFinishResponse, and Message is passed on through Completed when the server reports a
    /// failure.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ResponseBase
    {
        [System.Runtime.Serialization.DataMember]
        public Enums.ResponsStatus Status { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Message { get; set; }
    }
}
