/*
 * Wraps Graph API calls for a Unity game. A lazily created singleton MonoBehaviour holds the app
 * id, permissions, token and cached user and leader data, and builds requests by joining
 * GraphApiUrl, a path and the access token. Most public queries start a coroutine through API,
 * which waits on the WWW request and passes it to CheckErrorsAsync. That step sorts the outcome
 * into success, retry after signing in again, or fatal. The query's switch then parses the JSON
 * with SimpleJSON, calls the query again, or reports a default value. Init must run before Login,
 * and every query returns at once while IsLoggedIn is false.
 */
using Alpha;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region FBUserData
/// <summary>
/// Holds one user's id, name, score and picture. Only id and name come from JSON; score and picture
/// are filled in later by the score and picture queries.
/// </summary>
public class FBUserData
{
   /// <summary>
   /// Placeholder values for a user that has not been loaded.
   /// </summary>
   public FBUserData()
   {
      Id = "user";
      Name = "Player";
      Score = 0;
   }

   /// <summary>
   /// Reads only the "id" and "name" members; Score starts at 0 even when the node carries a score.
   /// </summary>
   public FBUserData(SimpleJSON.JSONNode json)
   {
      Id = json["id"].Value;
      Name = json["name"].Value;
      Score = 0;
   }

   public string Id { get; private set; }
   public string Name { get; private set; }
   /// <summary>
   /// Publicly settable so GetScores results and UpdateSelfUserData can write it after
   /// construction.
   /// </summary>
   public int Score { get; set; }
   /// <summary>
   /// Never set by either constructor, so it stays null until a picture request assigns it.
   /// </summary>
   public Texture2D Picture { get; set; }
}
#endregion

#region HTTP
/// <summary>
/// Thin factory for WWW requests; building the WWW starts the transfer, and callers yield on it
/// until it finishes.
/// </summary>
public static class HTTP
{
   /// <summary>
   /// Each dictionary entry becomes a form field; supplying a form makes the request a POST.
   /// </summary>
   public static WWW POST(string url, Dictionary<string, string> data)
   {
      WWWForm form = new WWWForm();
      foreach (KeyValuePair<string, string> value in data)
      {
         form.AddField(value.Key, value.Value);
      }
      return new WWW(url, form);
   }

   /// <summary>
   /// Sends the bytes as a single binary form field named fieldName.
   /// </summary>
   public static WWW POST(string url, string fieldName, byte[] data)
   {
      WWWForm form = new WWWForm();
      form.AddBinaryData(fieldName, data);
      return new WWW(url, form);
   }

   /// <summary>
   /// A WWW with no form issues a plain GET.
   /// </summary>
   public static WWW GET(string url)
   {
      return new WWW(url);
   }
}
#endregion

/// <summary>
/// Graph API client used through Instance; the instance's runtime type is SdkFacebook, so the
/// virtual members below may be replaced.
/// </summary>
public class UnityFacebook : MonoBehaviour
{
   /// <summary>
   /// Backing field for the lazily created singleton.
   /// </summary>
   private static UnityFacebook _instance = null;
   /// <summary>
   /// Width and height, 75 by 75, that UpdateLeaderUserData requests for the leader's picture.
   /// </summary>
   public static readonly Vector2 DefaultIconSize = new Vector2(75f, 75f);
   // Base address of the Graph API
   public static string GraphApiUrl = "https://graph.facebook.com/v2.2";
   /// <summary>
   /// The first access creates a GameObject named "Facebook" with an SdkFacebook component and
   /// marks it DontDestroyOnLoad so it survives scene changes; later accesses return the same
   /// component.
   /// </summary>
   public static UnityFacebook Instance
   {
      get
      {
         if (_instance == null)
         {
            GameObject facebookObject = new GameObject("Facebook");
            _instance = facebookObject.AddComponent<SdkFacebook>();
            DontDestroyOnLoad(facebookObject);
         }
         return _instance;
      }
   }

   /// <summary>
   /// Null until Init runs; Login checks it, and the score queries use it as the default app id.
   /// </summary>
   public string FbAppId { get; protected set; }

