/*
 * Exercises the HTTP interface a Pt2DForm serves when EnableServer is set, with WebClient requests
 * to a free loopback port. Requests go out from pool threads while the test thread keeps pumping
 * in PumpUntil, so the form's message loop keeps running during each request. The tests cover
 * results as JSON and JPEG, setting, reading and evaluating variables under a changed culture, a
 * long poll for result items, XML answers by default, site files, and serving again after stop and
 * start.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class HttpServerTests
    {
        static string FreePrefix()
        {
            // A listener on port 0 makes the system pick a free port, which is released again and
            // handed to the server as its prefix.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The prefix ends in a slash, so paths and query strings are appended directly.
            return "http://127.0.0.1:" + port + "/";
        }

        static EngineHost ServingHost(out string prefix)
        {
            string p = FreePrefix();
            prefix = p;
            // The prefix string is the ServerPort value; it is copied into p because C# does not
            // allow an out parameter inside a lambda.
            return new EngineHost("TE", v => { v.EnableServer = true; v.ServerPort = p; });
        }

        /// <summary>Sends the request from another thread and pumps the UI until the answer is in.</summary>
        static T Request<T>(Func<WebClient, Task<T>> send)
        {
            using (var client = new WebClient())
            {
                // Task.Run moves the request off the test thread. After the wait, answer.Result
                // rethrows a failed request wrapped in AggregateException.
                Task<T> answer = Task.Run(() => send(client));
                Assert.True(TestFolder.PumpUntil(() => answer.IsCompleted, 10000));
                return answer.Result;
            }
        }

        static string Get(string url) { return Request(c => c.DownloadStringTaskAsync(url)); }

        [Fact]
        public void GrabMeasuresAndAnswersWithTheResultsAsJson()
        {
            string prefix;
            using (ServingHost(out prefix))
            {
                // The expected JSON prefix fixes the field order: result, ppName and resultList,
                // then each item's name, text, comment and param1.
                string json = Get(prefix + "?action=grab&format=json");
                Assert.StartsWith("{\"result\":\"0\",\"ppName\":\"Demo.ptd\",\"resultList\":[{\"name\":\"width\",\"text\":\"12.500\",\"comment\":\"mm\",\"param1\":\"2\"", json);
                Assert.Contains("{\"name\":\"height\",\"text\":\"7.250\"", json);
                byte[] jpeg = Request(c => c.DownloadDataTaskAsync(prefix + "resultImage.jpg"));
                // FF D8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
            }
        }

        [Fact]
        public void AVariableSetThroughTheInterfaceIsReadBack()
        {
            string prefix;
            using (ServingHost(out prefix))
            {
                // Setting answers with error 0 and type empty; the get that follows returns the
                // value as text.
                Assert.Equal("{\"error\":\"0\",\"type\":\"empty\"}", Get(prefix + "?variable=set&type=asValue&name=gain&value=2.5&format=json"));
                Assert.Equal("{\"error\":\"0\",\"type\":\"asValue\",\"value\":\"2.5\"}", Get(prefix + "?variable=get&type=asValue&name=gain&format=json"));
                Get(prefix + "?variable=set&type=asString&name=label&text=part&format=json");
                Assert.Equal("{\"error\":\"0\",\"type\":\"asString\",\"text\":\"part\"}", Get(prefix + "?variable=get&type=asString&name=label&format=json"));
                // evaluate returns the term's value as a string, here the 2.5 just set.
                Assert.Equal("{\"error\":\"0\",\"type\":\"asString\",\"text\":\"2.5\"}", Get(prefix + "?evaluate=gain&format=json"));
                // a failed request is answered with its error
                Assert.Equal("{\"error\":\"1\",\"type\":\"empty\"}", Get(prefix + "?variable=get&name=gain&format=json"));
                // a dotted value means the same on a machine with a decimal comma
                CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;
                // DefaultThreadCurrentCulture changes the culture of threads that have not set
                // their own, so code reading the thread culture sees de-DE, where 0.75 would
                // otherwise be read with a decimal comma.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Get(prefix + "?variable=set&type=asValue&name=gain&value=0.75&format=json");
                    Assert.Equal("{\"error\":\"0\",\"type\":\"asValue\",\"value\":\"0.75\"}", Get(prefix + "?variable=get&type=asValue&name=gain&format=json"));
                }
                finally { CultureInfo.DefaultThreadCurrentCulture = culture; }
            }
        }

        [Fact]
        public void WaitingForResultsEndsWithAnEmptyListWhenTheIntervalPasses()
        {
            string prefix;
            using (ServingHost(out prefix))
            {
                DateTime start = DateTime.Now;
                // The poll uses its own blocking WebClient and no measurement is triggered, so
                // only the 2000 interval can end it.
                Task<string> poll = Task.Run(() => new WebClient().DownloadString(prefix + "?get=resultItems&intervall=2000&format=json"));
                // The pause lets the poll reach the server first, so the next request shows other
                // answers still come while the poll waits.
                Thread.Sleep(300);
                // other requests are answered meanwhile
                Assert.Equal("{\"error\":\"0\",\"type\":\"empty\"}", Get(prefix + "?variable=set&type=asValue&name=gain&value=1&format=json"));
                Assert.False(poll.IsCompleted);
                // poll.Result blocks the test thread until the interval ends. The answer has an
                // empty ppName and resultList.
                Assert.Equal("{\"result\":\"0\",\"ppName\":\"\",\"resultList\":[]}", poll.Result);
                // The span is measured from before the poll started, so it covers the whole 2000
                // interval.
                Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(2000));
            }
        }

        [Fact]
        public void AnswersAreXmlUnlessJsonIsAsked()
        {
            string prefix;
            using (ServingHost(out prefix))
            {
                // Without a format parameter the answer is XML with an HttpActionResult element.
                string xml = Get(prefix + "?runMode=measure");
                Assert.Contains("<HttpActionResult", xml);
                Assert.Contains("<Error>0</Error>", xml);
            }
            // stopping the server is no error to report
            TestFolder.PumpUntil(() => false, 300);
            // The never-true condition turns PumpUntil into a fixed wait, giving any message box
            // opened when the server stops time to appear before the check by type name.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "MessageBoxForm");
        }

        [Fact]
        public void TheProjectSiteIsServed()
        {
            string prefix;
            using (var host = ServingHost(out prefix))
            {
                // index.html and worker.js come from the project's Site folder; the logo bytes are
                // decoded to check they form an image 48 pixels wide.
                Assert.Contains("new Worker(\"worker.js\")", Get(prefix + "index.html"));
                Assert.Contains("function poll()", Get(prefix + "worker.js"));
                Assert.Contains("<h1>Http interface pt2Dcheck</h1>", Get(prefix + "help.html"));
                byte[] png = Request(c => c.DownloadDataTaskAsync(prefix + "Resources/logo.png"));
                using (var image = new System.Drawing.Bitmap(new System.IO.MemoryStream(png)))
                    Assert.Equal(48, image.Width);
                // without the site folder its pages say so, and the interface goes on serving
                System.IO.Directory.Delete(System.IO.Path.Combine(host.Folder.Path, "Projects", "Demo", "Site"), true);
                // With the folder gone, index.html is still answered with a page that names the
                // file, and help.html is still served.
                Assert.Contains("index.html", Get(prefix + "index.html"));
                Assert.Contains("<h1>Http interface pt2Dcheck</h1>", Get(prefix + "help.html"));
            }
        }

        [Fact]
        public void AfterStopAndStartTheInterfaceServesAgain()
        {
            string prefix;
            using (var host = ServingHost(out prefix))
            {
                // The same view is stopped and started again. Inits reaching 2 shows the second
                // runtime init is done before the grab is sent.
                host.View.Stop();
                host.View.Start();
                Assert.True(TestFolder.PumpUntil(() => host.Inits.Count == 2));
                Assert.Contains("\"name\":\"width\"", Get(prefix + "?action=grab&format=json"));
            }
        }
    }
}
