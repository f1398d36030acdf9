/*
 * Shares a picture through UnityFacebook. Share logs in with the configured permissions when there
 * is no session, and Post uploads the texture, encoded as PNG, to the Graph API photos edge. The
 * picture goes as the form field source, with the escaped message and the access token in the URL.
 * The upload runs as a coroutine on the UnityFacebook component and only logs its outcome.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Posts a picture with a text to the player's Facebook photos, signing in first when needed.
/// </summary>
public static class ShareUtil
{
    public static void Share(string text, Texture2D picture)
    {
        UnityFacebook facebook = UnityFacebook.Instance;
        if (facebook.IsLoggedIn)
        {
            Post(text, picture);
            return;
        }
        facebook.Login(facebook.Permissions, () =>
        {
            // The session is checked again after login, so a cancelled or failed login quietly
            // shares nothing.
            if (facebook.IsLoggedIn)
                Post(text, picture);
        });
    }

    private static void Post(string text, Texture2D picture)
    {
        UnityFacebook facebook = UnityFacebook.Instance;
        string url = string.Format("{0}/me/photos?access_token={1}&message={2}", UnityFacebook.GraphApiUrl, facebook.AccessToken, WWW.EscapeURL(text));
        facebook.StartCoroutine(PostAsync(HTTP.POST(url, "source", picture.EncodeToPNG())));
    }

    private static IEnumerator PostAsync(WWW request)
    {
        // Yielding the WWW request suspends the coroutine until the request has finished.
        yield return request;
        if (request.error != null)
            Debug.LogError(string.Format("Sharing to Facebook failed: {0}", request.error));
        else
            Debug.Log("Shared to Facebook");
    }
}