   /// <summary>
   /// Kept on Player.RealPlayer.FbAccessToken, so the token lives with the player data rather than
   /// in this object.
   /// </summary>
   public virtual string AccessToken
   {
      get { return Player.RealPlayer.FbAccessToken; }
      protected set { Player.RealPlayer.FbAccessToken = value; }
   }

   /// <summary>
   /// Reused by CheckErrorsAsync when it signs in again after an invalid token.
   /// </summary>
   public string Permissions { get; protected set; }
   /// <summary>
   /// Set by GetUserData and UpdateSelfUserData, and cleared by Logout.
   /// </summary>
   public FBUserData User { get; protected set; }
   /// <summary>
   /// First entry of the app-wide score list, set by UpdateLeaderUserData; Logout leaves it in
   /// place.
   /// </summary>
   public FBUserData Leader { get; protected set; }

   /// <summary>
   /// True only for a non-null, non-empty token; each public query checks this before building a
   /// request.
   /// </summary>
   public virtual bool IsLoggedIn
   {
      get { return AccessToken != null && AccessToken != string.Empty; }
   }

   /// <summary>
   /// Stores the settings first so that IsLoggedIn sees the passed token; when a token is supplied,
   /// user data is fetched at once.
   /// </summary>
   public virtual void Init(string fbAppId, string permissions, string accessToken = null)
   {
      FbAppId = fbAppId;
      AccessToken = accessToken;
      Permissions = permissions;
      if (IsLoggedIn)
      {
         GetUserData();
      }
   }

   /// <summary>
   /// Only checks that Init ran, logging an error rather than throwing when it has not; it neither
   /// signs in nor invokes callBack, which is left to the override.
   /// </summary>
   public virtual void Login(string permissions = null, System.Action callBack = null)
   {
      if (FbAppId == null)
      {
         Debug.LogError(new System.Exception("Initialize Facebook first! (Facebook.Instance.Init())"));
      }
   }

   /// <summary>
   /// Clears the token and cached user; permissions and app id stay set, so Login can follow
   /// directly.
   /// </summary>
   public virtual void Logout()
   {
      AccessToken = null;
      User = null;
   }

   /// <summary>
   /// Args must already be query text with no leading separator. For example, func "me" with args
   /// "fields=id,name" gives GraphApiUrl/me?fields=id,name&amp;access_token=TOKEN, and empty args
   /// give GraphApiUrl/me?access_token=TOKEN.
   /// </summary>
   private WWW CreateGetRequest(string func, string args)
   {
      WWW result;
      if (args == null || args == string.Empty)
      {
         result = HTTP.GET(
             string.Format("{0}/{1}?access_token={2}", GraphApiUrl, func, AccessToken));
      }
      else
      {
         result = HTTP.GET(
             string.Format("{0}/{1}?{2}&access_token={3}", GraphApiUrl, func, args, AccessToken));
      }
      return result;
   }

   /// <summary>
   /// The token travels in the URL query while args are sent as form fields.
   /// </summary>
   private WWW CreatePostRequest(string func, Dictionary<string, string> args)
   {
      return HTTP.POST(string.Format("{0}/{1}?access_token={2}", GraphApiUrl, func, AccessToken), args);
   }

   /// <summary>
   /// With a null token the coroutine ends without sending anything and the callback never runs;
   /// otherwise it resumes once the request completes, whether or not it failed.
   /// </summary>
   private IEnumerator API(string func, string args, System.Action<WWW> callBack)
   {
      if (AccessToken != null)
      {
         WWW query = CreateGetRequest(func, args);
         yield return query;
         if (callBack != null)
         {
            callBack(query);
         }
      }
   }

   /// <summary>
   /// Overload for calls with no query arguments.
   /// </summary>
   private IEnumerator API(string func, System.Action<WWW> callBack)
   {
      return API(func, string.Empty, callBack);
   }

   /// <summary>
   /// POST counterpart of the GET coroutine, with the same null-token behaviour.
   /// </summary>
   private IEnumerator API(string func, Dictionary<string, string> args, System.Action<WWW> callBack)
   {
      if (AccessToken != null)
      {
         WWW query = CreatePostRequest(func, args);
         yield return query;
         if (callBack != null)
         {
            callBack(query);
         }
      }
   }

