using System;
using UnityEngine;

namespace Alpha.Bindings
{
	// Container for GameCenter achievements
	public class GameCenterAchievement
	{
		string _id;
		float _progress;

		public GameCenterAchievement(string id)
		{
			_id = id;
		}

		public string AchievementId {
			get { return _id; }
		}

		public bool IsCompleted {
			// Progress is clamped to 0..1, so completion means exactly 1.
			get { return _progress >= 1F; }
		}

		// [0-1]
		public float Progress {
			get { return _progress; }
			// Out-of-range values are clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
			set { _progress = Mathf.Clamp(value, 0F, 1F); }
		}
	}

	// Container for GameCenter score
	public class GameCenterScore
	{
		string _boardId;
		long _score;
		int _rank;

		public GameCenterScore(string boardId)
		{
			_boardId = boardId;
		}

		public string BoardId {
			get { return _boardId; }
		}

		public long Score {
			get { return _score; }
			set { _score = value; }
		}

		public int Rank {
			get { return _rank; }
			set { _rank = value; }
		}
	}

	// Native extension for accessing to GameCenter on iOS and Android.
	// Singelton class
	public abstract class GameCenter : UXUnityBridge
	{
		#region public callback delegates for async methods

		public delegate void PlayerAuthenticatedDelegate(bool authenticated);
		public delegate void RequestPlayerScoreDelegate(bool succeeded, GameCenterScore score);
		public delegate void SubmittingDelegate(bool succeeded);
		public delegate void RequestPlayerAchievementsDelegate(bool succeeded, GameCenterAchievement[] achievements);

		#endregion
		public event PlayerAuthenticatedDelegate PlayerAuthenticated;

		private static GameCenter _instance;

		// Singelton instance
		public static GameCenter Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<GameCenter>();
					if (_instance == null) {
						_instance = new GameObject("GameCenterWrapper").AddComponent<GameCenter_NA>();
					}
				}
				return _instance;
			}
		}

		protected override void Awake() 
		{
			// As with Fyber, the first GameCenter registers itself, so a later one is refused.
			if (_instance == null) {
				_instance = this;
				base.Awake();
				DontDestroyOnLoad(gameObject);
			}
			else {
				Destroy(this);
				throw new UnityException("You're try to make new instance of singleton object. Use Instance method instead");
			}
		}

		protected override void OnDestroy()
		{
			if (_instance == this) {
				// The subclass teardown runs only for the registered instance, never for a
				// destroyed duplicate.
				OnDestroyInstance();
				_instance = null;
			}
		}

		// Called when user authenticated or not authenticated
		protected void OnPlayerAuthenticated(bool auth)
		{
			// Copying to a local first would avoid a race; the handler list is read twice here.
			if (PlayerAuthenticated != null) {
				PlayerAuthenticated.Invoke(auth);
			}
		}
		#region public methods

		// try to logon on GameCenter on iOS and Android
		public abstract void Authenticate();

		// Check if current user authenticated
		public abstract bool IsAuthenticated { get; }

		// Chech if GameCenter is supported on this platform.
		public abstract bool IsSupported { get; }

		// Requests player score minimum/maximum aroung current player on a leaderboard.
		// if not authenticated results in to user log on.
		public abstract void RequestPlayerScore(string leaderboardId, RequestPlayerScoreDelegate callback);

		// submit given score to GameCenter for current user.
		// if not authenticated results in to user log on.
		public abstract void SubmitPlayerScore(string leaderboardId, long score, SubmittingDelegate callback);

		// Request player achievements on GameCenter
		// if not authenticated results in to user log on.
		public abstract void RequestPlayerAchievements(RequestPlayerAchievementsDelegate callback);

		// Submit achievements progress for current user.
		// if not authenticated results in to user log on.
		public abstract void SubmitPlayerAchievements(GameCenterAchievement[] achievements, SubmittingDelegate callback);

		#endregion
	}

	// Implementation of GameCenter in case on unsupported platform
	// All methods are empty, in case of async methos callback is called with failure.
	public class GameCenter_NA : GameCenter
	{
		#region implemented abstract members of GameCenter

		/// <summary>
		/// Does nothing and never raises PlayerAuthenticated.
		/// </summary>
		public override void Authenticate()
		{
		}

		public override bool IsAuthenticated {
			get { return false; }
		}

		public override bool IsSupported {
			get { return false; }
		}

		protected override void OnCreateInstance()
		{
		}

		protected override void OnDestroyInstance()
		{
		}

		public override void RequestPlayerScore(string leaderboardId, RequestPlayerScoreDelegate callback)
		{
			if (callback != null) {
				// Every request fails at once on the calling thread, with a null result.
				callback(false, null);
			}
		}

		public override void SubmitPlayerScore(string leaderboardId, long score, SubmittingDelegate callback)
		{
			if (callback != null) {
				callback(false);
			}
		}

		public override void RequestPlayerAchievements(RequestPlayerAchievementsDelegate callback)
		{
			if (callback != null) {
				callback(false, null);
			}
		}

		public override void SubmitPlayerAchievements(GameCenterAchievement[] achievements, SubmittingDelegate callback)
		{
			if (callback != null) {
				callback(false);
			}
		}

		#endregion
	}
}
