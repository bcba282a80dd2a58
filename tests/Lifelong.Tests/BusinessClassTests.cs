/*
 * Runs the business-tier classes end to end against the local data service that ServiceFixture
 * starts from the data.xml seed, and checks what they read, save and copy. Reads that finish
 * through a Loaded event go through the Read helper, which blocks until the event fires. Saves
 * don't signal when they finish, so the tests poll the server's XML tables with
 * ServiceFixture.WaitFor and Row until the row shows up. xUnit gives the class one shared fixture,
 * so rows that one test writes or edits stay there for the tests that run after it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Lifelong.BusinessTier;
using Xunit;

namespace Lifelong.Tests
{
    /// <summary>
    /// The business classes the program uses, through the data service stand-in and its seed.
    /// </summary>
    public class BusinessClassTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// Ids of seed rows for the folder product, its page and that page's canvas; the section
        /// test below only passes if data.xml links these three.
        /// </summary>
        private static readonly Guid FolderId = new Guid("5e3d6a1c-0001-4000-8000-000000000001");
        private static readonly Guid FolderPageId = new Guid("5e3d6a1c-0300-4000-8000-000000000001");
        private static readonly Guid FolderCanvasId = new Guid("5e3d6a1c-0004-4000-8000-000000000001");

        private readonly ServiceFixture service;

        public BusinessClassTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// The handler is attached before read runs, so a Loaded raised early, even inside read
        /// itself, still leaves the event set; a wait of more than ten seconds fails the test.
        /// </summary>
        private static void Read(Action<EventHandler> subscribe, Action read)
        {
            ManualResetEvent loaded = new ManualResetEvent(false);
            subscribe(delegate { loaded.Set(); });
            read();
            Assert.True(loaded.WaitOne(10000));
        }

        [Fact]
        public void ACustomerIsReadWithItsEndDateAndItsCreditsAreReduced()
        {
            XElement row = service.Row("Customers", "CustomerId", ServiceFixture.CustomerId);
            // row.Parent is the table, so this locks the same object that ServiceFixture.Row and
            // the server lock, and the edit can't overlap a request that is reading the table.
            lock (row.Parent.Parent)
            {
                // The seed values are overwritten first, so the assertions below show ReadById and
                // GetCreditsAvailable read the table and not defaults.
                row.SetAttributeValue("EndDate", "2031-05-01T00:00:00");
                row.SetAttributeValue("Credits", "5");
            }

            Customer customer = new Customer { CustomerId = ServiceFixture.CustomerId };
            customer.ReadById();
            Assert.Equal(new DateTime(2031, 5, 1), customer.EndDate);
            // CurrentDate is not set in the row, yet it has a value after the read.
            Assert.True(customer.CurrentDate.HasValue);

            customer.GetCreditsAvailable();
            Assert.Equal(5, customer.Credits);
            // Credits hold fractions: 5 − 1.5 leaves 3.5.
            customer.ReduceCredits(1.5);
            Assert.Equal(3.5, customer.Credits);
        }

        [Fact]
        public void ACustomersProductsAreReadAndTheirAvailabilitySaved()
        {
            Products products = new Products();
            Read(h => products.Loaded += h, () => products.ReadByCustomerId(ServiceFixture.CustomerId, false));
            Product book = products.Single(p => p.ProdType == Product.ProductType.Book);
            Assert.Equal(Page.PageTypes.Book, book.DefaultPageType);
            // The seed's book product defaults to the Book page type and starts out available.
            Assert.True(book.IsAvailable);

            book.IsAvailable = false;
            // SaveAvailable does not signal completion, so the flag is polled until the
            // CustomerProducts row holds the text "False".
            book.SaveAvailable(ServiceFixture.CustomerId);
            Assert.True(ServiceFixture.WaitFor(() => (string)service.Row("CustomerProducts", "ProductId", book.ProductId).Attribute("IsAvailable") == "False"));

            Products again = new Products();
            Read(h => again.Loaded += h, () => again.ReadByCustomerId(ServiceFixture.CustomerId, false));
            Assert.False(again.Single(p => p.ProductId == book.ProductId).IsAvailable);
            // A second read with the same arguments returns as many products as the first, so a
            // product marked unavailable is still listed.
            Assert.Equal(products.Count, again.Count);
        }

        [Fact]
        public void AProjectIsSavedReadByPersonAndCopied()
        {
            // A fresh person id means ReadByPerson returns only the projects this test creates.
            Guid personId = Guid.NewGuid();
            Project project = new Project { ProjectId = Guid.NewGuid(), ProductId = FolderId, CustomerId = ServiceFixture.CustomerId, PersonId = personId, ProjectName = "Rose" };
            // SetBorder writes the project, so the test waits for its Projects row before reading
            // it back.
            project.SetBorder(FolderCanvasId, "Feathered");
            Assert.True(ServiceFixture.WaitFor(() => service.Row("Projects", "ProjectId", project.ProjectId) != null));

            Projects projects = new Projects();
            Read(h => projects.Loaded += h, () => projects.ReadByPerson(personId));
            Project read = projects.Single();
            Assert.Equal("Rose", read.ProjectName);
            Assert.Equal("Feathered", read.GetBorder(FolderCanvasId));
            // A canvas with no border returns an empty string, not null.
            Assert.Equal(string.Empty, read.GetBorder(Guid.NewGuid()));

            // The source project gets a canvas item so there is something for SaveCopy to carry
            // over.
            CanvasItem item = new CanvasItem { CanvasItemId = Guid.NewGuid(), ProjectId = project.ProjectId, Html = "<p/>" };
            item.Save();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("CanvasItems", "CanvasItemId", item.CanvasItemId) != null));
            Project copy = new Project { ProjectId = Guid.NewGuid(), ProductId = FolderId, CustomerId = ServiceFixture.CustomerId, PersonId = personId, ProjectName = "Rose 2" };
            // SaveCopy raises Loaded on the copy once it is done; after that the copy is no longer
            // new and has the source's borders.
            Read(h => copy.Loaded += h, () => copy.SaveCopy(project.ProjectId));
            Assert.False(copy.IsNew);
            Assert.Equal("Feathered", copy.GetBorder(FolderCanvasId));
            CanvasItems copiedItems = new CanvasItems();
            Read(h => copiedItems.Loaded += h, () => copiedItems.ReadByProjectId(copy.ProjectId));
            Assert.Equal("<p/>", copiedItems.Single().Html);
            Projects both = new Projects();
            Read(h => both.Loaded += h, () => both.ReadByPerson(personId));
            // Sorting the names makes the check independent of the order the service returns the
            // projects in.
            Assert.Equal(new[] { "Rose", "Rose 2" }, both.Select(p => p.ProjectName).OrderBy(n => n));
        }

        [Fact]
        public void APersonIsSavedWithFieldValuesAndRead()
        {
            Person person = new Person { CustomerId = ServiceFixture.CustomerId, PersonName = "Ann Lee", BirthDate = "May 1, 1930" };
            person.Save();
            PersonFields fields = new PersonFields();
            Read(h => fields.Loaded += h, () => fields.ReadAll());
            PersonField birthPlace = fields.Single(f => f.FieldName == "BirthPlace");
            PersonFieldValues values = new PersonFieldValues();
            values.Add(new PersonFieldValue { PersonFieldValueId = Guid.NewGuid(), PersonFieldId = birthPlace.PersonFieldId, PersonId = person.PersonId, Value = "Springfield" });
            values.Save();
            // The person and the field value are saved separately, so the test waits for both
            // rows.
            Assert.True(ServiceFixture.WaitFor(() => service.Row("PersonFieldValues", "PersonId", person.PersonId) != null && service.Row("Persons", "PersonId", person.PersonId) != null));

            Persons persons = new Persons();
            Read(h => persons.Loaded += h, () => persons.ReadByCustomer(ServiceFixture.CustomerId));
            Person read = persons.Single(p => p.PersonId == person.PersonId);
            Assert.Equal("May 1, 1930", read.BirthDate);
            // Neither Active nor Archived is set on the object before it is saved; these are the
            // values the read returns.
            Assert.True(read.Active);
            Assert.False(read.Archived);

            PersonFieldValues readValues = new PersonFieldValues();
            Read(h => readValues.Loaded += h, () => readValues.ReadByPerson(person.PersonId));
            Assert.Equal("Springfield", readValues.GetValue(birthPlace));
            // A field with no stored value returns an empty string.
            Assert.Equal(string.Empty, readValues.GetValue(fields.Single(f => f.FieldName == "DeathPlace")));
        }

        [Fact]
        public void PageCanvasSectionsAreReadByMarginAndProduct()
        {
            PageCanvasSections sections = new PageCanvasSections();
            Read(h => sections.Loaded += h, () => sections.ReadByMarginIdAndProductId(ServiceFixture.CustomerId, FolderId));
            PageCanvasSection section = sections.Single(s => s.PageId == FolderPageId);
            Assert.Equal(FolderCanvasId, section.CanvasId);
            Assert.True(section.ShowInDesigner);
            Assert.True(section.Print);
        }

        [Fact]
        public void APrintRecordIsSavedAndListed()
        {
            // The record's id is never set here; the row is looked up by whatever id the record
            // holds after Save.
            UserPrintHistoryRecord record = new UserPrintHistoryRecord { CustomerId = ServiceFixture.CustomerId, CustomerUserId = ServiceFixture.UserId, PageId = FolderPageId, PageTitle = "Page 1", Copies = 2 };
            record.Save();
            Assert.True(ServiceFixture.WaitFor(() => service.Row("UserPrintHistory", "UserPrintHistoryRecordId", record.UserPrintHistoryRecordId) != null));

            UserPrintHistory history = new UserPrintHistory();
            Read(h => history.Loaded += h, () => history.ReadByCustomerId(ServiceFixture.CustomerId));
            UserPrintHistoryRecord read = history.Single(r => r.UserPrintHistoryRecordId == record.UserPrintHistoryRecordId);
            Assert.Equal(2, read.Copies);
            Assert.False(read.NonDraftPrint);
            // CreatedDate is never set by the test, so it is filled in by the save or the read.
            Assert.True(read.CreatedDate.HasValue);
        }
    }
}
