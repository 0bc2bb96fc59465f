// Replacement for the remote evidence server that the program reads base data from through
// RemoteServer and RestHandler (app setting RemoteServerHost). It listens on 127.0.0.1 and
// answers each REST command RemoteServer sends with TransferUnit JSON, computed from the data
// file it is given at start.
namespace EvidenceServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text.Json;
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

    public sealed class RemoteEvidenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly EvidenceData data;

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
            byte[] body = Answer(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
            context.Response.StatusCode = body == null ? 404 : 200;
            context.Response.ContentType = "application/json";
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
                    return Unit(data.CombinedSortitionSystems);
                case "SortitionConfigurations":
                    return Unit(data.SortitionConfigurations);
                case "Diploma":
                    var diploma = data.Diplomas.FirstOrDefault(d => d.Id == Int(args, "DiplomaId"));
                    return Unit(diploma == null ? null : diploma.Content);
                default:
                    return null;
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
