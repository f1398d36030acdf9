/*
 * Subclass that the UnityFacebook singleton creates, reading login state and token from FB. Init,
 * Login and Logout run the base-class bookkeeping first and then make the matching FB call.
 */
using UnityEngine;

public class SdkFacebook : UnityFacebook
{
   public override bool IsLoggedIn
   {
      get { return FB.IsLoggedIn; }
   }

   public override string AccessToken
   {
      get { return FB.AccessToken; }
      // The setter ignores its value, so token assignments made here and in the base class leave
      // reads tied to FB.AccessToken.
      protected set { }
   }
   
   public override void Init(string fbAppId, string permissions, string accessToken = null)
   {
      base.Init(fbAppId, permissions, accessToken);
      FB.Init(() =>
      {
         if (FB.IsLoggedIn)
         {
            AccessToken = FB.AccessToken;
         }
      });
   }

   public override void Login(string permissions = null, System.Action callBack = null)
   {
      base.Login(permissions, callBack);
      FB.Login(Permissions, res =>
      {
         if (FB.IsLoggedIn)
         {
            AccessToken = FB.AccessToken;
         }
         if (callBack != null)
         {
            callBack();
         }
      });
   }

   public override void Logout()
   {
      base.Logout();
      FB.Logout();
   }
}
