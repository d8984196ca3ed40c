// Stands in for the Facebook Unity SDK (FB, AccessToken, results): signs a local player in when asked and
// answers Graph calls (me, friends, permissions, scores, picture) from a small in-memory user and score table.
// Answers arrive on the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
    }

    public static class FB
    {
        private const string ME = "100001";

        // id -> name; the first entry is the local player, the others are the player's friends.
        private static readonly Dictionary<string, string> Users = new Dictionary<string, string>
        {
            { ME, "Local Player" }, { "100002", "Local Friend 1" }, { "100003", "Local Friend 2" }
        };
        // id -> score posted for this app.
        private static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        /// <summary>
        /// A fixed string in this stub; the SDK returns the app id set in its Facebook settings.
        /// </summary>
        public static string AppId { get { return "LOCAL_FACEBOOK_APP_ID"; } }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub, while the SDK calls onHideUnity
        /// when its own dialogs cover or uncover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            SdkCallbacks.After(1, () =>
            {
                IsInitialized = true;
                Debug.Log("[FB] Initialized");
                if (onInitComplete != null)
                    onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB] App activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            CheckInit();
            var result = Graph(query, method, formData);
            SdkCallbacks.After(1, () =>
            {
                if (callback != null)
                    callback(result);
            });
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            CheckInit();
            // Every requested permission is granted at once, on top of those already held; no
            // login dialog appears and the player can neither decline nor cancel, unlike the SDK.
            var granted = (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : new string[0])
                .Union(permissions ?? new string[0]).ToList();
            var token = new AccessToken
            {
                TokenString = Guid.NewGuid().ToString("N"),
                UserId = ME,
                Permissions = granted,
                ExpirationTime = DateTime.UtcNow.AddDays(60)
            };
            SdkCallbacks.After(1, () =>
            {
                AccessToken.CurrentAccessToken = token;
                Debug.Log("[FB] Logged in as " + Users[ME]);
                var raw = new Dictionary<string, object>
                {
                    { "access_token", token.TokenString }, { "user_id", token.UserId }, { "permissions", string.Join(",", granted) }
                };
                if (callback != null)
                    callback(new FBResult(raw, null) { AccessToken = token });
            });
        }

        private static void CheckInit()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
        }

        private static FBResult Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
                return Error("An active access token must be used to query information about the current user.");
            // Parameters after '?', such as fields or limit, are dropped, so each answer has the
            // same fields whatever the query asked for.
            var path = query.Split('?')[0].Trim('/').Split('/');
            var node = path[0] == "me" ? ME : path[0];
            var edge = path.Length > 1 ? path[1] : null;

            if (edge == null && method == HttpMethod.GET && Users.ContainsKey(node))
                return Ok(UserJson(node));
            if (node == ME && edge == "friends" && method == HttpMethod.GET)
                return Ok(new Dictionary<string, object> { { "data", Users.Keys.Where(id => id != ME).Select(UserJson).ToList() } });
            if (node == ME && edge == "permissions" && method == HttpMethod.GET)
                return Ok(new Dictionary<string, object>
                {
                    { "data", AccessToken.CurrentAccessToken.Permissions.Select(p => new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() }
                });
            if (edge == "scores" && method == HttpMethod.GET && (node == AppId || node == ME))
                return Ok(new Dictionary<string, object>
                {
                    { "data", Scores.Where(s => node == AppId || s.Key == ME).OrderByDescending(s => s.Value)
                        .Select(s => new Dictionary<string, object> { { "score", s.Value }, { "user", UserJson(s.Key) } }).ToList() }
                });
            if (node == ME && edge == "scores" && method == HttpMethod.POST && formData != null && formData.ContainsKey("score"))
            {
                Scores[ME] = long.Parse(formData["score"]);
                return Ok(new Dictionary<string, object> { { "success", true } });
            }
            // The SDK hands back the user's downloaded picture; here it is a new blank 200 by 200
            // texture.
            if (edge == "picture" && method == HttpMethod.GET && Users.ContainsKey(node))
                return new FBResult(new Dictionary<string, object>(), null) { Texture = new Texture2D(200, 200) };
            return Error("Unsupported request: " + method + " " + query);
        }

        private static Dictionary<string, object> UserJson(string id)
        {
            return new Dictionary<string, object> { { "id", id }, { "name", Users[id] } };
        }

        private static FBResult Ok(Dictionary<string, object> body)
        {
            return new FBResult(body, null);
        }

        private static FBResult Error(string message)
        {
            return new FBResult(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "type", "GraphMethodException" } } }
            }, message);
        }
    }

    internal class FBResult : IGraphResult, ILoginResult
    {
        public FBResult(Dictionary<string, object> body, string error)
        {
            RawResult = Json.Serialize(body);
            ResultDictionary = (Dictionary<string, object>)Json.Deserialize(RawResult);
            Error = error;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get { return false; } }
        public IList<object> ResultList { get { return null; } }
        public Texture2D Texture { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
    }
}
