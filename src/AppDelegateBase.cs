using UnityEngine;

// Each application should have one and only one instance of this class in any
// scene, in case of SocialCore - it is placed in any scene if game starts from
// cocial core overwise it contains in the game first scene
public class AppDelegateBase : MonoBehaviour {
	// by default set application is active so you don't need to care about it if
	// you don't use this flag manualy or you don't use FramesAnimation from
	// Framework
	private bool _isActive = true;
	/// <summary>
	/// Only code in this assembly may flip the flag; subclasses read it but cannot set it.
	/// </summary>
	public bool IsActive {
		get { return _isActive; }
		internal set { _isActive = value; }
	}

	// Handler for starting the game
	protected internal virtual void ApplicationInit() {}
	// Handler for closing the game
	protected internal virtual void ApplicationQuit() {}
	// Application became active
	protected internal virtual void ApplicationBecomeActive() {}
	// Application goes to background
	protected internal virtual void ApplicationResignActive() {}

	// The engine's messages reach the handlers above
	void Start() { ApplicationInit(); }
	void OnApplicationPause(bool paused) {
		IsActive = !paused;
		if (paused)
			ApplicationResignActive();
		else
			ApplicationBecomeActive();
	}
	void OnApplicationQuit() { ApplicationQuit(); }
}
