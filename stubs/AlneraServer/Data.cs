// Replacement of the company's web API: the data it serves (data.json), the store tree and the hourly figures.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlneraServer
{
    public class Data
    {
        static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        [JsonPropertyName("_comment")] public string Comment { get; set; }
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<Language> Languages { get; set; } = new List<Language>();
        /// <summary>Label texts: language id, then label key.</summary>
        public Dictionary<string, Dictionary<string, string>> Labels { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public List<VersionRecord> Versions { get; set; } = new List<VersionRecord>();
        public List<User> Users { get; set; } = new List<User>();
        public List<Level> Levels { get; set; } = new List<Level>();
        public List<Node> Nodes { get; set; } = new List<Node>();
        public List<Menu> Menus { get; set; } = new List<Menu>();
        public List<Measure> Measures { get; set; } = new List<Measure>();
        public List<Outlook> Outlooks { get; set; } = new List<Outlook>();
        public Pattern Figures { get; set; }
        public List<Category> DiaryCategories { get; set; } = new List<Category>();
        public List<DiaryEntry> Diary { get; set; } = new List<DiaryEntry>();
        public OccupancyRules Occupancy { get; set; }
        public List<Zone> Zones { get; set; } = new List<Zone>();
        public List<Setting> Settings { get; set; } = new List<Setting>();
        public List<Visit> Visits { get; set; } = new List<Visit>();

        public static Data Load(string path) => JsonSerializer.Deserialize<Data>(File.ReadAllText(path), FileJson);

        public void Save(string path) => File.WriteAllText(path, JsonSerializer.Serialize(this, FileJson));

        public Node Node(int id) => Nodes.FirstOrDefault(n => n.Id == id);

        public Level LevelOf(Node n) => Levels.First(l => l.Id == n.Level);

        public bool IsStore(Node n) => LevelOf(n).Order == 6;

        /// <summary>The node and every node below it, in the order of the file.</summary>
        public List<Node> Subtree(int id) => Nodes.Where(n => Chain(n.Id).Any(c => c.Id == id)).ToList();

        /// <summary>The nodes from the top of the tree down to the node.</summary>
        public List<Node> Chain(int id)
        {
            var chain = new List<Node>();
            for (var n = Node(id); n != null; n = Node(n.Parent))
                chain.Insert(0, n);
            return chain;
        }

        public List<Node> StoresUnder(int id) => Subtree(id).Where(IsStore).ToList();

        /// <summary>Traffic, transactions and sales of a store in one hour of a day. Figures exist for the
        /// last Figures.Days days, counted back from today, and today only for the hours already over.</summary>
        public (int Traffic, int Transactions, decimal Sales) Hour(Node store, DateTime day, int hour)
        {
            var f = Figures;
            int back = (DateTime.Today - day.Date).Days, i = hour - f.Open;
            if (store.Traffic == 0 || i < 0 || i >= f.Hours.Count || back < 0 || back > f.Days || (back == 0 && hour >= DateTime.Now.Hour))
                return (0, 0, 0m);
            int W(int k) => 100 + f.Wobble[(store.Id * 7 + back * 5 + i * 3 + k) % f.Wobble.Count];
            int traffic = (int)Math.Round(store.Traffic * f.Weekdays[(int)day.DayOfWeek] / 100.0 * f.Hours[i] / 100.0 * W(0) / 100.0);
            int transactions = (int)Math.Round(traffic * store.Conversion / 100.0 * W(1) / 100.0);
            return (traffic, transactions, Math.Round(transactions * store.Atv * W(2) / 100m, 2));
        }

        /// <summary>Sums of the stores under a node over the days from..to, and over the given hours only when hours is set.</summary>
        public (int Traffic, int Transactions, decimal Sales) Sum(int nodeId, DateTime from, DateTime to, Func<int, bool> hours = null)
        {
            int traffic = 0, transactions = 0;
            decimal sales = 0;
            foreach (var store in StoresUnder(nodeId))
                for (var day = from.Date; day <= to.Date; day = day.AddDays(1))
                    for (int h = 0; h < 24; h++)
                    {
                        if (hours != null && !hours(h))
                            continue;
                        var x = Hour(store, day, h);
                        traffic += x.Traffic;
                        transactions += x.Transactions;
                        sales += x.Sales;
                    }
            return (traffic, transactions, sales);
        }
    }

    public class Company { public string Id { get; set; } public string Client { get; set; } public string Currency { get; set; } public string Email { get; set; } public Dictionary<string, string> Subject { get; set; } }
    public class Language { public int Id { get; set; } public string Name { get; set; } public string Display { get; set; } }
    public class VersionRecord { public int Id { get; set; } public string Platform { get; set; } public string VersionNo { get; set; } public string ReleaseDate { get; set; } public string Description { get; set; } public string RootUrl { get; set; } public bool IsActive { get; set; } public bool IsForceUpdate { get; set; } }
    public class User
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string Company { get; set; }
        /// <summary>The top node the user sees.</summary>
        public int Root { get; set; }
        public int Language { get; set; }
        public int PreferredStore { get; set; }
        /// <summary>Measure ids in the user's order ("1,3,2,...").</summary>
        public string Measures { get; set; }
        /// <summary>How many measures the screens show.</summary>
        public int MeasureCount { get; set; }
        public string Outlook { get; set; }
        /// <summary>Menu order and state ("MenuID:1,MenuID:0,..."); menus not named come after, enabled.</summary>
        public string Menus { get; set; }
    }
    public class Level { public int Id { get; set; } public int Order { get; set; } public string Label { get; set; } }
    public class Node
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Parent { get; set; }
        public int Level { get; set; }
        /// <summary>Stores: traffic of an average day, conversion rate in %, average transaction value.</summary>
        public int Traffic { get; set; }
        public double Conversion { get; set; }
        public decimal Atv { get; set; }
    }
    public class Menu { public int Id { get; set; } public string Name { get; set; } public string Image { get; set; } }
    public class Measure { public int Id { get; set; } public string Type { get; set; } public string Label { get; set; } public string Image { get; set; } }
    public class Outlook { public int Id { get; set; } public string Name { get; set; } public int Weeks { get; set; } }
    /// <summary>How the hourly figures are spread: first opening hour, share of the day per opening hour (%),
    /// weight per weekday (Sunday first, %), a repeating list of deviations (%), and how many days back they go.</summary>
    public class Pattern { public int Open { get; set; } public List<int> Hours { get; set; } public List<int> Weekdays { get; set; } public List<int> Wobble { get; set; } public int Days { get; set; } }
    public class Category { public int Id { get; set; } public Dictionary<string, string> Name { get; set; } public List<Comment> Comments { get; set; } }
    public class Comment { public int Id { get; set; } public Dictionary<string, string> Name { get; set; } }
    public class DiaryEntry { public string User { get; set; } public int Node { get; set; } public string Date { get; set; } public string From { get; set; } public string To { get; set; } public int Comment { get; set; } public string Notes { get; set; } }
    public class OccupancyRules { public int Minutes { get; set; } public string NoData { get; set; } public List<OccupancyLevel> Levels { get; set; } }
    /// <summary>A band of occupancy in % of capacity (below Below), its colour and the event raised when it is entered.</summary>
    public class OccupancyLevel { public int Id { get; set; } public int Below { get; set; } public string Colour { get; set; } public string Event { get; set; } public string Message { get; set; } }
    /// <summary>A zone of a store; readings are taken every Occupancy.Minutes, the last one now.</summary>
    public class Zone { public int Id { get; set; } public int Store { get; set; } public string Code { get; set; } public string Name { get; set; } public int Capacity { get; set; } public int ShowPage { get; set; } public List<int> Readings { get; set; } }
    public class Setting { public int Id { get; set; } public string Name { get; set; } public string Value { get; set; } }
    public class Visit { public string User { get; set; } public string Menu { get; set; } }
}
