// Stand-in for the Facebook Graph API (graph.facebook.com): a small working server on loopback,
// started in-process. It holds users, friends, pictures, scores per app, permissions, tokens and
// posted photos in memory, as its caller seeds them, and answers the routes the game calls from
// that data. A bad token or a missing permission is answered as the Graph API does, in the
// WWW-Authenticate header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace FacebookGraph
{
    public class GraphServer : IDisposable
    {
        public class Photo
        {
            public string Message;
            public byte[] Image;
        }

        private class User
        {
            public string Id;
            public string Name;
            public byte[] Picture;
            public readonly List<string> Friends = new List<string>();
            public readonly List<string> Permissions = new List<string>();
            public readonly List<Photo> Photos = new List<Photo>();
        }

        private class GraphError : Exception
        {
            public readonly int Status;
            public readonly string Kind;

            public GraphError(int status, string kind, string message) : base(message)
            {
                Status = status;
                Kind = kind;
            }
        }

        // The server the FB stand-in signs in against.
        public static GraphServer Running;

        private readonly WebApplication _app;
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        private readonly Dictionary<string, Dictionary<string, int>> _scores = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        // The app its tokens are for, and the user who signs in.
        public readonly string AppId;
        public readonly string PlayerId;
        public readonly string Url;

        public GraphServer(string appId, string playerId)
        {
            AppId = appId;
            PlayerId = playerId;
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            _app.Run(Handle);
            _app.StartAsync().Wait();
            Url = _app.Urls.First();
            Running = this;
        }

        public void Dispose()
        {
            _app.StopAsync().Wait();
            if (Running == this)
            {
                Running = null;
            }
        }

        public void AddUser(string id, string name, byte[] picture)
        {
            lock (_users)
            {
                User user = new User();
                user.Id = id;
                user.Name = name;
                user.Picture = picture;
                _users[id] = user;
            }
        }

        public void AddFriends(string id, string friendId)
        {
            lock (_users)
            {
                _users[id].Friends.Add(friendId);
                _users[friendId].Friends.Add(id);
            }
        }

        public void SetScore(string appId, string userId, int score)
        {
            lock (_users)
            {
                if (!_scores.ContainsKey(appId))
                {
                    _scores[appId] = new Dictionary<string, int>();
                }
                _scores[appId][userId] = score;
            }
        }

        public int GetScore(string appId, string userId)
        {
            lock (_users)
            {
                return _scores[appId][userId];
            }
        }

        // Grants each permission of a comma-separated scope.
        public void Grant(string userId, string scope)
        {
            lock (_users)
            {
                foreach (string permission in (scope ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!_users[userId].Permissions.Contains(permission.Trim()))
                    {
                        _users[userId].Permissions.Add(permission.Trim());
                    }
                }
            }
        }

        public string SignIn(string scope)
        {
            Grant(PlayerId, scope);
            lock (_users)
            {
                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = PlayerId;
                return token;
            }
        }

        // No token handed out so far is accepted any more.
        public void ExpireTokens()
        {
            lock (_users)
            {
                _tokens.Clear();
            }
        }

        public Photo[] Photos(string userId)
        {
            lock (_users)
            {
                return _users[userId].Photos.ToArray();
            }
        }

        private Task Handle(HttpContext context)
        {
            IFormCollection form = context.Request.HasFormContentType ? context.Request.ReadFormAsync().Result : null;
            object reply;
            try
            {
                lock (_users)
                {
                    reply = Route(context.Request, form);
                }
            }
            catch (GraphError e)
            {
                context.Response.StatusCode = e.Status;
                if (e.Kind != null)
                {
                    context.Response.Headers["WWW-Authenticate"] = string.Format("OAuth \"Facebook Platform\" \"{0}\" \"{1}\"", e.Kind, e.Message);
                }
                // Error bodies in this stub hold only message and type. The Graph API also returns
                // a numeric code, such as 190 for an invalid token, and a trace id.
                reply = new { error = new { message = e.Message, type = "OAuthException" } };
            }
            byte[] picture = reply as byte[];
            context.Response.ContentType = picture != null ? "image/png" : "application/json";
            // This stub answers the picture edge with the image bytes themselves, always labelled
            // image/png. The Graph API by default answers that edge with a redirect to the image.
            byte[] body = picture != null ? picture : JsonSerializer.SerializeToUtf8Bytes(reply);
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }

        private object Route(HttpRequest request, IFormCollection form)
        {
            string self;
            string token = request.Query["access_token"];
            if (token == null || !_tokens.TryGetValue(token, out self))
            {
                throw new GraphError(400, "invalid_token", "Invalid OAuth access token.");
            }
            string[] path = request.Path.Value.Trim('/').Split('/');
            string id = path[0] == "me" ? self : path[0];
            string edge = path.Length > 1 ? path[1] : string.Empty;
            User user;
            if (!_users.TryGetValue(id, out user))
            {
                if (edge == "scores")
                {
                    return new { data = Scores(id, null, self) };
                }
                throw new GraphError(404, null, string.Format("Unknown object {0}", id));
            }
            bool post = request.Method == "POST";
            switch (edge)
            {
                case "":
                    return new { id = user.Id, name = user.Name };
                case "picture":
                    return user.Picture;
                case "friends":
                    Require(self, "user_friends");
                    return new { data = user.Friends.Select(friend => new { id = friend, name = _users[friend].Name }) };
                case "permissions":
                    return new { data = user.Permissions.Select(permission => new { permission = permission, status = "granted" }) };
                case "scores":
                    if (!post)
                    {
                        return new { data = Scores(null, id, null) };
                    }
                    Require(self, "publish_actions");
                    SetScore(AppId, self, int.Parse(form["score"]));
                    return new { success = true };
                case "photos":
                    Require(self, "publish_actions");
                    Photo photo = new Photo();
                    photo.Message = request.Query["message"];
                    MemoryStream image = new MemoryStream();
                    form.Files["source"].CopyTo(image);
                    photo.Image = image.ToArray();
                    _users[self].Photos.Add(photo);
                    return new { id = string.Format("{0}_{1}", self, _users[self].Photos.Count) };
            }
            throw new GraphError(404, null, string.Format("Unknown edge {0}", edge));
        }

        private void Require(string userId, string permission)
        {
            if (!_users[userId].Permissions.Contains(permission))
            {
                throw new GraphError(403, "insufficient_scope", string.Format("(#200) Requires extended permission: {0}", permission));
            }
        }

        // The scores of one app that a viewer sees (their own and their friends'), or of one user
        // in every app, the highest first.
        private object[] Scores(string appId, string userId, string viewer)
        {
            List<KeyValuePair<int, object>> entries = new List<KeyValuePair<int, object>>();
            foreach (KeyValuePair<string, Dictionary<string, int>> app in _scores)
            {
                foreach (KeyValuePair<string, int> score in app.Value)
                {
                    if ((appId == null || app.Key == appId) && (userId == null || score.Key == userId) &&
                        (viewer == null || score.Key == viewer || _users[viewer].Friends.Contains(score.Key)))
                    {
                        entries.Add(new KeyValuePair<int, object>(score.Value, new
                        {
                            user = new { id = score.Key, name = _users[score.Key].Name },
                            score = score.Value,
                            application = new { id = app.Key }
                        }));
                    }
                }
            }
            return entries.OrderByDescending(entry => entry.Key).Select(entry => entry.Value).ToArray();
        }
    }
}
