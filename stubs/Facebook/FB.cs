// Stand-in for the Facebook SDK for Unity: a plain Graph on the one account that StandIn.Account loads,
// and on what was posted since. Callbacks are answered at once. The sign-in, app request and share
// dialogs are accepted or cancelled as the account's acceptDialogs says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Facebook.MiniJSON;
using StandIn;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    internal class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        public Result(string error, object answer, Texture2D texture)
        {
            Error = error;
            RawResult = JsonSerializer.Serialize(error == null ? answer : new { error = new { message = error } });
            ResultDictionary = (IDictionary<string, object>)Json.Deserialize(RawResult);
            Cancelled = ResultDictionary.ContainsKey("cancelled");
            Texture = texture;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public Texture2D Texture { get; private set; }
    }

    public class AccessToken
    {
        public AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        private static readonly object s_Cancelled = new { cancelled = true };
        private static int s_LastId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        private static Person User
        {
            get { return Account.Current.User; }
        }

        internal static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            // A session kept from an earlier run holds the one permission every token has.
            if (Account.Current.KeptSession)
                AccessToken.CurrentAccessToken = new AccessToken(User.Id, new[] { "public_profile" });
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("[facebook] app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            object answer = s_Cancelled;
            if (Account.Current.AcceptDialogs)
            {
                // Permissions granted earlier in the session are kept.
                AccessToken token = AccessToken.CurrentAccessToken;
                List<string> granted = (token == null ? permissions : token.Permissions.Union(permissions)).ToList();
                AccessToken.CurrentAccessToken = new AccessToken(User.Id, granted);
                answer = new { user_id = User.Id, granted_permissions = granted };
            }
            Answer(callback, null, answer);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Only the requests in the switch below are answered, from the loaded account, and the
        /// query string after "?" is dropped, so fields and limits are ignored; any other path
        /// gives an "Unsupported request" error, where the real FB.API sends every request to the
        /// Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            string request = method + " " + query.Split('?')[0];
            if (!IsLoggedIn)
            {
                Answer(callback, "An active access token must be used to query information about the current user.", null);
                return;
            }
            switch (request)
            {
                case "GET /me":
                    Answer(callback, null, new { id = User.Id, name = User.Name });
                    break;
                case "GET /me/picture":
                    Answer(callback, null, new { }, new WWW(PictureUrl(User)).texture);
                    break;
                case "GET /me/friends":
                    Answer(callback, null, new { data = Friends(true) });
                    break;
                case "GET /me/invitable_friends":
                    Answer(callback, null, new { data = Friends(false) });
                    break;
                case "GET /app/scores":
                    IEnumerable<Person> players = Account.Current.Friends.Where(f => f.Plays).Append(User).Where(p => p.Score != null);
                    Answer(callback, null, new { data = players.OrderByDescending(p => p.Score).Select(p => new { score = p.Score, user = new { id = p.Id, name = p.Name } }) });
                    break;
                case "POST /me/scores":
                    User.Score = int.Parse(formData["score"]);
                    Answer(callback, null, new { success = true });
                    break;
                case "POST /me/feed":
                    if (!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                    {
                        Answer(callback, "(#200) The user hasn't authorized the application to perform this action", null);
                        break;
                    }
                    Console.WriteLine("[facebook] feed post: " + string.Join(", ", formData));
                    Answer(callback, null, new { id = User.Id + "_" + ++s_LastId });
                    break;
                default:
                    Answer(callback, "Unsupported request: " + request, null);
                    break;
            }
        }

        /// <summary>
        /// Filters, excludeIds, maxRecipients and data are ignored here, while the real SDK passes
        /// them to the request dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Dialog(callback, () =>
            {
                Console.WriteLine("[facebook] app request \"" + title + "\" to " + string.Join(",", to) + ": " + message);
                return new { request = (++s_LastId).ToString(), to = to };
            });
        }

        /// <summary>
        /// No dialog is shown and photoURL is ignored; the post is only written to the console.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Dialog(callback, () =>
            {
                Console.WriteLine("[facebook] shared " + contentURL + " \"" + contentTitle + "\": " + contentDescription);
                return new { postId = User.Id + "_" + ++s_LastId };
            });
        }

        private static object Friends(bool plays)
        {
            return Account.Current.Friends.Where(f => f.Plays == plays).Select(f => new { id = f.Id, name = f.Name, installed = f.Plays, picture = new { data = new { url = PictureUrl(f) } } });
        }

        private static string PictureUrl(Person person)
        {
            return person.Picture == null ? string.Empty : new Uri(person.Picture).AbsoluteUri;
        }

        private static void Dialog<T>(FacebookDelegate<T> callback, Func<object> accept) where T : IResult
        {
            if (!IsLoggedIn)
                Answer(callback, "The user is not logged in.", null);
            else
                Answer(callback, null, Account.Current.AcceptDialogs ? accept() : s_Cancelled);
        }

        private static void Answer<T>(FacebookDelegate<T> callback, string error, object answer, Texture2D texture = null) where T : IResult
        {
            if (callback != null)
                callback((T)(IResult)new Result(error, answer, texture));
        }
    }
}
