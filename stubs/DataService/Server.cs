// Stand-in for the product's data web service, which can't be had here: it answers the
// DataService proxy's SOAP calls from the tables of data.xml, receives FileSender's chunked
// uploads, serves the stored files at Getimage.aspx and GetFile.aspx and the printer port
// prefixes of its Printers table at printers/printers.html. Data lives in memory.
namespace DataServiceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml.Linq;
    using Lifelong.BusinessTier;

    public class Server
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly Guid LoggedOutKey = new Guid("11111111-1111-1111-1111-111111111111");

        private readonly XElement data;
        private readonly Dictionary<Guid, MemoryStream> uploads = new Dictionary<Guid, MemoryStream>();
        private HttpListener listener;

        /// <summary>
        /// Files by name: finished uploads under their token, and what SaveResourceFile and
        /// SaveTextFile store under their parameter's name.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public Server(string dataFile)
        {
            data = XElement.Load(dataFile);
        }

        public XElement Table(string name)
        {
            return data.Elements("table").FirstOrDefault(t => (string)t.Attribute("name") == name);
        }

        /// <summary>
        /// Listens at the prefix, e.g. http://127.0.0.1:8085/
        /// </summary>
        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(delegate()
            {
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(delegate { Handle(context); });
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
            HttpListenerResponse response = context.Response;
            byte[] answer;
            try
            {
                if (path.EndsWith("/getimage.aspx") || path.EndsWith("/getfile.aspx"))
                {
                    string name = context.Request.QueryString[path.EndsWith("/getimage.aspx") ? "image" : "file"] ?? string.Empty;
                    lock (data)
                    {
                        Files.TryGetValue(name, out answer);
                    }
                    if (answer == null)
                    {
                        response.StatusCode = 404;
                        answer = new byte[0];
                    }
                    response.ContentType = "application/octet-stream";
                }
                else if (path.EndsWith("/printers/printers.html"))
                {
                    // The prefixes of the printer ports that non-draft prints may go to, joined with '|'.
                    lock (data)
                    {
                        answer = Encoding.UTF8.GetBytes(string.Join("|", Table("Printers").Elements("row").Select(r => Field(r, "Prefix"))));
                    }
                    response.ContentType = "text/html; charset=utf-8";
                }
                else
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    answer = Encoding.UTF8.GetBytes(path.EndsWith("/filereceiver.ashx") ? Upload(body) : Call(body));
                    response.ContentType = "text/xml; charset=utf-8";
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                response.ContentType = "text/xml; charset=utf-8";
                answer = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)))).ToString());
            }
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer, 0, answer.Length);
            response.Close();
        }

        /// <summary>
        /// One SOAP 1.1 call of the proxy: ExecuteXml, GetCreditsAvailable or ReduceCredits.
        /// </summary>
        private string Call(string body)
        {
            XElement call = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
            XNamespace ns = call.Name.Namespace;
            string method = call.Name.LocalName;
            string result;
            lock (data)
            {
                if (method == "ExecuteXml")
                {
                    result = ExecuteXml((string)call.Element(ns + "query"),
                        call.Element(ns + "paramNames").Elements().Select(e => e.Value.TrimStart('@')).ToList(),
                        call.Element(ns + "paramValues").Elements().Select(ParameterValue).ToList());
                }
                else
                {
                    XElement customer = Table("Customers").Elements("row").FirstOrDefault(
                        r => Field(r, "CustomerId") == Field(call, ns + "customerId"));
                    double credits = customer == null ? 0 : double.Parse(Field(customer, "Credits").Length == 0 ? "0" : Field(customer, "Credits"), CultureInfo.InvariantCulture);
                    if (method == "ReduceCredits" && customer != null)
                    {
                        credits -= double.Parse(Field(call, ns + "amount"), CultureInfo.InvariantCulture);
                        customer.SetAttributeValue("Credits", credits.ToString("R", CultureInfo.InvariantCulture));
                    }
                    else if (method != "GetCreditsAvailable" && method != "ReduceCredits")
                    {
                        throw new InvalidOperationException("Unknown method " + method);
                    }
                    result = credits.ToString("R", CultureInfo.InvariantCulture);
                }
            }
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
                new XElement(Soap + "Body", new XElement(ns + (method + "Response"), new XElement(ns + (method + "Result"), result)))).ToString();
        }

        /// <summary>
        /// A parameter as text: null for nil, "True"/"False" for booleans, base64 for bytes.
        /// </summary>
        private static string ParameterValue(XElement value)
        {
            if ((string)value.Attribute(Xsi + "nil") == "true")
                return null;
            string type = (string)value.Attribute(Xsi + "type") ?? string.Empty;
            return type.EndsWith(":boolean") ? bool.Parse(value.Value).ToString() : value.Value;
        }

        private static string Field(XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);
            XElement child = attribute == null ? element.Element(name) : null;
            string text = attribute != null ? attribute.Value : child != null ? child.Value : string.Empty;
            return text == "{null}" ? string.Empty : text;
        }

        private string ExecuteXml(string query, List<string> names, List<string> values)
        {
            List<XElement> rows = new List<XElement>();
            if (!query.StartsWith("["))
            {
                // SaveResourceFile (bytes) and SaveTextFile (text) keep each value under its name.
                for (int i = 0; i < names.Count; i++)
                    Files[names[i]] = query == "SaveResourceFile" ? Convert.FromBase64String(values[i] ?? string.Empty) : Encoding.UTF8.GetBytes(values[i] ?? string.Empty);
                return Answer(null, rows);
            }

            string[] parts = query.Trim('[', ']').Split(new[] { '_' }, 2);
            string verb = parts[1];
            XElement table = Table(parts[0]);
            if (table == null)
            {
                table = new XElement("table", new XAttribute("name", parts[0]), new XAttribute("columns", string.Join(" ", names)));
                data.Add(table);
            }
            string[] columns = ((string)table.Attribute("columns")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string now = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);

            Func<string, string> parameter = name => names.Contains(name) ? values[names.IndexOf(name)] ?? string.Empty : string.Empty;
            if (verb == "Save")
            {
                // A row is keyed by the table's key columns (else the first parameter); its whole
                // columns keep whole numbers. A new customer product row keeps the product's own columns.
                string[] key = ((string)table.Attribute("key") ?? names[0]).Split(' '), whole = ((string)table.Attribute("whole") ?? string.Empty).Split(' ');
                XElement row = table.Elements("row").FirstOrDefault(r => key.All(k => Field(r, k) == values[names.IndexOf(k)]));
                if (row == null)
                {
                    XElement product = parts[0] == "CustomerProducts" ? table.Elements("row").FirstOrDefault(r => Same(Field(r, "ProductId"), parameter("ProductId"))) : null;
                    row = product == null ? new XElement("row") : new XElement(product);
                    row.SetAttributeValue("CreatedDate", now);
                    table.Add(row);
                }
                for (int i = 0; i < names.Count; i++)
                    row.SetAttributeValue(names[i], values[i] == null ? "{null}" : whole.Contains(names[i])
                        ? Math.Round(double.Parse(values[i], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture) : values[i]);
                row.SetAttributeValue("ModifiedDate", now);
                rows.Add(row);
                return Answer(table, rows);
            }

            if (verb == "MarkRead")
            {
                // Records that the customer read the message.
                ExecuteXml("[CustomerMessages_Save]", names, values);
                return Answer(null, rows);
            }

            if (query == "[CustomerProducts_ReadByCustomerId]")
            {
                // Every product once: the customer's row, else the product unavailable to the customer.
                foreach (IGrouping<string, XElement> product in table.Elements("row").GroupBy(r => Field(r, "ProductId").ToLowerInvariant()))
                {
                    XElement row = product.FirstOrDefault(r => Same(Field(r, "CustomerId"), parameter("CustomerId")));
                    if (row == null)
                    {
                        row = new XElement(product.First());
                        row.SetAttributeValue("CustomerProductId", null);
                        row.SetAttributeValue("CustomerId", null);
                        row.SetAttributeValue("IsAvailable", false.ToString());
                    }
                    rows.Add(row);
                }
                return Answer(table, rows);
            }

            if (parts[0] == "Projects" && (verb == "SaveCopy" || verb == "SaveText"))
                return CopyProject(table, values[names.IndexOf("SourceProjectId")], values[names.IndexOf("ProjectId")], verb == "SaveText", now);

            // Login finds the user by address and password, and records the version that logged in.
            bool login = verb == "Login";
            bool search = verb.Contains("Search");
            foreach (XElement row in table.Elements("row").ToList())
            {
                bool match = true;
                for (int i = 0; i < names.Count; i++)
                {
                    if (!columns.Contains(names[i]) || (login && names[i] == "Version") || (verb == "SaveSession" && names[i] != "CustomerUserId") || verb == "ReadShape")
                        continue;
                    string field = Field(row, names[i]), value = values[i] ?? string.Empty;
                    match &= search && names[i] == "Keywords"
                        ? Regex.IsMatch(field, "^" + Regex.Escape(value).Replace("%", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        : string.Equals(field, value, StringComparison.OrdinalIgnoreCase) && (names[i] != "Password" || field == value);
                }
                if (!match || !Joined(query, row, parameter))
                    continue;

                if (verb.StartsWith("Delete"))
                {
                    row.Remove();
                    continue;
                }
                if (login)
                {
                    row.SetAttributeValue("Version", values[names.IndexOf("Version")]);
                }
                else if (verb == "SaveSession")
                {
                    // A session taken over elsewhere answers the logged-out key, unless Force.
                    string stored = Field(row, "LoginKey"), key = values[names.IndexOf("LoginKey")];
                    if (!bool.Parse(values[names.IndexOf("Force")]) && stored.Length > 0 && new Guid(stored) != Guid.Empty && stored != key)
                    {
                        XElement answer = new XElement(row);
                        answer.SetAttributeValue("LoginKey", LoggedOutKey.ToString());
                        rows.Add(answer);
                        continue;
                    }
                    row.SetAttributeValue("LoginKey", key);
                    row.SetAttributeValue("ModifiedDate", now);
                }
                else if (query == "[Pages_ReadByCustomerId]")
                {
                    // The customer's own title and order of the page, where stored.
                    XElement mine = Table("CustomerPages").Elements("row").FirstOrDefault(r => Same(Field(r, "PageId"), Field(row, "PageId")) && Same(Field(r, "CustomerId"), parameter("CustomerId")));
                    XElement answer = new XElement(row);
                    foreach (string column in new[] { "PageTitle", "PageIndex" })
                        if (mine != null && Field(mine, column).Length > 0)
                            answer.SetAttributeValue(column, Field(mine, column));
                    rows.Add(answer);
                    continue;
                }
                else if (query == "[MediaItems_ReadBySearch]")
                {
                    // Added: whether the searching customer keeps the item.
                    XElement answer = new XElement(row);
                    answer.SetAttributeValue("IsAdded", Has("CustomerMediaItems", "MediaItemId", Field(row, "MediaItemId"), "CustomerId", parameter).ToString());
                    rows.Add(answer);
                    continue;
                }
                rows.Add(row);
            }
            return Answer(table, rows);
        }

        /// <summary>
        /// The rules of the reads that look into other tables: whether the row belongs in the answer.
        /// </summary>
        private bool Joined(string query, XElement row, Func<string, string> parameter)
        {
            Func<string, string, string, string, bool> any = (table, column, id, by) => Has(table, column, id, by, parameter);
            switch (query)
            {
                case "[Messages_ReadByCustomer]":
                    // Leaves out what the customer has read.
                    return !any("CustomerMessages", "MessageId", Field(row, "MessageId"), "CustomerId");
                case "[Projects_ReadByProductIdAndCategoryId]":
                    // Themes: projects made for no person.
                    return Field(row, "PersonId").Length == 0 || new Guid(Field(row, "PersonId")) == Guid.Empty;
                case "[MediaItems_ReadByProjectId]":
                    // The items that the project's canvas items use.
                    return any("CanvasItems", "MediaItemId", Field(row, "MediaItemId"), "ProjectId");
                case "[MediaItems_ReadBySearch]":
                    // My mode: the customer's own items; else the shared ones, which no customer keeps as its own.
                    return bool.Parse(parameter("IsMyMode")) ? any("CustomerMediaItems", "MediaItemId", Field(row, "MediaItemId"), "CustomerId")
                        : Field(row, "IsAdmin") == true.ToString() || !any("CustomerMediaItems", "MediaItemId", Field(row, "MediaItemId"), null);
                case "[CanvasItems_ReadAllShapes]":
                    // Shape-style items, whose CanvasId is the media item they style.
                    return any("MediaItems", "MediaItemId", Field(row, "CanvasId"), null);
                case "[CanvasItems_ReadShape]":
                    return Same(Field(row, "CanvasId"), parameter("MediaItemId"));
            }
            return true;
        }

        /// <summary>
        /// Whether the table has a row whose column holds the id (and, if named, whose "by" column holds that parameter).
        /// </summary>
        private bool Has(string table, string column, string id, string by, Func<string, string> parameter)
        {
            return Table(table).Elements("row").Any(r => Same(Field(r, column), id) && (by == null || Same(Field(r, by), parameter(by))));
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the source project's canvas items (only its text items for a text layout) into
        /// the target, items inside a copied frame staying inside its copy; a whole copy takes the
        /// source's borders too. Answers the target project.
        /// </summary>
        private string CopyProject(XElement projects, string source, string target, bool textOnly, string now)
        {
            XElement items = Table("CanvasItems");
            List<XElement> copied = items.Elements("row").Where(r => string.Equals(Field(r, "ProjectId"), source, StringComparison.OrdinalIgnoreCase)
                && (!textOnly || Field(r, "CanvasItemType") == ((int)CanvasItem.DesignType.Text).ToString())).ToList();
            Dictionary<string, string> ids = copied.ToDictionary(r => Field(r, "CanvasItemId").ToLowerInvariant(), r => Guid.NewGuid().ToString());
            foreach (XElement row in copied)
            {
                XElement copy = new XElement(row);
                string canvas = Field(row, "CanvasId").ToLowerInvariant();
                copy.SetAttributeValue("CanvasItemId", ids[Field(row, "CanvasItemId").ToLowerInvariant()]);
                copy.SetAttributeValue("CanvasId", ids.ContainsKey(canvas) ? ids[canvas] : Field(row, "CanvasId"));
                copy.SetAttributeValue("ProjectId", target);
                copy.SetAttributeValue("CreatedDate", now);
                copy.SetAttributeValue("ModifiedDate", now);
                items.Add(copy);
            }
            Func<string, XElement> project = id => projects.Elements("row").FirstOrDefault(r => string.Equals(Field(r, "ProjectId"), id, StringComparison.OrdinalIgnoreCase));
            List<XElement> rows = new List<XElement>();
            if (project(target) != null)
            {
                if (!textOnly && project(source) != null)
                    project(target).SetAttributeValue("Borders", Field(project(source), "Borders"));
                rows.Add(project(target));
            }
            return Answer(projects, rows);
        }

        /// <summary>
        /// The rows as an objects document: every column, with "{null}" for an empty field, and
        /// the server's date in a CurrentDate column.
        /// </summary>
        private static string Answer(XElement table, List<XElement> rows)
        {
            XElement objects = new XElement("objects");
            if (table != null)
            {
                string[] columns = ((string)table.Attribute("columns")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Concat(new[] { "CreatedDate", "ModifiedDate" }).ToArray();
                foreach (XElement row in rows)
                {
                    XElement answer = new XElement("object");
                    foreach (string column in columns)
                    {
                        string value = column == "CurrentDate" ? DateTime.Now.ToString("s", CultureInfo.InvariantCulture) : Field(row, column);
                        answer.SetAttributeValue(column, value.Length == 0 ? "{null}" : value);
                    }
                    objects.Add(answer);
                }
            }
            return objects.ToString();
        }

        /// <summary>
        /// One message of FileSender: a chunk, checked against its hash and appended, or the
        /// finish, checked against the whole file's hash and stored under the token.
        /// </summary>
        private string Upload(string body)
        {
            lock (data)
            {
                string top = Utility.GetTopElement(body);
                if (top == "ChunkUploadRequest")
                {
                    ChunkUploadRequest chunk = (ChunkUploadRequest)Utility.DeserializeXml(typeof(ChunkUploadRequest), body);
                    UploadResponse response = new UploadResponse { Token = chunk.Token, Status = Enums.ResponsStatus.Success };
                    if (chunk.Token == Guid.Empty)
                    {
                        response.Status = Enums.ResponsStatus.Fail;
                        response.Message = "The upload has no token.";
                    }
                    else if (Utility.GetSHA256Hash(chunk.Chunk) != chunk.Hash)
                    {
                        response.Status = Enums.ResponsStatus.FailChunkHashCheck;
                    }
                    else
                    {
                        if (!uploads.ContainsKey(chunk.Token))
                            uploads[chunk.Token] = new MemoryStream();
                        uploads[chunk.Token].Write(chunk.Chunk, 0, chunk.Chunk.Length);
                    }
                    return Utility.SerializeXml(response);
                }

                FinishRequest finish = (FinishRequest)Utility.DeserializeXml(typeof(FinishRequest), body);
                FinishResponse done = new FinishResponse { Status = Enums.ResponsStatus.Fail, Message = "Unknown upload." };
                MemoryStream file;
                if (finish != null && uploads.TryGetValue(finish.Token, out file))
                {
                    uploads.Remove(finish.Token);
                    if (Utility.GetSHA256Hash(file.ToArray()) != finish.FullHash)
                    {
                        done.Status = Enums.ResponsStatus.FailFullHashCheck;
                        done.Message = "Invalid file hash.";
                    }
                    else
                    {
                        Files[finish.Token.ToString()] = file.ToArray();
                        done.Status = Enums.ResponsStatus.Success;
                        done.Message = null;
                        done.NewFilename = finish.Token + finish.Extension;
                    }
                }
                return Utility.SerializeXml(done);
            }
        }
    }
}
