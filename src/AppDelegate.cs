using Alpha;
using Alpha.Bindings;
using Alpha.Bindings.InAppPurchase;

/// <summary>
/// The application's delegate in the first scene: starts the services the settings name and keeps
/// the player's progress when the application goes to the background or closes.
/// </summary>
public class AppDelegate : AppDelegateBase
{
    protected internal override void ApplicationInit()
    {
        DontDestroyOnLoad(gameObject);
        AssemblySettings settings = AssemblySettings.Instance;
        if (settings.FlurryEnabled)
            Flurry.Init(settings.FlurryAppID);
        if (settings.FacebookEnabled)
            UnityFacebook.Instance.Init(settings.Facebook_AppID, "public_profile,user_friends,publish_actions");

        Fyber.Instance.Init(settings.Fyber_AppID, settings.Fyber_ClientSecurityToken);
        Fyber.Instance.VideoEnabled = true;

        InAppPurchase.AndroidAppPublicKey = settings.AndroidAppPublicKey;
        InAppPurchase.Instance.Init();
    }

    protected internal override void ApplicationResignActive()
    {
        SaveProgress();
    }

    protected internal override void ApplicationQuit()
    {
        SaveProgress();
    }

    private void SaveProgress()
    {
        QuestManager.Instance.SaveProgress();
        Player.RealPlayer.SaveToFile();
    }
}
