using System;
using System.IO;
using System.Linq;
using AlneraServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace ALNERA.Tests
{
    /// <summary>
    /// Starts the replacement of the company's web API in-process on a free loopback port, on a fresh copy
    /// of its data file, and points ALNERAService at it (ALNERA_SERVICE_URL) before any service is made.
    /// Test classes join it with [Collection(ServerCollection.Name)].
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// The company id sent as the serial key at login; the check ignores case.
        /// </summary>
        public const string Company = "ALNERADEMO";
        WebApplication app;

        /// <summary>Base URL of the running replacement, e.g. http://127.0.0.1:PORT.</summary>
        public string Url { get; private set; }

        /// <summary>The data file the running replacement reads and saves back to.</summary>
        public string DataPath { get; private set; }

        public ServerFixture()
        {
            // The server works on a copy, so it never writes the shipped data file.
            DataPath = FreshDataCopy();
            // Port 0 lets the system pick a free port; the real address is read back after Start.
            app = Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", DataPath });
            app.Start();
            // No trailing slash, so callers append paths starting with "/".
            Url = app.Urls.First().TrimEnd('/');
            // Must be set before any ALNERAService is made, because a service keeps the address it
            // was made with.
            Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", Url);
        }

        /// <summary>A new copy of the data file that ships with the replacement, in the temp folder.</summary>
        public string FreshDataCopy()
        {
            // A fresh GUID per copy keeps the copies of separate runs apart.
            string path = Path.Combine(Path.GetTempPath(), "alnera-data-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), path);
            return path;
        }

        /// <summary>The data as the running replacement last saved it.</summary>
        public Data SavedData()
        {
            // Read from disk on each call, so it shows saves made since. WithServer copies are not
            // read.
            return Data.Load(DataPath);
        }

        /// <summary>A label's text in the language (key in any case), as the replacement holds it.</summary>
        public string Label(string key, string language = "1")
        {
            // Keys are matched ignoring case; First throws when the key is missing.
            return SavedData().Labels[language].First(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>Logs the user in through ALNERAService with the password of the data file; checks it is accepted.</summary>
        public Services.User ServiceLogin(string name)
        {
            var user = new Services.ALNERAService().AuthenticateUser(new Services.User { UserName = name, Password = SavedData().Users.First(u => u.Name == name).Password, SerialKey = Company }).Result;
            Assert.True(user.IsValid, user.Message);
            return user;
        }

        /// <summary>Runs the test against a second replacement on a fresh data copy changed first; points the app back afterwards.</summary>
        public void WithServer(Action<Data> change, Action<string> test)
        {
            string path = FreshDataCopy();
            // The change is saved before the second server starts, so that server loads the
            // changed data.
            Data data = Data.Load(path);
            change(data);
            data.Save(path);
            WebApplication other = Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", path });
            other.Start();
            try
            {
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", other.Urls.First().TrimEnd('/'));
                // Only services made inside the test reach the second server; ones made before
                // keep the main address.
                test(path);
            }
            finally
            {
                // Restored even when the test fails, so later tests reach the main server.
                Environment.SetEnvironmentVariable("ALNERA_SERVICE_URL", Url);
                other.StopAsync().Wait();
                File.Delete(path);
            }
        }

        public void Dispose()
        {
            // Stop the server before deleting the file it saves into.
            app.StopAsync().Wait();
            File.Delete(DataPath);
        }
    }

    /// <summary>
    /// Tests of one collection share a single fixture and run one after another, so switching the
    /// environment variable does not race.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
        public const string Name = "Server";
    }
}
