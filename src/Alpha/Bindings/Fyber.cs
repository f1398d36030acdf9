/*
 * Keeps one persistent wrapper around the SponsorPay plugin that loads and shows interstitial and
 * video ads. Each ad kind runs a None, Loading, Ready state machine: Load requests offers, the
 * plugin's handlers move the state, and Show either displays a ready ad or waits and shows it when
 * the offer arrives. Callbacks are chained per ad kind, and the whole chain fires once with the
 * final result. Init subscribes the handlers, and Update starts loads automatically with a
 * doubling delay while autoload is on.
 */
using UnityEngine;

namespace Alpha.Bindings
{
	// Singleton class.
	public class Fyber : MonoBehaviour
	{
		/// <summary>
		/// Seconds before the first autoload attempt. Update doubles the wait after each attempt,
		/// and an available offer restores it to this value.
		/// </summary>
		private const float DEFAULT_TIMEOUT = 4F;

		#region asynchronous

		/// <summary>
		/// Final outcome passed to callbacks. NotSupported and Disabled come straight from Show,
		/// and NotAvailable means no offers. Done and Aborted come from a closed ad, Error from
		/// plugin errors, and Unknown from an unrecognized video result.
		/// </summary>
		public enum AdAsyncResult
		{
			Unknown,
			Error,
			NotAvailable,
			NotSupported,

			Done,
			Aborted,

			Disabled,
		}

		/// <summary>
		/// Load moves None to Loading, and an offer response moves Loading to Ready or back to
		/// None. Show moves Ready back to None as it displays the ad.
		/// </summary>
		private enum AdAsyncState
		{
			None,
			Loading,
			Ready,
		}

		public delegate void AsyncOperationCallback(AdAsyncResult result, string message);

		#endregion

		private static Fyber _instance;

		protected void Awake()
		{
			// The first Fyber registers itself, so a later one is refused.
			if (_instance == null) {
				_instance = this;
				DontDestroyOnLoad(gameObject);
				// Adds the plugin behaviour to this persistent object only when none exists in the
				// scene, so it is not duplicated.
				SponsorPayPluginMonoBehaviour pluginBehaviour = FindObjectOfType<SponsorPayPluginMonoBehaviour>();
				if (pluginBehaviour == null) {
					gameObject.AddComponent<SponsorPayPluginMonoBehaviour>();
				}
			}
			else {
				// Removes only this component, then throws so the duplicate shows up in the log.
				Destroy(this);
				throw new UnityException("You're try to make new instance of singleton object. Use Instance method instead");
			}
		}

		protected void OnDestroy()
		{
			// A refused duplicate is destroyed too, so the static is cleared only when the
			// registered instance goes away.
			if (_instance == this) {
				_instance = null;
			}
		}

		#region singleton

