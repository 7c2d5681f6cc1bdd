// Stand-in for the app's backend (Api.URL + method), which can't be had here: an HTTP server on
// 127.0.0.1 answering the five methods Api.cs posts to, as Api.cs reads the answers. It keeps the
// users that userAdd gives it, in memory (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public sealed class BackendServer : IDisposable
    {
        private static readonly string[] UserFields = { "username", "password", "email", "phone", "name", "surname", "birthday" };
        private static readonly string[] UpdateFields = { "password", "phone", "name", "surname", "birthday" };

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<JObject> _users = new List<JObject>();

        public BackendServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/api/Default/";
            _listener.Prefixes.Add(Url);
        }

        /// <summary>The base the app's Api.URL points at.</summary>
        public string Url { get; }

        public IReadOnlyList<JObject> Users { get { lock (_users) return _users.Select(u => (JObject)u.DeepClone()).ToList(); } }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Reply(context));
            }
        }

        private void Reply(HttpListenerContext context)
        {
            using var response = context.Response;
            JObject request;
            try
            {
                using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                request = JObject.Parse(reader.ReadToEnd());
            }
            catch (Exception)
            {
                response.StatusCode = 400;
                return;
            }
            JObject answer;
            lock (_users)
                answer = Answer(context.Request.Url.Segments.Last(), request, context.Request.RemoteEndPoint.Address.ToString());
            if (answer == null)
            {
                response.StatusCode = 404;
                return;
            }
            var body = Encoding.UTF8.GetBytes(answer.ToString());
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(body, 0, body.Length);
        }

        private JObject Answer(string method, JObject request, string ip)
        {
            string username = (string)request["username"], email = (string)request["email"];
            switch (method)
            {
                case "LoginCheck":
                    var user = _users.FirstOrDefault(u => (string)u["username"] == username && (string)u["password"] == (string)request["password"]);
                    return Result(user != null, user);
                case "RegisterControl":
                    return Result(_users.Any(u => (string)u["username"] == username || Same((string)u["email"], email)), null);
                case "userAdd":
                    var added = new JObject { ["id"] = _users.Count == 0 ? 1 : _users.Max(u => (int)u["id"]) + 1, ["ipadress"] = ip };
                    foreach (var field in UserFields)
                        added[field] = request[field];
                    _users.Add(added);
                    return Result(true, null);
                case "UserUpdate":
                    var updated = _users.FirstOrDefault(u => (int)u["id"] == (int?)request["id"]);
                    if (updated == null)
                        return Result(false, null, "Kullanıcı bulunamadı.");
                    foreach (var field in UpdateFields)
                        updated[field] = request[field];
                    return Result(true, null);
                case "ForgotPass":
                    var owner = _users.FirstOrDefault(u => Same((string)u["email"], email));
                    return owner == null ? Result(false, null, "Bu mail adresine kayıtlı kullanıcı bulunamadı.") : Result(true, owner);
                default:
                    return null;
            }
        }

        private static bool Same(string email, string other) => email != null && string.Equals(email, other, StringComparison.OrdinalIgnoreCase);

        /// <summary>{"Success":..,"Result":[user?],"Error":[{"Message":..}?]}, as Api.cs reads it.</summary>
        private static JObject Result(bool success, JObject user, string error = null) => new JObject
        {
            ["Success"] = success,
            ["Result"] = user == null ? new JArray() : new JArray(user.DeepClone()),
            ["Error"] = error == null ? new JArray() : new JArray(new JObject { ["Message"] = error })
        };
    }
}
