using UnityEngine;

namespace Alpha.Bindings
{
	// Base of the native bindings: Awake creates the native instance, the subclass lets it go
	public abstract class UXUnityBridge : MonoBehaviour
	{
		protected virtual void Awake()
		{
			OnCreateInstance();
		}

		protected virtual void OnDestroy()
		{
		}

		protected abstract void OnCreateInstance();

		protected abstract void OnDestroyInstance();
	}
}