   /// <summary>
   /// Verdict from CheckErrorsAsync that each query's switch acts on.
   /// </summary>
   private enum ErrorResult
   {
      NoError,
      RetryAction,
      FatalError
   }

   /// <summary>
   /// A coroutine because recovering from an auth error means waiting for a new login before
   /// reporting RetryAction. The checks run in a fixed order: first an unreachable host, then the
   /// WWW-AUTHENTICATE response header, then any other error, which counts as fatal.
   /// </summary>
   private IEnumerator CheckErrorsAsync(WWW result, System.Action<ErrorResult> callBack)
   {
      if (callBack != null)
      {
         if (result.error != null)
         {
            // With no reachable host, signing in again could not help, so the error is reported as
            // fatal at once.
            if (result.error.Contains("Host not found"))
            {
               callBack(ErrorResult.FatalError);
               yield break;
            }
            if (result.responseHeaders != null)
            {
               string errors;
               // TryGetValue leaves errors null when the header is absent, which falls through to
               // the fatal result.
               result.responseHeaders.TryGetValue("WWW-AUTHENTICATE", out errors);
               if (errors != null && errors != string.Empty)
               {
                  // The token is rejected, so the user signs in again with the stored permissions.
                  // The flag set by Login's callback is polled once per frame, and RetryAction is
                  // reported only after it turns true.
                  if (errors.Contains("invalid_token"))
                  {
                     bool fbClosed = false;
                     Login(Permissions, () => { fbClosed = true; });
                     while (!fbClosed) yield return null;
                     callBack(ErrorResult.RetryAction);
                     yield break;
                  }
                  else if (errors.Contains("insufficient_scope"))
                  {
                     // The last space-separated word of the header, minus its final character, is
                     // taken as the missing permission; for a header ending "a b c;" the word is
                     // "c;", which becomes "c".
                     string[] substrings = errors.Split(' ');
                     string missed = substrings[substrings.Length - 1];
                     missed = missed.Remove(missed.Length - 1);
                     bool fbClosed = false;
                     // The new login asks only for that one permission.
                     Login(missed, () => { fbClosed = true; });
                     while (!fbClosed) yield return null;
                     callBack(ErrorResult.RetryAction);
                     yield break;
                  }
               }
            }
            // Any other failure is not recovered by signing in again.
            callBack(ErrorResult.FatalError);
         }
         else
         {
            // Only a request with no error reaches this branch.
            callBack(ErrorResult.NoError);
         }
      }
      else
      {
         callBack(ErrorResult.FatalError);
      }
   }

   /// <summary>
   /// Fire-and-forget fetch used by Init. It updates User only on a clean, parsable response and
   /// has no error classification or retry.
   /// </summary>
   public void GetUserData()
   {
      if (!IsLoggedIn) return;
      StartCoroutine(
          API("me", "fields=id,name",
              res =>
              {
                 if (res.error == null)
                 {
                    SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                    if (json != null)
                    {
                       User = new FBUserData(json);
                    }
                 }
              }));
   }

   /// <summary>
   /// The callback receives the parsed user, or null on a fatal error or unparsable body.
   /// RetryAction repeats the whole query after the new login, with the same callback and user id.
   /// </summary>
   public void GetUserData(System.Action<FBUserData> callBack, string userId = "me")
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;

