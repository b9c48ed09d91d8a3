using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Starts the site as the README's start command does, on a fresh database, once for all the
    /// tests of the "Site" collection, and stops it afterwards.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const string BaseUrl = "http://127.0.0.1:8080";
        public static readonly string Root = FindRoot();

        public SiteFixture()
        {
            Run("--fresh");
            // The first request compiles the pages and builds the session factory.
            new Browser().Get("/Login.aspx");
        }

        public void Dispose()
        {
            Run("stop");
        }

        /// <summary>The messages the SMTP server has kept, oldest first, each as its raw text.</summary>
        public static List<string> Mails()
        {
            var folder = Path.Combine(Root, "mail", "new");
            if (!Directory.Exists(folder)) return new List<string>();
            return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.LastWriteTimeUtc)
                .Select(f => File.ReadAllText(f.FullName)).ToList();
        }

        private static void Run(string argument)
        {
            var info = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh") + " " + argument)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["SKIP_BUILD"] = "1";
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("start.sh " + argument + " failed: " + output.Result + error);
            }
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "start.sh"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>One page as a browser received it.</summary>
    public class Page
    {
        public HttpStatusCode Status;
        public string Url;
        public string Location;
        public string Html;
        public byte[] Bytes;

        public bool Contains(string text)
        {
            return Html.Contains(text);
        }

        /// <summary>
        /// The values a browser would post for this page's form: inputs with their values, checked
        /// boxes, the selected (or first) option of each list and textareas; buttons only when clicked.
        /// </summary>
        public Dictionary<string, string> FormFields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                var type = Attribute(m.Value, "type") ?? "text";
                var name = Attribute(m.Value, "name");
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, @"\bchecked\b")) continue;
                fields[name] = Attribute(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var name = Attribute(m.Groups[1].Value, "name");
                var options = Regex.Matches(m.Groups[2].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                var selected = options.FirstOrDefault(o => Regex.IsMatch(o.Value, @"\bselected\b")) ?? options.FirstOrDefault();
                if (name != null && selected != null) fields[name] = Attribute(selected.Value, "value") ?? "";
            }
            foreach (Match m in Regex.Matches(Html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var name = Attribute(m.Groups[1].Value, "name");
                if (name != null) fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            }
            return fields;
        }

        /// <summary>The full name of the control whose name ends with the given ID.</summary>
        public string Name(string id)
        {
            var m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            if (!m.Success) throw new InvalidOperationException("No control " + id + " on " + Url);
            return m.Groups[1].Value;
        }

        private static string Attribute(string tag, string name)
        {
            var m = Regex.Match(tag, @"\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    /// <summary>
    /// A browser with its own cookies. Redirects are followed, so a page is what the person ends
    /// on; Page.Url says where that is.
    /// </summary>
    public class Browser
    {
        private readonly HttpClient client;

        public Browser()
        {
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false };
            client = new HttpClient(handler) { BaseAddress = new Uri(SiteFixture.BaseUrl), Timeout = TimeSpan.FromMinutes(5) };
        }

        public Page Get(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        /// <summary>
        /// Posts the page's form back as a browser does: its own fields, the given ones (by control
        /// ID or full name; null removes a field), the clicked button, and any files.
        /// </summary>
        public Page Post(Page page, IDictionary<string, string> values, string button = null, IDictionary<string, Tuple<string, byte[]>> files = null)
        {
            var fields = page.FormFields();
            foreach (var pair in values ?? new Dictionary<string, string>())
            {
                var name = pair.Key.Contains("$") || pair.Key.StartsWith("__") || fields.ContainsKey(pair.Key) ? pair.Key : page.Name(pair.Key);
                if (pair.Value == null) fields.Remove(name); else fields[name] = pair.Value;
            }
            if (button != null) fields[page.Name(button)] = "clicked";
            var content = new MultipartFormDataContent();
            foreach (var pair in fields) content.Add(new StringContent(pair.Value), pair.Key);
            foreach (var file in files ?? new Dictionary<string, Tuple<string, byte[]>>())
                content.Add(new ByteArrayContent(file.Value.Item2), page.Name(file.Key), file.Value.Item1);
            return Send(new HttpRequestMessage(HttpMethod.Post, page.Url) { Content = content });
        }

        /// <summary>Sends a request as a page's script does, by XMLHttpRequest.</summary>
        public Page Ajax(HttpMethod method, string url, IEnumerable<KeyValuePair<string, string>> form = null)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            if (form != null) request.Content = new FormUrlEncodedContent(form);
            return Send(request);
        }

        public byte[] Download(string url)
        {
            return client.GetByteArrayAsync(url).Result;
        }

        /// <summary>A browser signed in as the first-run administrator.</summary>
        public static Browser Admin()
        {
            var browser = new Browser();
            browser.SignIn("admin", "Admin#2026");
            return browser;
        }

        public Page SignIn(string login, string password)
        {
            var page = Get("/Login.aspx");
            return Post(page, new Dictionary<string, string> { { "tbLogin", login }, { "tbPassword", password } }, "btnLogin");
        }

        private Page Send(HttpRequestMessage request)
        {
            var response = client.SendAsync(request).Result;
            var page = new Page
            {
                Status = response.StatusCode,
                Url = request.RequestUri.IsAbsoluteUri ? request.RequestUri.PathAndQuery : request.RequestUri.ToString(),
                Location = response.Headers.Location == null ? null : response.Headers.Location.ToString(),
                Html = response.Content.ReadAsStringAsync().Result,
                Bytes = response.Content.ReadAsByteArrayAsync().Result
            };
            if ((int)page.Status >= 300 && (int)page.Status < 400 && page.Location != null)
            {
                var next = new Uri(new Uri(SiteFixture.BaseUrl + page.Url), page.Location);
                return Get(next.PathAndQuery);
            }
            return page;
        }
    }
}

namespace ZalmeTra.App.Tests
{
    /// <summary>Rows a test needs that no page of the job under test makes, and reads of what a job wrote.</summary>
    public static class Db
    {
        public const string ConnectionString = "Server=127.0.0.1;Port=5432;Database=welvirio;User Id=welvirio;Password=welvirio;Search Path=cfd,public";

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new Npgsql.NpgsqlConnection(ConnectionString))
            using (var command = new Npgsql.NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                return command.ExecuteScalar();
            }
        }

        /// <summary>Adds an active local user with the given roles; returns its id.</summary>
        public static int AddUser(string login, string password, bool active = true, bool administrator = false, bool applicant = false, bool reviewer = false)
        {
            var user = new ZalmeTra.App.Models.User { Password = password };
            return (int)Scalar("insert into Gm_Users (Login, FirstName, LastName, Email, \"External\", Active, Administrator, Applicant, Reviewer, ProfileComplete, EncryptedPassword) " +
                "values (@p0, @p0, 'Tester', @p0 || '@localhost', true, @p1, @p2, @p3, @p4, true, @p5) returning UserId",
                login, active, administrator, applicant, reviewer, user.EncryptedPassword);
        }
    }
}
