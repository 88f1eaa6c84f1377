// Stand-ins for the Facebook sign-in plugin (SPFacebook, FB_LoginResult), Facebook.Unity.AccessToken and
// Facebook.Unity.FB app events. Init and login succeed at once; the user id comes from the environment
// variable FACEBOOK_USER_ID (default "local-user"). App events are logged.
using System;
using System.Collections.Generic;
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

    public void Init()
    {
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