		public static Fyber Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<Fyber>();
					if (_instance == null) {
						_instance = new GameObject("FyberWrapper").AddComponent<Fyber>();
					}
				}
				return _instance;
			}
		}

		#endregion

		private void Update()
		{
			// Time counts only while no ad is loading or ready. Example: enabling sets the counter
			// to 1, so the first load fires 3 seconds later and the delay becomes 8. If no offer
			// comes, the next tries follow after 8, then 16 seconds.
			if (_interstitialEnabled && _interstitialAutoload && _interstitialState == AdAsyncState.None) {
				_interstitialAutoloadingTimeout += Time.deltaTime;
				if (_interstitialAutoloadingTimeout >= _interstitialAutoloadingDelay) {
					_interstitialAutoloadingTimeout = 0F;
					_interstitialAutoloadingDelay *= 2F;
					LoadInterstitial();
				}
			}
			if (_videoEnabled && _videoAutoload && _videoState == AdAsyncState.None) {
				_videoAutoloadingTimeout += Time.deltaTime;
				if (_videoAutoloadingTimeout >= _videoAutoloadingDelay) {
					_videoAutoloadingTimeout = 0F;
					_videoAutoloadingDelay *= 2F;
					LoadVideo();
				}
			}
		}

		#region SponsorPay

		private static void AFyber_PrepareCookieAcceptPolicy()
		{
		}

		private bool _inited;

		public void Init(string appId, string clientSecurityToken, string clientId = null)
		{
			// Repeated calls are ignored. _inited is set even on unsupported platforms, so Init
			// never retries there.
			if (_inited) {
				return;
			}

			_appId = appId;
			_clientId = clientId;
			_clientSecurityToken = clientSecurityToken;

			AFyber_PrepareCookieAcceptPolicy();

			SponsorPay.SponsorPayPlugin plugin = SponsorPayPluginMonoBehaviour.PluginInstance;

			// Only these handlers move a Loading state on to Ready or back to None, so without
			// them a load never completes.
			if (IsSupported) {
				plugin.OnInterstitialRequestResponseReceived += OnInterstitialRequestResponseReceived;
				plugin.OnInterstitialRequestErrorReceived += OnInterstitialRequestErrorReceived;
				plugin.OnInterstitialStatusCloseReceived += OnInterstitialStatusCloseReceived;
				plugin.OnInterstitialStatusErrorReceived += OnInterstitialStatusErrorReceived;

				plugin.OnBrandEngageRequestResponseReceived += OnBrandEngageRequestResponseReceived;
				plugin.OnBrandEngageRequestErrorReceived += OnBrandEngageRequestErrorReceived;
				plugin.OnBrandEngageResultReceived += OnBrandEngageResultReceived;

				plugin.OnNativeExceptionReceived += OnNativeExceptionReceived;
				plugin.ShowBrandEngageRewardNotification(false);

				plugin.Start(_appId, _clientId, _clientSecurityToken);
			}

			_inited = true;
		}

		#region common

		public bool IsSupported {
			get { return SponsorPayPluginMonoBehaviour.PluginInstance.IsSupported; }
		}

		public void EnableLogging(bool enable, SponsorPay.SPLogLevel level = SponsorPay.SPLogLevel.Error)
		{
			SponsorPayPluginMonoBehaviour.PluginInstance.EnableLogging(enable);
			SponsorPayPluginMonoBehaviour.PluginInstance.SetLogLevel(level);
		}

		/// <summary>
		/// Chains callbacks so several Show calls made while one ad loads all receive its result; a
		/// null callback is ignored.
		/// </summary>
		private static void AddCallback(ref AsyncOperationCallback root, AsyncOperationCallback callback)
		{
			if (callback == null) {
				return;
			}

			if (root == null) {
				root = callback;
			}
			else {
				root = (AsyncOperationCallback) AsyncOperationCallback.Combine(root, callback);
			}
		}

		/// <summary>
		/// Fires the whole chain once and then clears it, so a later result never reaches earlier
		/// callers.
		/// </summary>
		private static void InvokeCallback(ref AsyncOperationCallback root, AdAsyncResult result, string message=null)
		{
			if (root != null) {
				root(result, message);
			}
			root = null;
		}

		private void OnNativeExceptionReceived(string message)
		{
			InvokeCallback(ref _interstitialCallback, AdAsyncResult.Error, message);
			InvokeCallback(ref _videoCallback, AdAsyncResult.Error, message);
		}

		#endregion

		#region interstitial

		private string _appId;
		private string _clientId;
		private string _clientSecurityToken;

		private AdAsyncState _interstitialState;
		private bool _interstitialEnabled;
		private bool _interstitialAutoshow;
		private bool _interstitialAutoload;
		private AsyncOperationCallback _interstitialCallback;

		private float _interstitialAutoloadingTimeout;
		private float _interstitialAutoloadingDelay = DEFAULT_TIMEOUT;

		public bool AutoloadInterstitial {
			get { return _interstitialAutoload; }
			set { _interstitialAutoload = value; }
		}

		public bool InterstitialEnabled {
			get { return _interstitialEnabled; }
			set {
				if (_interstitialEnabled == value) {
					return;
				}

				_interstitialEnabled = value;
				if (_interstitialEnabled) {
					_interstitialAutoloadingTimeout = 1F;
				}
			}
		}

		public bool HasInterstitial {
			get { return _interstitialState == AdAsyncState.Ready; }
		}

		public void LoadInterstitial()
		{
			// Requiring state None keeps at most one request outstanding and leaves a ready ad
			// untouched.
			if (!IsSupported || !InterstitialEnabled || _interstitialState != AdAsyncState.None) {
				return;
			}

			_interstitialState = AdAsyncState.Loading;
			SponsorPayPluginMonoBehaviour.PluginInstance.RequestInterstitialAds();
		}

		public void ShowInterstitial(AsyncOperationCallback callback=null)
		{
			if (!IsSupported) {
				if (callback != null) {
					callback(AdAsyncResult.NotSupported, null);
				}
				return;
			}

			if (!InterstitialEnabled) {
				if (callback != null) {
					callback(AdAsyncResult.Disabled, null);
				}
				return;
			}

			// The callback is chained before the state checks. A ready ad reports to it on close,
			// and a loading ad reports to it after its response.
			AddCallback(ref _interstitialCallback, callback);

			// These checks fall through in order: a load started here moves the state to Loading,
			// so the next check marks the ad to show on arrival.
			if (_interstitialState == AdAsyncState.None) {
				LoadInterstitial();
			}

			if (_interstitialState == AdAsyncState.Loading) {
				_interstitialAutoshow = true;
			}

			if (_interstitialState == AdAsyncState.Ready) {
				_interstitialAutoshow = false;
				// The state returns to None before the native show, so Update's autoload may
				// request the next ad while this one is on screen.
				_interstitialState = AdAsyncState.None;

				SponsorPayPluginMonoBehaviour.PluginInstance.ShowInterstitialAd();
			}
		}

		private void OnInterstitialRequestResponseReceived(bool offersAvailable)
		{
			// An offer restores the backoff to its starting delay. An empty response keeps the
			// doubled delay for the next autoload.
			_interstitialState = offersAvailable ? AdAsyncState.Ready : AdAsyncState.None;
			if (offersAvailable) {
				_interstitialAutoloadingTimeout = 0F;
				_interstitialAutoloadingDelay = DEFAULT_TIMEOUT;
			}
			if (_interstitialAutoshow) {
				if (offersAvailable) {
					// Called with no callback because the waiting chain is already stored; the
					// Ready state makes it show at once.
					ShowInterstitial();
				}
				else {
					// With a pending show, no offers is reported as "ERROR_NA", so waiting
					// callbacks get NotAvailable.
					_interstitialAutoshow = false;
					OnInterstitialStatusCloseReceived("ERROR_NA");
				}
			}
		}

		private void OnInterstitialRequestErrorReceived(string message)
		{
			_interstitialState = AdAsyncState.None;
			_interstitialAutoshow = false;
			InvokeCallback(ref _interstitialCallback, AdAsyncResult.Error, message);
		}

		private void OnInterstitialStatusCloseReceived(string closeReason)
		{
			AdAsyncResult result = AdAsyncResult.Done;

			if (closeReason == "ERROR_NA") {
				result = AdAsyncResult.NotAvailable;
			}

			_interstitialState = AdAsyncState.None;
			InvokeCallback(ref _interstitialCallback, result, closeReason);
		}

		private void OnInterstitialStatusErrorReceived(string message)
		{
			_interstitialState = AdAsyncState.None;
			InvokeCallback(ref _interstitialCallback, AdAsyncResult.Error, message);
		}

		#endregion

		#region video

		private AdAsyncState _videoState;
		private bool _videoEnabled;
		private bool _videoAutoshow;
		private bool _videoAutoload;
		private AsyncOperationCallback _videoCallback;

		private float _videoAutoloadingTimeout;
		private float _videoAutoloadingDelay = DEFAULT_TIMEOUT;

		public bool AutoloadVideo {
			get { return _videoAutoload; }
			set { _videoAutoload = value; }
		}

		public bool VideoEnabled {
			get { return _videoEnabled; }
			set {
				if (_videoEnabled == value) {
					return;
				}
				_videoEnabled = value;
				if (_videoEnabled) {
					_videoAutoloadingTimeout = 1F;
				}
			}
		}

		public bool HasVideo {
			get { return _videoState == AdAsyncState.Ready; }
		}

		public void LoadVideo()
		{
			if (!IsSupported || !VideoEnabled || _videoState != AdAsyncState.None) {
				return;
			}

			_videoState = AdAsyncState.Loading;
			SponsorPayPluginMonoBehaviour.PluginInstance.RequestBrandEngageOffers("currency", false);
		}

		public void ShowVideo(AsyncOperationCallback callback=null)
		{
			if (!IsSupported) {
				if (callback != null) {
					callback(AdAsyncResult.NotSupported, null);
				}
				return;
			}

			if (!VideoEnabled) {
				if (callback != null) {
					callback(AdAsyncResult.Disabled, null);
				}
				return;
			}

			AddCallback(ref _videoCallback, callback);

			if (_videoState == AdAsyncState.None) {
				LoadVideo();
			}

			if (_videoState == AdAsyncState.Loading) {
				_videoAutoshow = true;
			}

			if (_videoState == AdAsyncState.Ready) {
				_videoAutoshow = false;
				_videoState = AdAsyncState.None;

				// As with interstitials, the state is reset before the native video starts.
				SponsorPayPluginMonoBehaviour.PluginInstance.StartBrandEngage();
			}
		}

		private void OnBrandEngageRequestResponseReceived(bool offersAvailable)
		{
			_videoState = offersAvailable ? AdAsyncState.Ready : AdAsyncState.None;
			if (offersAvailable) {
				_videoAutoloadingTimeout = 0F;
				_videoAutoloadingDelay = DEFAULT_TIMEOUT;
			}
			if (_videoAutoshow) {
				if (offersAvailable) {
					ShowVideo();
				}
				else {
					// With no offers, a pending show is answered through the result handler as
					// ERROR_NA, giving waiting callers NotAvailable.
					_videoAutoshow = false;
					OnBrandEngageResultReceived("ERROR_NA");
				}
			}
		}

		private void OnBrandEngageRequestErrorReceived(string message)
		{
			_videoState = AdAsyncState.None;
			_videoAutoshow = false;
			InvokeCallback(ref _videoCallback, AdAsyncResult.Error, message);
		}

		private void OnBrandEngageResultReceived(string message)
		{
			// Results outside the four recognized strings reach callers as Unknown, and the raw
			// message is passed along in every case.
			AdAsyncResult result = AdAsyncResult.Unknown;

			if (message == "CLOSE_FINISHED") {
				result = AdAsyncResult.Done;
			}
			else if (message == "CLOSE_ABORTED") {
				result = AdAsyncResult.Aborted;
			}
			else if (message == "ERROR") {
				result = AdAsyncResult.Error;
			}
			else if (message == "ERROR_NA") {
				result = AdAsyncResult.NotAvailable;
			}

			_videoState = AdAsyncState.None;
			InvokeCallback(ref _videoCallback, result, message);
		}

		#endregion

		#endregion
	}
}
