/*
 * Runs the site as a child process and tests it over HTTP with Basic sign-in. Through
 * IClassFixture one Site is built for the whole SiteTests class, so every test talks to the same
 * server and sees what earlier tests saved; the fixture also keeps the viewer's first page,
 * fetched before any test runs. Helpers make a client per user, cut one supplier's fieldset out of
 * the page and post multipart forms to Suppliers/Save, which answers an accepted save with a 302
 * redirect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Xunit;

namespace CatalogManagement.Tests
{
    /// <summary>Starts the site with the README's start command on a loopback port for the site tests.</summary>
    public class Site : IDisposable
    {
        public const string Address = "http://127.0.0.1:18080/";
        private readonly Process host;
        /// <summary>
        /// Fetched before any test saves, so it still shows the seeded values.
        /// </summary>
        public readonly string FirstViewerPage;

        public Site()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder holding start-site; trimming the
            // trailing slash matters, since GetDirectoryName of a path ending in a slash gives
            // that same folder back.
            while (!File.Exists(Path.Combine(root, "start-site")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // UseShellExecute must be false for EnvironmentVariables to take effect.
            var start = new ProcessStartInfo("bash", "start-site") { WorkingDirectory = root, UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = "18080";
            host = Process.Start(start);
            // Polls once a second as viewer: .Result wraps a refused connection or an error status
            // in AggregateException, which is swallowed while tries runs from 0 to 119; the
            // attempt at 120, the 121st, throws and fails the fixture, so start-up gets about two
            // minutes.
            for (var tries = 0; FirstViewerPage == null; tries++)
            {
                try { FirstViewerPage = Client("viewer").GetStringAsync(Address).Result; }
                catch (AggregateException) when (tries < 120) { Thread.Sleep(1000); }
            }
        }

        /// <summary>
        /// Redirects are off so a save's 302 comes back as Found; the password is the user name
        /// again, as in admin:admin.
        /// </summary>
        public static HttpClient Client(string user)
        {
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + user)));
            return client;
        }

        public void Dispose()
        {
            // Sends SIGTERM through the kill command, then waits for the script itself to exit.
            Process.Start("kill", "-TERM " + host.Id).WaitForExit();
            host.WaitForExit();
        }
    }

    public class SiteTests : IClassFixture<Site>
    {
        private readonly Site site;

        public SiteTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Gives the text from the legend naming the supplier up to the next &lt;/fieldset&gt;; if
        /// none follows, IndexOf gives -1 and Substring throws.
        /// </summary>
        private static string RowOf(string page, string hrid)
        {
            var start = page.IndexOf("<legend>" + hrid + "</legend>");
            Assert.True(start >= 0, hrid + " has no row");
            return page.Substring(start, page.IndexOf("</fieldset>", start) - start);
        }

        /// <summary>
        /// Fetches the page anew, as admin unless told otherwise, so it shows saves made earlier in
        /// the test.
        /// </summary>
        private static string Row(string hrid, string user = "admin")
        {
            return RowOf(Site.Client(user).GetStringAsync(Site.Address).Result, hrid);
        }

        /// <summary>
        /// Besides Guid and Hrid, fields is read as name, value pairs: ("IsActive", "true",
        /// "IntervalValue", "43200") adds two parts; an odd count makes fields[i + 1] throw.
        /// </summary>
        private static HttpResponseMessage Post(string guid, string hrid, params string[] fields)
        {
            var form = new MultipartFormDataContent { { new StringContent(guid), "Guid" }, { new StringContent(hrid), "Hrid" } };
            for (var i = 0; i < fields.Length; i += 2)
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            return Site.Client("admin").PostAsync(Site.Address + "Suppliers/Save", form).Result;
        }

        /// <summary>
        /// Only a redirect counts as saved; a refused form comes back with its error text instead.
        /// </summary>
        private static void Saved(string guid, string hrid, params string[] fields)
        {
            Assert.Equal(HttpStatusCode.Found, Post(guid, hrid, fields).StatusCode);
        }

        [Fact]
        public void AdminGetsAFormPerSupplier_ViewerTheSameRowsReadOnly()
        {
            var viewer = site.FirstViewerPage;
            Assert.DoesNotContain("<form", viewer);
            Assert.DoesNotContain("<fieldset>", viewer);
            Assert.DoesNotContain("type=\"submit\"", viewer);
            // Other tests save new intervals for these suppliers, so these checks hold only
            // because they read the first page.
            Assert.Contains("<span>1 day</span>", RowOf(viewer, "Arrow"));
            Assert.Contains("<span>1 hour</span>", RowOf(viewer, "Allied"));
            Assert.Contains("<span>7200 sec</span>", RowOf(viewer, "Mouser"));
            Assert.Contains("value=\"purchasing\"", RowOf(viewer, "Allied"));
            var admin = Site.Client("admin").GetStringAsync(Site.Address).Result;
            // Splitting on "<form" gives one more piece than there are forms: eight forms, one per
            // supplier.
            Assert.Equal(8, admin.Split(new[] { "<form" }, StringSplitOptions.None).Length - 1);
            // nobody:nobody is no seeded account, so the site answers 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Site.Client("nobody").GetAsync(Site.Address).Result.StatusCode);
        }

        [Fact]
        public void SavesActiveFlagAndInterval_AndRefusesAnEmptyInterval()
        {
            const string newark = "2DD1EAEE-0262-4104-B079-B200C89BD5C3";
            Saved(newark, "Newark", "IsActive", "true", "IntervalValue", "43200");
            // 43200 seconds reads as 12 hours.
            Assert.Contains("<span>12 hours</span>", Row("Newark", "viewer"));
            Assert.Contains("checked=\"checked\"", Row("Newark", "viewer"));

            // The second post omits IsActive and leaves IntervalValue blank; it must be refused
            // and the stored 12 hours kept.
            var refused = Post(newark, "Newark", "IntervalValue", "");
            Assert.Contains("The IntervalValue field is required.", refused.Content.ReadAsStringAsync().Result);
            Assert.Contains("<span>12 hours</span>", Row("Newark", "viewer"));
        }

        [Fact]
        public void Allied_SavesTheUserName_AndNeverShowsThePassword()
        {
            Saved("2818FB63-DF21-49E4-AC38-76D7152D7085", "Allied", "IntervalValue", "60", "UserName", "allied-user", "Password", "");
            var row = Row("Allied");
            Assert.Contains("value=\"allied-user\"", row);
            // The password box has no value attribute, so the stored password never reaches the
            // page.
            Assert.Contains("name=\"Password\" type=\"password\" />", row);
        }

        [Fact]
        public void Arrow_SavesCredentialsAndRegion()
        {
            Saved("F44A044B-3770-459F-88CD-FEB99195D6A5", "Arrow", "IntervalValue", "60", "UserName", "arrow-user", "Password", "p", "Region", "na");
            Assert.Contains("value=\"arrow-user\"", Row("Arrow"));
            Assert.Contains("<option selected=\"selected\" value=\"na\">North America</option>", Row("Arrow"));
        }

        [Fact]
        public void DigiKey_SavesLanguageAndRegionFromItsFiles()
        {
            Saved("69243EF3-6997-4755-A7BA-0B2366F5CC1E", "Digi-Key", "IntervalValue", "60", "UserName", "dk", "Password", "p", "Language", "fr", "Region", "GB");
            // The row offers Digi-Key's language and region lists: the chosen fr and GB are
            // selected and unchosen regions such as CA remain.
            var row = Row("Digi-Key");
            Assert.Contains("<option selected=\"selected\" value=\"fr\">French</option>", row);
            Assert.Contains("<option selected=\"selected\" value=\"GB\">United Kingdom</option>", row);
            Assert.Contains("<option value=\"CA\">Canada</option>", row);
        }

        [Fact]
        public void FarnellAndNewark_EachOfferOnlyTheirOwnLocales()
        {
            Saved("E55DCCBE-1A76-40AE-8057-22769B2A03C0", "Farnell", "IntervalValue", "60", "UserName", "fa", "Password", "p", "LocaleCode", "de.farnell.com");
            var farnell = Row("Farnell");
            Assert.Contains("<option selected=\"selected\" value=\"de.farnell.com\">Germany</option>", farnell);
            // Each row lists only its own vendor's locales.
            Assert.DoesNotContain("newark.com", farnell);
            Assert.Contains("value=\"www.newark.com\"", Row("Newark"));
            Assert.DoesNotContain("farnell.com", Row("Newark"));
        }

        [Fact]
        public void Mouser_SavesRegionLanguageAndCurrency_WithTheRegionsChoices()
        {
            // Mouser's currency choices follow the chosen region: Switzerland offers CHF and EUR
            // but not USD.
            Saved("9885957C-8CC2-4842-95C7-A72FF537119A", "Mouser", "IntervalValue", "7200", "UserName", "mo", "Password", "",
                "Region", "Switzerland", "Language", "French", "Currency", "CHF");
            var row = Row("Mouser");
            Assert.Contains("<option selected=\"selected\" value=\"Switzerland\">Switzerland</option>", row);
            Assert.Contains("<option selected=\"selected\" value=\"French\">French</option>", row);
            Assert.Contains("<option selected=\"selected\" value=\"CHF\">Swiss Franc</option>", row);
            Assert.Contains("value=\"EUR\"", row);
            Assert.DoesNotContain("value=\"USD\"", row);
        }

        [Fact]
        public void TME_SavesCountryAndApiKey_AndPreselectsTheCountrysDefaultCurrency()
        {
            Saved("474B992C-02CA-47DE-9A40-0A74F69071CF", "TME", "IntervalValue", "60", "Country", "DE", "ApiKey", "tme-key");
            var row = Row("TME");
            Assert.Contains("<option selected=\"selected\" value=\"DE\">DE</option>", row);
            // DE preselects EUR as its default currency; currency options carry no value
            // attribute.
            Assert.Contains("<option selected=\"selected\">EUR</option>", row);
            Assert.Contains("value=\"tme-key\"", row);
        }

        [Fact]
        public void Odbc_ShowsTheUploadedFile_AndRewritesItsConnectionString()
        {
            // This GUID is none of those SupplierCreator maps to a distributor; its row appears
            // under the name Company parts database, not under the posted Hrid.
            const string odbc = "19BBFF88-F993-46AB-BD78-21131C3859DE";
            var form = new MultipartFormDataContent { { new StringContent(odbc), "Guid" }, { new StringContent("Odbc"), "Hrid" }, { new StringContent("60"), "IntervalValue" } };
            // Uploads caps.ini in the part named file; the row must then show its connection
            // string and the Cap to Capacitance mapping.
            form.Add(new StringContent("[DatabaseLinks]\nConnectionString=Driver=X;Data Source=/db/a.mdb;\n[CapsFieldMap]\nOptions=FieldName=Cap|ParameterName=Capacitance\n"), "file", "caps.ini");
            Assert.Equal(HttpStatusCode.Found, Site.Client("admin").PostAsync(Site.Address + "Suppliers/Save", form).Result.StatusCode);
            var row = Row("Company parts database");
            Assert.Contains("value=\"caps.ini\"", row);
            Assert.Contains("Connection string: Driver=X;Data Source=/db/a.mdb;", row);
            Assert.Contains("<td>Cap</td><td>Capacitance</td>", row);

            // A save with no file but a new ConnectionString and AbsolutePath rewrites the stored
            // connection string while the field map from the upload remains.
            Saved(odbc, "Odbc", "IntervalValue", "60", "Filename", "caps.ini", "ConnectionString", "Driver=X;Data Source=/abs/b.mdb;", "AbsolutePath", "/abs/b.mdb");
            row = Row("Company parts database");
            Assert.Contains("Connection string: Driver=X;Data Source=/abs/b.mdb;", row);
            Assert.Contains("<td>Cap</td><td>Capacitance</td>", row);
        }
    }
}
