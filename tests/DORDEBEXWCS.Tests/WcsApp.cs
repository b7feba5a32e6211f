/*
 * Hosts the application in memory for tests. It points the Default connection string at a SQLite
 * file of its own and, unless told otherwise, sends requests with a cached admin token. Passing an
 * existing DbFile lets a second host open the data that a first host wrote.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DORDEBEXWCS.Tests
{
    public class WcsApp : WebApplicationFactory<Program>
    {
        public string DbFile { get; }
        private string _token;

        public WcsApp(string dbFile = null)
        {
            // Each instance gets a fresh file under the temp folder unless a path is given.
            DbFile = dbFile ?? Path.Combine(Path.GetTempPath(), $"wcs_{Guid.NewGuid():N}.db");
        }

        /// <summary>
        /// Pooling=False turns off connection pooling, so closed connections don't keep the
        /// database file open.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.ConfigureAppConfiguration(c =>
            c.AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:Default"] = $"Data Source={DbFile};Pooling=False" }));

        public async Task<string> Login(string userName = "admin", string password = "123456")
        {
            // Login passes an empty token, because with null, Client would call Login again and
            // recurse.
            JToken result = await Post("api/User/login", new { userName, password }, "");
            return (bool)result["status"] ? (string)result["data"]["token"] : null;
        }

        public async Task<JToken> Post(string url, object body = null, string token = null) =>
            JToken.Parse(await (await Send(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), token)).Content.ReadAsStringAsync());

        /// <summary>
        /// Get always uses the default token.
        /// </summary>
        public async Task<JToken> Get(string url) => JToken.Parse(await (await Client(null)).GetStringAsync(url));

        public async Task<HttpResponseMessage> Send(string url, HttpContent content, string token = null) => await (await Client(token)).PostAsync(url, content);

        private async Task<HttpClient> Client(string token)
        {
            HttpClient client = CreateClient();
            // A null token falls back to the cached admin token and logs in once on first use. An
            // empty token sends no Authorization header.
            token ??= _token ??= await Login();
            if (token != "") client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }
    }
}
