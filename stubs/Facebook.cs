// Stand-in for the Facebook sign-in (Facebook.Unity): a login answers with the FB_ACCESS_TOKEN
// setting as {"access_token": ...}, or as cancelled when it is unset; ShareLink records the link.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static List<Uri> SharedLinks = new List<Uri>();

        /// <summary>
        /// Calls back at once, with no dialog; the Facebook SDK shows a login dialog and answers
        /// later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string token = Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN");
            callback(string.IsNullOrEmpty(token)
                ? new Result { Cancelled = true }
                : new Result { RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { { "access_token", token } }) });
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            SharedLinks.Add(contentURL);
            callback?.Invoke(new Result { RawResult = "{}" });
        }
    }
}