      StartCoroutine(
          API(userId, "fields=id,name",
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                          FBUserData user = null;
                                          if (json != null)
                                          {
                                             user = new FBUserData(json);
                                          }
                                          callBack(user);
                                          break;
                                       case ErrorResult.RetryAction:
                                          GetUserData(callBack, userId);
                                          break;
                                       case ErrorResult.FatalError:
                                          callBack(null);
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// Builds optional query args, each with a leading '&amp;'. For example, width 75, height 75 and
   /// type null give "&amp;width=75&amp;height=75", which becomes "width=75&amp;height=75". On
   /// success the response body is handed over as a texture.
   /// </summary>
   public void GetUserPicture(System.Action<Texture2D> callBack, string userId = "me", int? width = null, int? height = null, string type = null)
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;

      string args = width != null ? "&width=" + width : string.Empty;
      args += height != null ? "&height=" + height : string.Empty;
      args += type != null ? "&type=" + type : string.Empty;
      // The first '&' is stripped because CreateGetRequest adds its own separator; with all
      // options null the args stay empty and no extra parameters are sent.
      if (args != null && args != string.Empty)
      {
         args = args.Remove(0, 1);
      }
      StartCoroutine(
          API(string.Format("{0}/picture", userId), args,
              res =>
                 StartCoroutine(CheckErrorsAsync(res,
                          err =>
                          {
                             switch (err)
                             {
                                case ErrorResult.NoError:
                                   callBack(res.texture);
                                   break;
                                case ErrorResult.RetryAction:
                                   GetUserPicture(callBack, userId, width, height, type);
                                   break;
                                case ErrorResult.FatalError:
                                   callBack(null);
                                   break;
                             }
                          }))));
   }

   /// <summary>
   /// Requests id, name and installed, but each FBUserData keeps only id and name. A null result
   /// means a fatal error or a missing "data" node.
   /// </summary>
   public void GetFriends(System.Action<FBUserData[]> callBack)
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;

      StartCoroutine(
          API("me/friends", "fields=id,name,installed",
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                          SimpleJSON.JSONNode data = json["data"];
                                          // Only a "data" node that compares equal to null gives
                                          // null; an empty array produces a zero-length array
                                          // instead.
                                          if (data == null)
                                          {
                                             callBack(null);
                                             break;
                                          }
                                          FBUserData[] users = new FBUserData[data.Count];
                                          for (int i = 0; i < data.Count; ++i)
                                          {
                                             users[i] = new FBUserData(data[i]);
                                          }
                                          callBack(users);
                                          break;
                                       case ErrorResult.RetryAction:
                                          GetFriends(callBack);
                                          break;
                                       case ErrorResult.FatalError:
                                          callBack(null);
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// Reads userId/scores and looks for the entry whose application.id equals appId, defaulting to
   /// FbAppId. For example, with entries for apps "1" and "2" and appId "2", the second entry's
   /// score is reported. A negative score is reported as 0, as is no match, no data, or a fatal
   /// error.
   /// </summary>
   public void GetScores(System.Action<int> callBack, string userId = "me", string appId = null)
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;
      if (appId == null)
      {
         appId = FbAppId;
      }
      StartCoroutine(
          API(string.Format("{0}/scores", userId),
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                          SimpleJSON.JSONNode data = json["data"];
                                          if (data == null)
                                          {
                                             callBack(0);
                                             break;
                                          }
                                          for (int i = 0; i < data.Count; ++i)
                                          {
                                             string app = data[i]["application"]["id"];
                                             if (!string.Equals(app, appId)) continue;

                                             int scores = data[i]["score"].AsInt;
                                             callBack(scores >= 0 ? scores : 0);
                                             // Return leaves the lambda after the first match, so
                                             // the trailing callBack(0) is not reached.
                                             return;
                                          }
                                          callBack(0);
                                          break;
                                       case ErrorResult.RetryAction:
                                          GetScores(callBack, userId, appId);
                                          break;
                                       case ErrorResult.FatalError:
                                          callBack(0);
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// Reads appId/scores and builds one user per entry from its "user" node, with Score taken from
   /// the entry. Users keep the order of the response, and UpdateLeaderUserData treats index 0 as
   /// the leader. A fatal error, missing data or an empty list gives null.
   /// </summary>
   public void GetScores(System.Action<FBUserData[]> callBack, string appId = null)
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;
      if (appId == null)
      {
         appId = FbAppId;
      }
      StartCoroutine(
          API(string.Format("{0}/scores", appId),
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                          SimpleJSON.JSONNode data = json["data"];
                                          if (data == null || data.Count == 0)
                                          {
                                             callBack(null);
                                             break;
                                          }
                                          FBUserData[] users = new FBUserData[data.Count];
                                          for (int i = 0; i < data.Count; ++i)
                                          {
                                             users[i] = new FBUserData(data[i]["user"]);
                                             users[i].Score = data[i]["score"].AsInt;
                                          }
                                          callBack(users);
                                          break;
                                       case ErrorResult.RetryAction:
                                          GetScores(callBack, appId);
                                          break;
                                       case ErrorResult.FatalError:
                                          callBack(null);
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// A negative score means posting the cached User.Score. The request always goes to me/scores;
   /// userId is only passed along on retry. The optional callback gets true only when the
   /// response's "success" member is true.
   /// </summary>
   public void SetScores(int score = -1, System.Action<bool> callBack = null, string userId = "me")
   {
      if (!IsLoggedIn) return;

      if (score < 0)
      {
         score = User.Score;
      }
      Dictionary<string, string> args = new Dictionary<string, string>();
      args.Add("score", score.ToString());

      StartCoroutine(
          API("me/scores", args,
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          if (callBack != null)
                                          {
                                             SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                             callBack(json != null && json["success"].AsBool);
                                          }
                                          break;
                                       case ErrorResult.RetryAction:
                                          // The retry reuses the resolved score, not -1, so the
                                          // value posted after signing in again matches the first
                                          // attempt.
                                          SetScores(score, callBack, userId);
                                          break;
                                       case ErrorResult.FatalError:
                                          if (callBack != null)
                                          {
                                             callBack(false);
                                          }
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// Scans the permissions list for an entry whose "permission" equals the given name. The result
   /// is true only when that entry's "status" is exactly "granted"; no match, missing data or a
   /// fatal error give false.
   /// </summary>
   public void CheckPermission(string permission, System.Action<bool> callBack, string userId = "me")
   {
      if (!IsLoggedIn) return;
      if (callBack == null) return;

      StartCoroutine(
          API(string.Format("{0}/permissions", userId),
              res => StartCoroutine(
                        CheckErrorsAsync(res,
                                 err =>
                                 {
                                    switch (err)
                                    {
                                       case ErrorResult.NoError:
                                          SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(res.text);
                                          SimpleJSON.JSONNode data = json["data"];
                                          if (data == null)
                                          {
                                             callBack(false);
                                             break;
                                          }
                                          for (int i = 0; i < data.Count; ++i)
                                          {
                                             string name = data[i]["permission"];
                                             if (!string.Equals(name, permission)) continue;

                                             callBack(string.Equals(data[i]["status"].Value, "granted"));
                                             return;
                                          }
                                          callBack(false);
                                          break;
                                       case ErrorResult.RetryAction:
                                          CheckPermission(permission, callBack, userId);
                                          break;
                                       case ErrorResult.FatalError:
                                          callBack(false);
                                          break;
                                    }
                                 }))));
   }

   /// <summary>
   /// Chains two queries. The fetched user replaces User first, and the score for "me" under
   /// FbAppId is written onto that object afterwards. A failed user fetch leaves User unchanged and
   /// skips the score request.
   /// </summary>
   public void UpdateSelfUserData()
   {
      if (!IsLoggedIn) return;
      GetUserData(res =>
      {
         if (res == null) return;
         User = res;
         GetScores(scores =>
         {
            User.Score = scores;
         });
      });
   }

   /// <summary>
   /// Fetches the app-wide scores, stores the first entry as Leader and then requests its picture
   /// at DefaultIconSize. A freshly built entry never has a picture, so the picture request runs on
   /// each call that finds a leader; an empty or failed score list leaves Leader unchanged.
   /// </summary>
   public void UpdateLeaderUserData()
   {
      if (!IsLoggedIn) return;
      GetScores(leaders =>
      {
         if (leaders == null || leaders.Length == 0) return;
         Leader = leaders[0];
         if (Leader.Picture == null)
         {
            GetUserPicture(pic =>
            {
               Leader.Picture = pic;
            }, Leader.Id, (int)DefaultIconSize.x, (int)DefaultIconSize.y);
         }
      });
   }
}
