// Stand-in for the Facebook SDK (Facebook.Unity), not the SDK: sign-in and the two graph queries
// the game makes, answered from facebook.json. A login signs in as the user FB_USER names, by
// default the first one in the file, and is kept in the save folder until a logout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult { }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
    }

    internal class Result : IGraphResult, ILoginResult
    {
        public string Error { get; internal set; }
        public string RawResult { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
    }

    public static class FB
    {
        private static readonly JsonArray Users = (JsonArray)JsonNode.Parse(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "facebook.json")))["users"];

        private static AccessToken _token;

        private static string TokenFile { get { return Path.Combine(Application.persistentDataPath, "facebook_user"); } }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return _token != null; } }

        public static void Init(InitDelegate onInitComplete)
        {
            _token = File.Exists(TokenFile) ? new AccessToken { UserId = File.ReadAllText(TokenFile) } : null;
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var id = Environment.GetEnvironmentVariable("FB_USER");
            _token = new AccessToken { UserId = string.IsNullOrEmpty(id) ? (string)Users[0]["id"] : id };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(TokenFile, _token.UserId);
            Debug.Log("facebook: logged in as " + _token.UserId);
            callback(new Result { AccessToken = _token, RawResult = "{}" });
        }

        public static void LogOut()
        {
            _token = null;
            File.Delete(TokenFile);
            Debug.Log("facebook: logged out");
        }

        // "/{id}?fields=first_name" and "/{id}/picture?...": the user's id and first name, or data.url.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var parts = query.Split('?')[0].Trim('/').Split('/');
            var user = Users.FirstOrDefault(u => (string)u["id"] == parts[0]);
            if (user == null)
            {
                callback(new Result { Error = "unknown user " + parts[0], RawResult = "{}" });
                return;
            }
            var answer = parts.Length > 1
                ? new JsonObject { ["data"] = new JsonObject { ["url"] = (string)user["picture"] } }
                : new JsonObject { ["id"] = parts[0], ["first_name"] = (string)user["first_name"] };
            callback(new Result { RawResult = answer.ToJsonString() });
        }
    }
}
