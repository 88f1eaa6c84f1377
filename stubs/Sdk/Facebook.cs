// Stand-ins for the Facebook sign-in plugin (SPFacebook, FB_LoginResult), Facebook.Unity.AccessToken and
// Facebook.Unity.FB app events. Init and login succeed at once; the user id comes from the environment
// variable FACEBOOK_USER_ID (default "local-user"). The signed-in user and permissions are kept on the
// device, in facebook-login.txt beside the PlayerPrefs file, and restored at init. App events are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

public class FB_LoginResult
{
    public bool IsSucceeded { get; internal set; }
}

public class SPFacebook
{
    public static event Action OnInitCompleteAction;
    public static event Action<FB_LoginResult> OnAuthCompleteAction;
    static SPFacebook instance;
    public static SPFacebook Instance => instance ??= new SPFacebook();

    static SPFacebook()
    {
        Engine.Resetting += () => { instance = null; Facebook.Unity.AccessToken.CurrentAccessToken = null; };
    }

    public bool IsInited { get; private set; }
    public bool IsLoggedIn => Facebook.Unity.AccessToken.CurrentAccessToken != null;

    static string SavedLogin => Path.Combine(Path.GetDirectoryName(UnityEngine.PlayerPrefs.FilePath), "facebook-login.txt");

    public void Init()
    {
        if (File.Exists(SavedLogin))
        {
            var saved = File.ReadAllLines(SavedLogin);
            Facebook.Unity.AccessToken.CurrentAccessToken = new Facebook.Unity.AccessToken(saved[0]);
            Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.AddRange(saved.Skip(1));
        }
        IsInited = true;
        Engine.Write("[facebook] init");
        OnInitCompleteAction?.Invoke();
    }

    public void Login(params string[] scopes)
    {
        var userId = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
        if (string.IsNullOrEmpty(userId)) userId = "local-user";
        var token = Facebook.Unity.AccessToken.CurrentAccessToken ??= new Facebook.Unity.AccessToken(userId);
        token.Permissions.AddRange(scopes);
        Directory.CreateDirectory(Path.GetDirectoryName(SavedLogin));
        File.WriteAllLines(SavedLogin, new[] { token.UserId }.Concat(token.Permissions));
        Engine.Write("[facebook] login " + userId + " " + string.Join(",", scopes));
        OnAuthCompleteAction?.Invoke(new FB_LoginResult { IsSucceeded = true });
    }
}

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        public string TokenString { get; }
        public List<string> Permissions { get; } = new List<string>();

        internal AccessToken(string userId)
        {
            UserId = userId;
            TokenString = "token-" + userId;
        }
    }

    public static class FB
    {
        public static void ActivateApp() => Engine.Write("[facebook] activate app");
        public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters) => Engine.Write("[facebook] purchase " + amount + " " + currency);
    }
}
