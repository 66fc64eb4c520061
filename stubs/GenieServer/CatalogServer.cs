// Replacement for the Genie API server: an HTTP server on 127.0.0.1 that answers the paths the app's
// GenieAPIUtils calls, from a JSON catalogue. Paging, filters and id look-ups are computed from each request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GenieServer
{
    public class CatalogServer : IDisposable
    {
        // API path -> catalogue key of the lists that are answered whole.
        private static readonly Dictionary<string, string> Lists = new Dictionary<string, string>
        {
            { "productcategorydetaildefinitions", "detailSets" },
            { "manufacturers", "manufacturers" },
            { "brands", "brands" },
            { "treatmentcollections", "collections" },
            { "substanceconfigs", "substanceConfigs" },
            { "tilepatterns", "tilePatterns" },
        };

        private static readonly string[] RequiredInformationFields = 
        {
            "firstName", "lastName", "email", "streetAddress", "city", "postCode", "country", "userMessage", "surfaceTreatmentId"
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly JObject catalog;
        private readonly string filesFolder;

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Loads the catalogue; "{base}" in it stands for this server's own address (for the image URLs it serves).
        /// </summary>
        public CatalogServer(int port, string catalogPath)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            catalog = JObject.Parse(File.ReadAllText(catalogPath).Replace("{base}", BaseUrl));
            filesFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(catalogPath)), "files");
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
                    {
                        // The server closed while answering: the request is dropped, as by a server shut down.
                    }
                });
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            byte[] body;
            string contentType = "application/json";
            int status = 200;

            if (path.StartsWith("files/"))
            {
                string file = Path.Combine(filesFolder, Path.GetFileName(path));
                if (File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    contentType = path.EndsWith(".jpg") ? "image/jpeg" : "image/png";
                }
                else
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes(Envelope(404, "No such file: " + path).ToString());
                }
            }
            else
            {
                NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                NameValueCollection form = ReadForm(context.Request);
                JObject answer;
                if (path.Length == 0)
                {
                    answer = Envelope(0, "Genie API");
                }
                else if (string.IsNullOrEmpty(query["app_identifier"]))
                {
                    status = 400;
                    answer = Envelope(400, "app_identifier is required");
                }
                else
                {
                    answer = Answer(context.Request.HttpMethod, path, form);
                    if (answer == null)
                    {
                        status = 404;
                        answer = Envelope(404, "Unknown path: " + context.Request.HttpMethod + " " + path);
                    }
                }
                body = Encoding.UTF8.GetBytes(answer.ToString());
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return new NameValueCollection();
            }
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
            }
        }

        private JObject Answer(string method, string path, NameValueCollection form)
        {
            if (method == "GET" && path == "app_client")
            {
                JObject result = Envelope(0, "");
                result["appClient"] = catalog["appClient"];
                return result;
            }
            if (method == "GET" && Lists.ContainsKey(path))
            {
                JObject result = Envelope(0, "");
                result[Lists[path]] = catalog[Lists[path]];
                return result;
            }
            if (method != "POST")
            {
                return null;
            }

            switch (path)
            {
                case "products":
                    return ProductPage(form);
                case "inspirations":
                    return InspirationPage(form);
                case "products/list":
                    return ProductList(form.GetValues("ids[]") ?? new string[0]);
                case "inspirations/list":
                    JObject inspirations = Envelope(0, "");
                    inspirations["entities"] = new JArray(ById("inspirations", form.GetValues("ids[]")));
                    return inspirations;
                case "requestForInformation":
                    return RequestForInformation(form);
            }
            return null;
        }

        private JObject ProductPage(NameValueCollection form)
        {
            List<JObject> treatments = Items("treatments");
            List<JObject> matches = treatments.Concat(Items("roomObjects"))
                .Where(p => Matches(p, "category", form.GetValues("categories[]"))
                         && Matches(p, "brandId", form.GetValues("brands[]"))
                         && Matches(p, "color", form.GetValues("colors[]"))
                         && MatchesSuitability(p, form.GetValues("suitability[]"))
                         && MatchesAny(p, "substanceConfigIds", form.GetValues("substanceConfigs[]")))
                .OrderBy(p => (string)p["friendlyName"], StringComparer.OrdinalIgnoreCase)
                .ToList();

            JObject result = Page(matches, form, out List<JObject> page);
            result["data"] = new JObject
            {
                { "treatments", new JArray(page.Where(p => treatments.Contains(p))) },
                { "roomObjects", new JArray(page.Where(p => !treatments.Contains(p))) },
            };
            return result;
        }

        private JObject InspirationPage(NameValueCollection form)
        {
            List<JObject> matches = Items("inspirations")
                .Where(i => Matches(i, "usage", form.GetValues("usages[]"))
                         && Matches(i, "brandId", form.GetValues("brands[]")))
                .OrderBy(i => (string)i["title"], StringComparer.OrdinalIgnoreCase)
                .ToList();

            JObject result = Page(matches, form, out List<JObject> page);
            result["data"] = new JObject { { "inspirations", new JArray(page) } };
            return result;
        }

        private JObject ProductList(string[] ids)
        {
            JObject result = Envelope(0, "");
            result["treatments"] = new JArray(ById("treatments", ids));
            result["roomObjects"] = new JArray(ById("roomObjects", ids));
            return result;
        }

        /// <summary>
        /// The posted "page" (1-based) of "page_size" items, with the paging fields of the app's PagedAPIResult.
        /// </summary>
        private static JObject Page(List<JObject> matches, NameValueCollection form, out List<JObject> page)
        {
            int pageNumber = Math.Max(1, ParseInt(form["page"], 1));
            int pageSize = ParseInt(form["page_size"], 0);
            if (pageSize <= 0)
            {
                pageSize = Math.Max(1, matches.Count);
            }

            page = matches.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
            JObject result = Envelope(0, "");
            result["total"] = matches.Count;
            result["perPage"] = pageSize;
            result["currentPage"] = pageNumber;
            result["lastPage"] = Math.Max(1, (matches.Count + pageSize - 1) / pageSize);
            return result;
        }

        private static JObject RequestForInformation(NameValueCollection form)
        {
            foreach (string field in RequiredInformationFields)
            {
                if (string.IsNullOrWhiteSpace(form[field]))
                {
                    return Error(422, field + " is required");
                }
            }
            if (!form["email"].Contains("@"))
            {
                return Error(422, "email is not valid");
            }
            foreach (string flag in new[] { "wantsNewsletter", "wantsSample" })
            {
                if (form[flag] != "0" && form[flag] != "1")
                {
                    return Error(422, flag + " must be 0 or 1");
                }
            }
            return Error(0, "Your request for information was received");
        }

        private List<JObject> Items(string key)
        {
            JArray items = catalog[key] as JArray;
            return items == null ? new List<JObject>() : items.OfType<JObject>().ToList();
        }

        private IEnumerable<JObject> ById(string key, string[] ids)
        {
            HashSet<string> wanted = new HashSet<string>(ids ?? new string[0]);
            return Items(key).Where(item => wanted.Contains((string)item["id"]));
        }

        private static bool Matches(JObject item, string field, string[] allowed)
        {
            return allowed == null || allowed.Length == 0 || allowed.Contains((string)item[field]);
        }

        private static bool MatchesAny(JObject item, string field, string[] allowed)
        {
            if (allowed == null || allowed.Length == 0)
            {
                return true;
            }
            JArray values = item[field] as JArray;
            return values != null && values.Any(v => allowed.Contains((string)v));
        }

        // A product suitable for "all" places suits every filter, and the filter "all" takes every product.
        private static bool MatchesSuitability(JObject item, string[] allowed)
        {
            return allowed == null || allowed.Length == 0 || allowed.Contains("all")
                || (string)item["suitability"] == "all" || allowed.Contains((string)item["suitability"]);
        }

        private static int ParseInt(string text, int fallback)
        {
            int value;
            return int.TryParse(text, out value) ? value : fallback;
        }

        // The app's ErrorModel, sent alone at the top level.
        private static JObject Error(int code, string message)
        {
            return new JObject { { "code", code }, { "message", message } };
        }

        // The app's APIResult envelope.
        private static JObject Envelope(int code, string message)
        {
            return new JObject { { "error", Error(code, message) } };
        }
    }
}
