/*
 * Serializable build and app settings, loaded once from the "AssemblyData" Resources asset and
 * cached for later reads. Holds the app's identity, platform targets, third-party service ids and
 * analytics event names. Game Center ids and in-app product ids are built from BundleID. Also
 * sorts the current screen size into a DeviceFamily and builds store URLs from an app id.
 * ReleaseInstance drops the cache, so the next Instance read loads the asset again.
 */
using System;
using Alpha.Bindings.InAppPurchase;
using UnityEngine;

[Serializable]
public class AssemblySettings
{
    private static AssemblySettings _instance = null;
    public static AssemblySettings Instance
    {
        get
        {
            // The fallback object from LoadFromResources is cached too, so a missing asset is
            // logged once per load and not on every access.
            if (_instance == null)
            {
                _instance = LoadFromResources();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The next Instance read calls LoadFromResources again.
    /// </summary>
    internal static void ReleaseInstance()
    {
        _instance = null;
    }

    private static AssemblySettings LoadFromResources()
    {
        AssemblySettingsContainer asc = Resources.Load<AssemblySettingsContainer>("AssemblyData");
        // When the asset is absent, an error is logged and default settings are returned. Strings
        // are then null and AndroidBundleVersionCode is 1.
        if (asc == null)
        {
            Debug.LogError("Assembly is not assigned");
            return new AssemblySettings();
        }
        else
        {
            return asc._data;
        }
    }

    public string AssemblyName;
    public DateTime Timestamp;

    public string AppName;
    public string DisplayName;
    public string BundleID;

    public string Defines;

    public string AppIconFormat;

    public TargetPlatform TargetPlatform;
    public iOSTargetDevice iOSTargetDevice;

    public string AndroidAppPublicKey;
    public int AndroidBundleVersionCode = 1;

    [Serializable]
    public struct TargetOrientations
    {
        public bool Portrait;
        public bool PortraitUpsideDown;
        public bool LandscapeLeft;
        public bool LandscapeRight;

        /// <summary>
        /// The arguments are in field order: portrait, upside down, landscape left, landscape
        /// right.
        /// </summary>
        public TargetOrientations(bool p, bool pud, bool ll, bool lr)
        {
            Portrait = p;
            PortraitUpsideDown = pud;
            LandscapeLeft = ll;
            LandscapeRight = lr;
        }
    }

    /// <summary>
    /// By default all four orientations are allowed.
    /// </summary>
    public TargetOrientations AllowedOrientations = new TargetOrientations(true, true, true, true);

    public bool IsFree;
    public string ITunes_AppID_Full;
    public string ITunes_AppID_Free;


    public bool ChartboostEnabled;
    public string Chartboost_AppID;
    public string Chartboost_AppSignature;

    public bool FacebookEnabled;
    public string Facebook_AppID;
    public string Facebook_AppName;

    public bool VungleEnabled;
    public string Vungle_AppID;

    public string Fyber_AppID;
    public string Fyber_ClientSecurityToken;

    public bool FlurryEnabled;
    public string FlurryAppID;

    #region Event Log

    // on main menu
    public const string Flurry_MainMenu_OpenInfo = "MainMenu_OpenInfo";
    public const string Flurry_MainMenu_OpenAchievements = "MainMenu_OpenAchievements";
    public const string Flurry_MainMenu_OpenStatistic = "MainMenu_OpenStatistic";

    // on game
    public const string Flurry_Gameplay_FirstFraction = "Gameplay_FirstFraction";
    public const string Flurry_Gameplay_Decision = "Gameplay_Decision";
    public const string Flurry_Gameplay_ManualExit = "Gameplay_ManualExit";
    public const string Flurry_Gameplay_TapMoney = "Gameplay_TapMoney";
    public const string Flurry_Gameplay_TapTurns = "Gameplay_TapTurns";
    public const string Flurry_Gameplay_TapHelp = "Gameplay_TapHelp";

    public const string Flurry_Gameplay_OnceTurnsCount = "Gameplay_OnceTurnsCount";
    public const string Flurry_Gameplay_TotalTurnsCount = "Gameplay_TotalTurnsCount";
    public const string Flurry_Gameplay_SessionPlayTime = "Gameplay_SessionPlayTime";

    public const string Flurry_Gameplay_OnceSpentMoney = "Gameplay_OnceSpentMoney";
    public const string Flurry_Gameplay_TotalSpentMoney = "Gameplay_TotalSpentMoney";

    public const string Flurry_Gameplay_OnceConspiracyCount = "Gameplay_OnceConspiracyCount";
    public const string Flurry_Gameplay_TotalConspiracyCount = "Gameplay_TotalConspiracyCount";

    public const string Flurry_Gameplay_OnceAudienceCount = "Gameplay_OnceAudienceCount";
    public const string Flurry_Gameplay_TotalAudienceCount = "Gameplay_TotalAudienceCount";

    public const string Flurry_Gameplay_RedFractionsCount = "Gameplay_RedFractionsCount";
    public const string Flurry_Gameplay_OpenAdvisor = "Gameplay_OpenAdvisor";
    public const string Flurry_Gameplay_TurnsToConspiracy = "Gameplay_TurnsToConspiracy";

    public const string Flurry_Gameplay_OpenFullVersion = "Gameplay_OpenFullVersion";
    
    // on game result
    public const string Flurry_GameResult_Close = "GameResult_Close";
    public const string Flurry_GameResult_FB_ShareResult = "GameResult_FB_ShareResult";
    public const string Flurry_GameResult_TW_ShareResult = "GameResult_TW_ShareResult";
    public const string Flurry_GameResult_VK_ShareResult = "GameResult_VK_ShareResult";
    public const string Flurry_GameResult_OpenFullVersion = "GameResult_OpenFullVersion";

    // in app purchases
    public const string Flurry_IAP_BuyAdvisor = "IAP_BuyAdvisor";
    public const string Flurry_IAP_BuyMoney = "IAP_BuyMoney";
    public const string Flurry_IAP_BuySuppressRevolution = "IAP_BuySuppressRevolution";

    // common
    public const string Flurry_ClickInterstitial = "ClickInterstitial";
    public const string Flurry_RateIt = "RateIt";

    public const string Flurry_FB_Login = "FB_Login";
    public const string Flurry_TW_Login = "TW_Login";
    public const string Flurry_VK_Login = "VK_Login";

    public const string Flurry_FB_ShareAchievement = "FB_ShareAchievement";
    public const string Flurry_TW_ShareAchievement = "TW_ShareAchievement";
    public const string Flurry_VK_ShareAchievement = "VK_ShareAchievement";

    public const string Flurry_GameReport_OpenFullVersion = "GameReport_OpenFullVersion";

    #endregion

    /// <summary>
    /// The public property wraps a private field marked SerializeField, so Unity still saves the
    /// value with the rest of the settings.
    /// </summary>
    public bool CheatMode { get { return _cheatMode; } set { _cheatMode = value; } }
    [SerializeField]
    private bool _cheatMode;

    public string GetAchievementId(string achievementName)
    {
        // With BundleID "a.b" and name "win", this gives "a.b.gc.achv.win".
        return string.Concat(this.BundleID, ".gc.achv.", achievementName);
    }

    public string LeaderboardID_Turns
    {
        get
        {
            // A new string is built on each read, so it always follows the current BundleID.
            return BundleID + ".gc.lb.turns";
        }
    }

    #region In-app purchase

    /// <summary>
    /// These are created on first access and kept. If BundleID changes later, they keep the id they
    /// were built with.
    /// </summary>
    private InAppProduct _IAP_Advisor;
    private InAppProduct _IAP_Money;

    public InAppProduct IAP_Advisor
    {
        get
        {
            if (_IAP_Advisor == null)
            {
                _IAP_Advisor = new InAppProduct(BundleID + ".iap.advisor");
            }
            return _IAP_Advisor;
        }
    }

    public InAppProduct IAP_Money
    {
        get
        {
            if (_IAP_Money == null)
            {
                // With BundleID "a.b", the product id is "a.b.iap.money2".
                _IAP_Money = new InAppProduct(BundleID + ".iap.money2");
            }
            return _IAP_Money;
        }
    }

    #endregion

    /// <summary>
    /// Reads Screen.width and Screen.height at call time and needs an exact pixel match, so any
    /// other size returns Unknown. The first test names both orientations. Later tests use the
    /// longer side, so rotation does not matter there. For example, 750x1334 has long side 1334 and
    /// gives iPhone6, and 1536x2048 gives iPhone4.
    /// </summary>
    public static DeviceFamily DeviceFamily
    {
        get
        {
            DeviceFamily family = DeviceFamily.Unknown;
            Vector2 r = new Vector2(Screen.width, Screen.height);
            float r_long = Mathf.Max(r.x, r.y);

            // This runs before the long-side 1280 branch, so 720x1280 in either orientation is
            // HdReady. Other sizes with a long side of 1280, such as 800x1280, reach the iPhone5
            // branch further down.
            if ((r.x == 1280 && r.y == 720) || (r.y == 1280 && r.x == 720))
            { // HD Ready
                family = DeviceFamily.HdReady;
            }
            else if (r_long == 1920)
            { // Full HD
                family = DeviceFamily.FullHd;
            }
            else if (r_long == 1024 || r_long == 2048)
            {
                family = DeviceFamily.iPhone4;
            }
            else if (r_long == 960 || r_long == 480)
            {
                family = DeviceFamily.iPhone4;
            }
            else if (r_long == 1136)
            { // iPhone5
                family = DeviceFamily.iPhone5;
            }
            else if (r_long == 1334)
            {
                family = DeviceFamily.iPhone6;
            }
            else if (r_long == 1280) 
            {
                family = DeviceFamily.iPhone5;
            }
            else if (r_long == 800)
            {
                family = DeviceFamily.iPhone6;
            }

            return family;
        }
    }

    /// <summary>
    /// When IsFree is true, this returns ITunes_AppID_Free. Otherwise it returns ITunes_AppID_Full.
    /// </summary>
    public string ITunes_AppID { get { return IsFree ? ITunes_AppID_Free : ITunes_AppID_Full; } }

    public string GetApplicationHTTPUrl(string appID)
    {
        return "http://www.ixlaria.example";
    }

    public string GetApplicationUrl(string appID)
    {
        return string.Format("market://details?id={0}", appID);
    }

    public string GetRateAndReviewUrl(string appID)
    {
        // This gives the same string as GetApplicationUrl for the same appID.
        return string.Format("market://details?id={0}", appID);
    }
}
