// Stand-in for the Facebook SDK's FB: a sign-in service, not rebuilt. It signs in against the
// Graph API stand-in that is running (GraphServer.Running), which grants the asked scope to its
// player and hands back a token that it accepts.
using System;
using FacebookGraph;

public static class FB
{
    private static string _accessToken;

    public static bool IsLoggedIn
    {
        get { return _accessToken != null; }
    }

    public static string AccessToken
    {
        get { return _accessToken; }
    }

    public static void Init(Action onInitComplete)
    {
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    // The callback gets the error, or null once signed in.
    public static void Login(string scope, Action<string> callback)
    {
        string error = null;
        if (GraphServer.Running == null)
        {
            error = "Facebook cannot be reached";
        }
        else
        {
            _accessToken = GraphServer.Running.SignIn(scope);
        }
        if (callback != null)
        {
            callback(error);
        }
    }

    public static void Logout()
    {
        _accessToken = null;
    }
}
