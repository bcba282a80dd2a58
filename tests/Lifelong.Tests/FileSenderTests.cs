/*
 * Sends files through FileSender to the fixture's FileReceiver.ashx and checks the completion
 * status it reports. FileSender needs a Dispatcher, so one background thread runs a dispatcher
 * loop that every test here shares. The Send helper builds a sender for each call, records the
 * Completed event's arguments and waits up to 20 seconds for them. The success test checks the
 * bytes the server received, the hash FileSender writes into the MediaItem and the saved
 * MediaItems row. The failure test covers a refused upload, an unreachable server and a page that
 * is not the receiver.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;
using Lifelong.BusinessTier;
using Xunit;

namespace Lifelong.Tests
{
    public class FileSenderTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture service;

        /// <summary>
        /// Mono runs one dispatcher loop a process, so the tests share this one.
        /// </summary>
        private static readonly Dispatcher dispatcher = StartDispatcher();

        /// <summary>
        /// The thread publishes its own dispatcher and then blocks in Dispatcher.Run to pump it.
        /// The ready wait makes sure started is set before it is returned. IsBackground keeps the
        /// loop from holding the process open.
        /// </summary>
        private static Dispatcher StartDispatcher()
        {
            Dispatcher started = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            new Thread(delegate()
            {
                started = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            ready.WaitOne();
            return started;
        }

        public FileSenderTests(ServiceFixture service)
        {
            this.service = service;
        }

        private FileSenderCompletedEventArgs Send(MediaItem media, byte[] file, string uri = null)
        {
            FileSenderCompletedEventArgs result = null;
            ManualResetEvent completed = new ManualResetEvent(false);
            // With no uri given, the upload goes to the fixture's receiver.
            FileSender sender = new FileSender(dispatcher) { Uri = new Uri(uri ?? service.Url + "FileReceiver.ashx"), ImageMetaInfo = media };
            // The handler is attached before Send, so a fast completion is not missed.
            sender.Completed += delegate(object s, FileSenderCompletedEventArgs e) { result = e; completed.Set(); };
            sender.Send(file);
            Assert.True(completed.WaitOne(20000));
            return result;
        }

        [Fact]
        public void AFileIsUploadedInChunksAndItsMediaItemSaved()
        {
            // 250000 bytes whose value i*7 wraps around modulo 256, so the upload spans more than
            // one chunk and the content varies along the file.
            byte[] file = Enumerable.Range(0, 250000).Select(i => (byte)(i * 7)).ToArray();
            MediaItem media = new MediaItem { MediaItemId = Guid.NewGuid(), MediaName = "Photo" };
            FileSenderCompletedEventArgs result = Send(media, file);

            Assert.Equal(FileSender.SendStatus.Success, result.Status);
            Assert.Equal(file, service.Server.Files[media.MediaItemId.ToString()]);
            // The expected hash is the base64 SHA-256 of the file with "/" replaced by "_".
            Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(file)).Replace("/", "_"), media.Hash);
            Assert.True(ServiceFixture.WaitFor(() => service.Row("MediaItems", r => (string)r.Attribute("Hash") == media.Hash) != null));
        }

        [Fact]
        public void AChunkTheServerRefusesFailsTheUpload()
        {
            // The upload uses a default MediaItem with no id set, and the server refuses its
            // chunk.
            FileSenderCompletedEventArgs result = Send(new MediaItem(), new byte[] { 1, 2, 3 });
            Assert.Equal(FileSender.SendStatus.Failed, result.Status);

            // A server that can't be reached, or that answers with another page, fails it too.
            result = Send(new MediaItem(), new byte[] { 1, 2, 3 }, "http://127.0.0.1:" + ServiceFixture.FreePort() + "/FileReceiver.ashx");
            Assert.Equal(FileSender.SendStatus.Failed, result.Status);
            result = Send(new MediaItem(), new byte[] { 1, 2, 3 }, service.Url + "Printers/printers.html");
            Assert.Equal(FileSender.SendStatus.Failed, result.Status);
        }
    }
}
