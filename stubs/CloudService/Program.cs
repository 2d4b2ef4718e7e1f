// Stand-in for the Obrefen cloud print service and its sign-in (authentication) service, which
// this machine cannot reach. A small HTTP server on 127.0.0.1 that works on its own state: the
// users, their devices and the printer driver in cloud-data.json beside it, the jobs it is sent as
// files in its jobs folder. Start: mono CloudService.exe <port> [jobs folder]
//
// Plain JSON over HTTP; an error answers 4xx with {"Message": "..."}:
//   POST /auth/emaillookup {"email"}            the password step, as an AuthenticationResponse
//   POST /auth/step {"email","password"}        the final step, with a one-time ticket
//   POST /auth/final {"ticket"}                 {"Token"}
//   POST /cloud/token/refresh                   {"Token"}, a fresh token for the bearer's user
//   GET  /cloud/devices                         [{"Name","DeviceModel","SiteName","NetworkAddress"}]
//   POST /cloud/jobs?name=<document>            the document's bytes, kept; {"Id"}
//   GET  /cloud/jobs                            [{"Id","DocumentName","Status"}]
//   GET  /cloud/driver                          {"DriverName","Version","Pdl"}
//   GET  /addprinter?token=<token>              the add-printer page
//   GET  /addprinter/DeviceData.json?token=<t>  {"AuthenticationToken"}, for the launcher
// /auth requests carry the application id in the ApplicationId header; /cloud requests (but the
// driver) carry "Authorization: Bearer <token>". A token is base64url(header).base64url({"email",
// "exp"}).base64url(HMAC-SHA256 of the two), valid for an hour.
namespace CloudService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    class Program
    {
        private static readonly Dictionary<string, string> Tickets = new Dictionary<string, string>();
        private static JObject Data;
        private static string JobsFolder;

        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "cloud-data.json")));
            JobsFolder = args.Length > 1 ? args[1] : Path.Combine(folder, "jobs");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Cloud service stand-in listening on http://127.0.0.1:{0}/", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (ServiceError error)
                {
                    Answer(context.Response, error.Status, new JObject { ["Message"] = error.Message });
                }
                catch (Exception ex) when (ex is JsonException || ex is IOException)
                {
                    Answer(context.Response, 400, new JObject { ["Message"] = ex.Message });
                }
                Console.WriteLine("{0} {1} {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Response.StatusCode);
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string baseUrl = "http://" + request.Url.Authority;
            if (path.StartsWith("/auth/") && !string.Equals(request.Headers["ApplicationId"], (string)Data["ApplicationId"], StringComparison.OrdinalIgnoreCase))
            {
                throw new ServiceError(403, "This application is not known to the service.");
            }
            switch (request.HttpMethod + " " + path)
            {
                case "POST /auth/emaillookup":
                    string email = (string)ReadJson(request)["email"];
                    FindUser(email);
                    Answer(response, 200, SignInStep(true, baseUrl + "/auth/step", "Enter the password of " + email + ".",
                        UiParam("email", email, "E-mail address", false, false), UiParam("password", "", "Password", true, true)));
                    break;
                case "POST /auth/step":
                    JObject credentials = ReadJson(request);
                    if ((string)FindUser((string)credentials["email"])["Password"] != (string)credentials["password"])
                    {
                        throw new ServiceError(401, "The password is incorrect.");
                    }
                    string ticket = Guid.NewGuid().ToString("N");
                    Tickets[ticket] = (string)credentials["email"];
                    Answer(response, 200, SignInStep(false, baseUrl + "/auth/final", "The password is correct. Submit to sign in.",
                        UiParam("ticket", ticket, "Ticket", false, false)));
                    break;
                case "POST /auth/final":
                    string finalTicket = (string)ReadJson(request)["ticket"] ?? string.Empty, ticketEmail;
                    if (!Tickets.TryGetValue(finalTicket, out ticketEmail))
                    {
                        throw new ServiceError(401, "The sign-in has expired. Please start again.");
                    }
                    Tickets.Remove(finalTicket);
                    Answer(response, 200, new JObject { ["Token"] = IssueToken(ticketEmail) });
                    break;
                case "POST /cloud/token/refresh":
                    Answer(response, 200, new JObject { ["Token"] = IssueToken((string)UserOf(request, null)["Email"]) });
                    break;
                case "GET /cloud/devices":
                    Answer(response, 200, UserOf(request, null)["Devices"]);
                    break;
                case "POST /cloud/jobs":
                    string id = Guid.NewGuid().ToString("N");
                    string jobFolder = Directory.CreateDirectory(Path.Combine(JobsFolder, (string)UserOf(request, null)["Email"], id)).FullName;
                    using (FileStream file = File.Create(Path.Combine(jobFolder, Path.GetFileName(request.QueryString["name"] ?? "document"))))
                    {
                        request.InputStream.CopyTo(file);
                    }
                    Answer(response, 200, new JObject { ["Id"] = id });
                    break;
                case "GET /cloud/jobs":
                    DirectoryInfo userJobs = new DirectoryInfo(Path.Combine(JobsFolder, (string)UserOf(request, null)["Email"]));
                    Answer(response, 200, new JArray(userJobs.Exists ? userJobs.GetDirectories().Select(job => new JObject
                    {
                        ["Id"] = job.Name, ["DocumentName"] = job.GetFiles().Select(document => document.Name).FirstOrDefault(), ["Status"] = "Queued",
                    }) : Enumerable.Empty<JObject>()));
                    break;
                case "GET /cloud/driver":
                    Answer(response, 200, Data["Driver"]);
                    break;
                case "GET /addprinter":
                    JObject user = UserOf(request, request.QueryString["token"]);
                    string devices = string.Concat(user["Devices"].Select(device => string.Format("<li>{0} ({1}, {2})</li>", device["Name"], device["DeviceModel"], device["SiteName"])));
                    Answer(response, 200, string.Format("<html><body><h1>Add printer</h1><p>Signed in as {0}. Your devices:</p><ul>{1}</ul>"
                        + "<p>Save <a href=\"/addprinter/DeviceData.json?token={2}\">DeviceData.json</a> beside the launcher (VPTrigger.exe) and run it.</p></body></html>",
                        WebUtility.HtmlEncode((string)user["Email"]), devices, Uri.EscapeDataString(request.QueryString["token"])), "text/html");
                    break;
                case "GET /addprinter/DeviceData.json":
                    response.AddHeader("Content-Disposition", "attachment; filename=DeviceData.json");
                    Answer(response, 200, new JObject { ["AuthenticationToken"] = IssueToken((string)UserOf(request, request.QueryString["token"])["Email"]) });
                    break;
                default:
                    throw new ServiceError(404, "There is no " + request.HttpMethod + " " + path + ".");
            }
        }

        #region Users and tokens

        private static JObject FindUser(string email)
        {
            return Data["Users"].OfType<JObject>().FirstOrDefault(user => string.Equals((string)user["Email"], email, StringComparison.OrdinalIgnoreCase))
                ?? throw new ServiceError(404, "No account is known for " + email + ".");
        }

        private static string IssueToken(string email)
        {
            string claims = new JObject { ["email"] = email, ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }.ToString(Formatting.None);
            string unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(claims));
            return unsigned + "." + Sign(unsigned);
        }

        /// <summary>
        /// The user of a token signed here that has not expired; the bearer's token when none is given.
        /// </summary>
        private static JObject UserOf(HttpListenerRequest request, string token)
        {
            string[] parts = (token ?? (request.Headers["Authorization"] ?? string.Empty).Replace("Bearer ", string.Empty)).Split('.');
            if (parts.Length != 3 || Sign(parts[0] + "." + parts[1]) != parts[2])
            {
                throw new ServiceError(401, "Please sign in.");
            }
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            JObject claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
            if ((long)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                throw new ServiceError(401, "The sign-in has expired. Please sign in again.");
            }
            return FindUser((string)claims["email"]);
        }

        private static string Sign(string text)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)Data["TokenSecret"])))
            {
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        #endregion

        #region Requests and answers

        private static JObject SignInStep(bool isStep, string serviceUrl, string description, params JObject[] uiParams)
        {
            return new JObject
            {
                ["IsStep"] = isStep,
                ["ServiceUrl"] = serviceUrl,
                ["UiParamGroups"] = new JArray(new JObject { ["Description"] = description, ["UiParams"] = new JArray(uiParams) }),
            };
        }

        /// <summary>
        /// A visible field is required; a hidden one carries its value to the next step.
        /// </summary>
        private static JObject UiParam(string name, string value, string label, bool visible, bool secure)
        {
            return new JObject
            {
                ["DictionaryName"] = name, ["DictionaryValue"] = value, ["Label"] = label,
                ["IsRequired"] = visible, ["IsVisible"] = visible, ["IsSecure"] = secure,
            };
        }

        private static JObject ReadJson(HttpListenerRequest request)
        {
            return JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
        }

        private static void Answer(HttpListenerResponse response, int status, JToken body)
        {
            Answer(response, status, body.ToString(Formatting.None), "application/json");
        }

        private static void Answer(HttpListenerResponse response, int status, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private class ServiceError : Exception
        {
            public ServiceError(int status, string message)
                : base(message)
            {
                Status = status;
            }

            public int Status { get; private set; }
        }

        #endregion
    }
}
