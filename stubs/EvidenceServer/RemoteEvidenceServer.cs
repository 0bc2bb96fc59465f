// Replacement for the remote evidence server and its services. It listens on 127.0.0.1 and
// answers, from the data file it is given at start:
// - each REST command RemoteServer sends (app setting RemoteServerHost) with TransferUnit JSON;
// - the SOAP 1.1 calls of the synchronization service (SynchronizationServiceAddress): each table
//   serialized with DataContractSerializer, as the WCF client reads it;
// - ExportResults of the result export service (ExportResultsServiceAddress): it checks that it
//   got a results document and keeps it.
namespace EvidenceServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text.Json;
    using System.Xml;
    using System.Xml.Linq;
    using EvidenceTranserObjects;
    using ZaldaRel.Sortition.Implementation;
    using ZaldaRel.Sortition.Implementation.Combined;

    /// <summary>What the server knows: read from a JSON file.</summary>
    public class EvidenceData
    {
        public List<EventDto> Events { get; set; } = new List<EventDto>();
        public List<AgeCategoryDto> AgeCategories { get; set; } = new List<AgeCategoryDto>();
        public List<WeightCategoryDto> WeightCategories { get; set; } = new List<WeightCategoryDto>();
        public List<UserDto> Users { get; set; } = new List<UserDto>();
        public List<Registration> Registrations { get; set; } = new List<Registration>();
        public List<CombinedSortitionSystem> CombinedSortitionSystems { get; set; } = new List<CombinedSortitionSystem>();
        public List<SortitionConfiguration> SortitionConfigurations { get; set; } = new List<SortitionConfiguration>();
        public List<Diploma> Diplomas { get; set; } = new List<Diploma>();
        public List<ClubDto> Clubs { get; set; } = new List<ClubDto>();
        public List<LocationDto> Locations { get; set; } = new List<LocationDto>();
        public List<CalendarCategoryDto> CalendarCategories { get; set; } = new List<CalendarCategoryDto>();
        public List<AgeCategoryWeightCategoryDto> CategoryWeightCategories { get; set; } = new List<AgeCategoryWeightCategoryDto>();
    }

    public class Registration
    {
        public int EventId { get; set; }
        public int UserId { get; set; }
    }

    public class Diploma
    {
        public int Id { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// A combined system with the members the client reads: its rules go encoded, and setting
    /// them rebuilds the parsed ones, which the client cannot fill.
    /// </summary>
    public class CombinedSystemAnswer
    {
        public int Id { get; set; }
        public int Racers { get; set; }
        public string Description { get; set; }
        public bool UseCorrectionSortition { get; set; }
        public string PlayingSystemEncoded { get; set; }
        public string SortitionSystemEncoded { get; set; }
    }

    public sealed class RemoteEvidenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private const string ServiceNamespace = "http://tempuri.org/";
        private readonly EvidenceData data;

        /// <summary>The results documents that ExportResults accepted, oldest first.</summary>
        public List<string> ExportedResults { get; } = new List<string>();

        public RemoteEvidenceServer(int port, string dataFile)
        {
            data = JsonSerializer.Deserialize<EvidenceData>(File.ReadAllText(dataFile));
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: EvidenceServer PORT DATA.json");
                Environment.Exit(2);
            }
            using (var server = new RemoteEvidenceServer(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("Evidence server on http://127.0.0.1:{0}/ - Enter stops it.", args[0]);
                Console.ReadLine();
            }
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            string soapAction = context.Request.Headers["SOAPAction"];
            byte[] body;
            if (soapAction != null)
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = SoapAnswer(soapAction.Trim('"'), reader.ReadToEnd());
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            else
            {
                body = Answer(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                context.Response.ContentType = "application/json";
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The answer to one command, such as "Events" or "User/UserId=5"; null for an unknown one.</summary>
        public byte[] Answer(string command)
        {
            string[] parts = command.Split(new[] { '/' }, 2);
            var args = parts.Length < 2 ? new Dictionary<string, string>() :
                parts[1].Split('&').Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : string.Empty);
            switch (parts[0])
            {
                case "TestConnection":
                    return Unit("Running");
                case "Events":
                    return Unit(data.Events.ToArray());
                case "Event":
                    return Unit(data.Events.FirstOrDefault(e => e.Id == Int(args, "EventId")) ?? new EventDto());
                case "AgeCategories":
                    return Unit(data.AgeCategories.ToArray());
                case "AgeCategory":
                    return Unit(data.AgeCategories.FirstOrDefault(c => c.Id == Int(args, "AgeCategoryId")) ?? new AgeCategoryDto());
                case "WeightCategory":
                    return Unit(data.WeightCategories.FirstOrDefault(c => c.Id == Int(args, "WeightCategoryId")) ?? new WeightCategoryDto());
                case "User":
                    return Unit(data.Users.FirstOrDefault(u => u.Id == Int(args, "UserId")) ?? new UserDto());
                case "Users":
                    return Unit(FindUsers(args));
                case "UserRegistered":
                    return Unit(data.Registrations.Any(r => r.EventId == Int(args, "EventId") && r.UserId == Int(args, "UserId")));
                case "CombinedSortitionSystems":
                    return Unit(data.CombinedSortitionSystems.Select(c => new CombinedSystemAnswer
                    {
                        Id = c.Id, Racers = c.Racers, Description = c.Description, UseCorrectionSortition = c.UseCorrectionSortition,
                        PlayingSystemEncoded = c.PlayingSystemEncoded, SortitionSystemEncoded = c.SortitionSystemEncoded
                    }).ToList());
                case "SortitionConfigurations":
                    return Unit(data.SortitionConfigurations);
                case "Diploma":
                    var diploma = data.Diplomas.FirstOrDefault(d => d.Id == Int(args, "DiplomaId"));
                    return Unit(diploma == null ? null : diploma.Content);
                default:
                    return null;
            }
        }

        /// <summary>The SOAP envelope answering one service action; null for an unknown one.</summary>
        public byte[] SoapAnswer(string action, string request)
        {
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            switch (operation)
            {
                case "GetTableUser": return Soap(operation, data.Users.ToArray());
                case "GetTableCalendar": return Soap(operation, data.Events.ToArray());
                case "GetTableCategory": return Soap(operation, data.AgeCategories.ToArray());
                case "GetTableCalendarCategory": return Soap(operation, data.CalendarCategories.ToArray());
                case "GetTableWeightCategory": return Soap(operation, data.WeightCategories.ToArray());
                case "GetTableCategoryWeightCategory": return Soap(operation, data.CategoryWeightCategories.ToArray());
                case "GetTableClub": return Soap(operation, data.Clubs.ToArray());
                case "GetTableLocation": return Soap(operation, data.Locations.ToArray());
                case "ExportResults": return Soap(operation, ExportResults(request));
                default: return null;
            }
        }

        private bool ExportResults(string request)
        {
            XNamespace service = ServiceNamespace;
            var document = XDocument.Parse(request).Descendants(service + "data").Select(d => d.Value).FirstOrDefault();
            try
            {
                var results = XDocument.Parse(document ?? string.Empty).Root;
                if (results.Name != "results" || results.Element("sortition") == null || results.Element("fights") == null)
                    return false;
            }
            catch (XmlException)
            {
                return false;
            }
            lock (ExportedResults)
                ExportedResults.Add(document);
            return true;
        }

        private static byte[] Soap<T>(string operation, T result)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement(operation + "Response", ServiceNamespace);
                    new DataContractSerializer(typeof(T), operation + "Result", ServiceNamespace).WriteObject(writer, result);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return stream.ToArray();
            }
        }

        /// <summary>Names match as the local database does: as prefixes, with % standing for any text.</summary>
        private List<UserDto> FindUsers(IDictionary<string, string> args)
        {
            IEnumerable<UserDto> users = data.Users.Where(u => Like(u.LastName, args["LastName"]) && Like(u.FirstName, args["FirstName"]));
            string value;
            if (args.TryGetValue("DateOfBirth", out value) && value.Length > 0)
                users = users.Where(u => u.DateOfBirth.HasValue && u.DateOfBirth.Value.ToString("yyyy-MM-dd") == value);
            if (args.TryGetValue("YearOfBirth", out value))
                users = users.Where(u => u.DateOfBirth.HasValue && u.DateOfBirth.Value.Year == int.Parse(value));
            return users.OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ToList();
        }

        private static bool Like(string text, string pattern)
        {
            string regex = "^" + string.Join(".*", pattern.Split('%').Select(System.Text.RegularExpressions.Regex.Escape)) + ".*$";
            return System.Text.RegularExpressions.Regex.IsMatch(text ?? string.Empty, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private static int Int(IDictionary<string, string> args, string name)
        {
            int value;
            return args.ContainsKey(name) && int.TryParse(args[name], out value) ? value : 0;
        }

        private static byte[] Unit<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(TransferUnit<T>)).WriteObject(stream, new TransferUnit<T> { Data = value });
                return stream.ToArray();
            }
        }
    }
}
