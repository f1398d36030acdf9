// Stand-in for the SponsorPay (Fyber) Unity plugin: an ad service, not rebuilt. Every request
// finds an offer and answers on a later frame, as the plugin answers through the engine; a shown
// interstitial closes, a started video finishes. A request made before Start was given an app id
// answers with a native exception, as the SDK does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SponsorPay
{
    public enum SPLogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error
    }

    public class SponsorPayPlugin
    {
        private readonly List<KeyValuePair<float, Action>> _answers = new List<KeyValuePair<float, Action>>();
        private string _appId;

        public event Action<bool> OnInterstitialRequestResponseReceived;
        public event Action<string> OnInterstitialRequestErrorReceived;
        public event Action<string> OnInterstitialStatusCloseReceived;
        public event Action<string> OnInterstitialStatusErrorReceived;
        public event Action<bool> OnBrandEngageRequestResponseReceived;
        public event Action<string> OnBrandEngageRequestErrorReceived;
        public event Action<string> OnBrandEngageResultReceived;
        public event Action<string> OnNativeExceptionReceived;

        public bool IsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The user id and security token are ignored and only the app id is kept, which Answer
        /// checks; the plugin hands all three to the native SDK.
        /// </summary>
        public void Start(string appId, string userId, string securityToken)
        {
            _appId = appId;
        }

        /// <summary>
        /// This method and the two below do nothing in this stub, whereas the plugin passes these
        /// settings on to the native SDK.
        /// </summary>
        public void EnableLogging(bool enable)
        {
        }

        public void SetLogLevel(SPLogLevel level)
        {
        }

        public void ShowBrandEngageRewardNotification(bool show)
        {
        }

        public void RequestInterstitialAds()
        {
            Answer(delegate
            {
                if (OnInterstitialRequestResponseReceived != null)
                {
                    OnInterstitialRequestResponseReceived(true);
                }
            });
        }

        public void ShowInterstitialAd()
        {
            Answer(delegate
            {
                if (OnInterstitialStatusCloseReceived != null)
                {
                    OnInterstitialStatusCloseReceived("CLOSE_USER");
                }
            });
        }

        public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
        {
            Answer(delegate
            {
                if (OnBrandEngageRequestResponseReceived != null)
                {
                    OnBrandEngageRequestResponseReceived(true);
                }
            });
        }

        public void StartBrandEngage()
        {
            Answer(delegate
            {
                if (OnBrandEngageResultReceived != null)
                {
                    OnBrandEngageResultReceived("CLOSE_FINISHED");
                }
            });
        }

        private void Answer(Action answer)
        {
            if (_appId == null)
            {
                answer = delegate
                {
                    if (OnNativeExceptionReceived != null)
                    {
                        OnNativeExceptionReceived("The SDK was not started with an app id");
                    }
                };
            }
            _answers.Add(new KeyValuePair<float, Action>(Time.time, answer));
        }

        // Runs the answers to the requests made before this frame.
        internal void Pump()
        {
            foreach (KeyValuePair<float, Action> answer in _answers.ToArray())
            {
                if (answer.Key < Time.time)
                {
                    _answers.Remove(answer);
                    answer.Value();
                }
            }
        }
    }
}
