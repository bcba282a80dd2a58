/*
 * Tests CustomerUser login and sessions, forgot-password, margins, canvas and media items, the
 * decompressing response and error reports against the fixture's data service. Completion is
 * observed either through Loaded or Logout events on a ManualResetEvent or by polling the server's
 * tables. The failure test points the static DataService.ServiceUrl at a dead endpoint for a while
 * and restores it in a finally block. The URL is shared by the whole process, which is why
 * ServiceFixture turns off test parallelization for the assembly.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Lifelong.BusinessTier;
using Lifelong.BusinessTier.com.eltador.www;
using Xunit;

namespace Lifelong.Tests
{
    public class BusinessTierTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture service;

        public BusinessTierTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void LoginFindsTheUserOnlyWithTheRightPassword()
        {
            CustomerUser user = new CustomerUser();
            // Login is synchronous: Id, CustomerId and Role can be checked as soon as it returns.
            user.Login(ServiceFixture.Email, ServiceFixture.Password, "1.0");
            Assert.Equal(ServiceFixture.UserId, user.Id);
            Assert.Equal(ServiceFixture.CustomerId, user.CustomerId);
            Assert.Equal(CustomerUser.Roles.User, user.Role);

            CustomerUser wrong = new CustomerUser();
            // A wrong password does not throw; it leaves Id at Guid.Empty.
            wrong.Login(ServiceFixture.Email, "DEMO", "1.0");
            Assert.Equal(Guid.Empty, wrong.Id);
        }

        [Fact]
        public void ASessionTakenOverElsewhereLogsTheOldOneOut()
        {
            CustomerUser first = new CustomerUser();
            first.Login(ServiceFixture.Email, ServiceFixture.Password, "1.0");
            first.LoginKey = Guid.NewGuid();
            ManualResetEvent saved = new ManualResetEvent(false);
            first.Loaded += delegate { saved.Set(); };
            // SaveSession(true) stores first's new LoginKey and raises Loaded when the save is
            // done.
            first.SaveSession(true);
            Assert.True(saved.WaitOne(10000));

            CustomerUser second = new CustomerUser();
            second.Login(ServiceFixture.Email, ServiceFixture.Password, "1.0");
            // A new login reads back the stored key, which proves the first save reached the
            // service.
            Assert.Equal(first.LoginKey, second.LoginKey);
            second.LoginKey = Guid.NewGuid();
            // The event is reused, so it is reset before second's save signals it.
            saved.Reset();
            second.Loaded += delegate { saved.Set(); };
            second.SaveSession(true);
            Assert.True(saved.WaitOne(10000));

            ManualResetEvent loggedOut = new ManualResetEvent(false);
            first.Logout += delegate { loggedOut.Set(); };
            // The stored key now belongs to second, so first, still holding its old key, raises
            // Logout on this call.
            first.SaveSession(false);
            Assert.True(loggedOut.WaitOne(10000));
        }

        [Fact]
        public void ForgotPasswordLeavesAnUnknownAddressNew()
        {
            foreach (string address in new[] { "nobody@example.com", ServiceFixture.Email })
            {
                CustomerUser user = new CustomerUser { EmailAddress = address };
                ManualResetEvent loaded = new ManualResetEvent(false);
                user.Loaded += delegate { loaded.Set(); };
                user.ForgotPassword();
                Assert.True(loaded.WaitOne(10000));
                // Loaded fires for both addresses; only the unknown one leaves the user new,
                // because nothing was read into it.
                Assert.Equal(address != ServiceFixture.Email, user.IsNew);
            }
        }

        [Fact]
        public void AMarginIsSavedReadListedAndDeleted()
        {
            Margin margin = new Margin { MarginId = Guid.NewGuid(), MarginName = "Wide", CustomerId = ServiceFixture.CustomerId };
            margin.Save();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("Margins", "MarginId", margin.MarginId) != null));

            Margin read = new Margin { MarginId = margin.MarginId };
            read.ReadById();
            Assert.Equal("Wide", read.MarginName);
            Assert.False(read.IsNew);

            Margins margins = new Margins();
            ManualResetEvent loaded = new ManualResetEvent(false);
            margins.Loaded += delegate { loaded.Set(); };
            margins.ReadByCustomer(ServiceFixture.CustomerId);
            Assert.True(loaded.WaitOne(10000));
            // Once Loaded has fired, CheckLoading reports that loading has finished.
            Assert.False(margins.CheckLoading());
            Assert.Contains(margins, m => m.MarginId == margin.MarginId);

            read.DeleteById();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("Margins", "MarginId", margin.MarginId) == null));
        }

        [Fact]
        public void AFailedReadStillEndsAndAFailedSaveLeavesTheEditUnsaved()
        {
            // A record that can't be read ends the read with the records before it.
            Guid customer = Guid.NewGuid();
            // Locks the same object the server uses. The fresh customer id makes this bad row the
            // only match, and "none" can't be parsed as a Guid.
            lock (service.Server.Table("Margins").Parent)
                service.Server.Table("Margins").Add(new XElement("row", new XAttribute("MarginId", "none"), new XAttribute("CustomerId", customer)));
            Margins margins = new Margins();
            ManualResetEvent loaded = new ManualResetEvent(false);
            margins.Loaded += delegate { loaded.Set(); };
            margins.ReadByCustomer(customer);
            Assert.True(loaded.WaitOne(10000));
            Assert.False(margins.CheckLoading());

            // A save whose service goes away before answering is not taken as done, and a read
            // from a service that can't be reached ends after its retries.
            string url = DataService.ServiceUrl;
            // Port 0 gets a free port. The listener accepts connections into its backlog but never
            // answers, so the save hangs on its request.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            DataService.ServiceUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/DataService.asmx";
            try
            {
                Address address = new Address { AddressId = Guid.NewGuid(), City = "Springfield" };
                address.Save();
                // Stopping the listener drops the waiting connection, so the save fails instead of
                // completing, and the address stays marked as changed.
                silent.Stop();
                Assert.True(ServiceFixture.WaitFor(() => address.IsChanged));

                margins = new Margins();
                loaded.Reset();
                margins.Loaded += delegate { loaded.Set(); };
                // Nothing listens on the port any more; the longer 20-second wait covers the
                // read's retries before it raises Loaded.
                margins.ReadByCustomer(ServiceFixture.CustomerId);
                Assert.True(loaded.WaitOne(20000));
            }
            finally
            {
                // Restored even when an assertion fails, so the tests after this one reach the
                // fixture's service again.
                DataService.ServiceUrl = url;
            }
        }

        [Fact]
        public void ACanvasItemAndAMediaItemAreSavedAndDeleted()
        {
            // An adorner drag leaves a fractional width, which the service keeps whole.
            CanvasItem item = new CanvasItem { CanvasItemId = Guid.NewGuid(), ProjectId = Guid.NewGuid(), Html = "<p/>", Width = 213.6 };
            item.Save();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("CanvasItems", "CanvasItemId", item.CanvasItemId) != null));
            CanvasItems items = new CanvasItems();
            ManualResetEvent loaded = new ManualResetEvent(false);
            items.Loaded += delegate { loaded.Set(); };
            items.ReadByProjectId(item.ProjectId);
            Assert.True(loaded.WaitOne(10000));
            Assert.Equal("<p/>", items.Single().Html);
            // Math.Round(213.6) is 214, which is the width the read returns.
            Assert.Equal(Math.Round(item.Width), items.Single().Width);
            item.Delete();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("CanvasItems", "CanvasItemId", item.CanvasItemId) == null));

            MediaItem media = new MediaItem { MediaItemId = Guid.NewGuid(), MediaName = "Rose", Keywords = "rose garden", MediaType = MediaItem.MediaTypes.Photo };
            media.Save();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("MediaItems", "MediaItemId", media.MediaItemId) != null));
            MediaItems found = new MediaItems();
            loaded.Reset();
            found.Loaded += delegate { loaded.Set(); };
            // The upper-case pattern with % wildcards finds the keywords "rose garden", so the
            // test relies on the search ignoring case. Single() also requires that no seed media
            // item matches.
            found.ReadBySearch("%GARDEN%", Guid.Empty, MediaItem.MediaTypes.Photo, ServiceFixture.CustomerId, false);
            Assert.True(loaded.WaitOne(10000));
            Assert.Equal(media.MediaItemId, found.Single().MediaItemId);
            MediaItem readMedia = new MediaItem { MediaItemId = media.MediaItemId };
            readMedia.ReadById();
            Assert.Equal("Rose", readMedia.MediaName);
            readMedia.Delete();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("MediaItems", "MediaItemId", media.MediaItemId) == null));
        }

        [Fact]
        public void TheUnzippingResponseClosesTheResponseItWraps()
        {
            // Any page on the fixture's server will do; the test only checks what closing the
            // wrapper does.
            HttpWebResponseDecompressed response = new HttpWebResponseDecompressed(WebRequest.Create(service.Url + "Printers/printers.html"));
            Stream body = response.GetResponseStream();
            response.Close();
            // ThrowsAny also accepts derived types such as ObjectDisposedException, which is what
            // a closed stream usually throws.
            Assert.ThrowsAny<InvalidOperationException>(() => body.ReadByte());
        }

        [Fact]
        public void AnErrorReportIsStored()
        {
            // SendError does not signal completion; the stored row is found by user id, with the
            // text in its ErrorMessage attribute.
            new ErrorMessage().SendError("Boom", ServiceFixture.UserId);
            Assert.True(ServiceFixture.WaitFor(() => service.Row("ErrorMessages", "CustomerUserId", ServiceFixture.UserId) != null));
            Assert.Equal("Boom", (string)service.Row("ErrorMessages", "CustomerUserId", ServiceFixture.UserId).Attribute("ErrorMessage"));
        }
    }
}
