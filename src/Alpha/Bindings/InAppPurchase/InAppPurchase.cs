/*
 * Abstract in-app purchase service kept as one object per app. Instance returns an existing scene
 * component or creates a "InAppPurchaseWrapper" GameObject with the Android implementation. Awake
 * keeps the first object alive across scene loads, and it removes and rejects any later copy.
 * OnDestroy clears the cached reference only when the registered instance goes away, so Instance
 * can build a new one afterwards.
 */
using UnityEngine;

namespace Alpha.Bindings.InAppPurchase
{
    public abstract class InAppPurchase : UXUnityBridge
    {
        private static InAppPurchase _instance = null;
        
        public static string AndroidAppPublicKey;
        
        public static InAppPurchase Instance
        {
            get
            {
                // The scene is searched only while nothing is cached. Once an instance is cached,
                // later calls return it directly.
                if(_instance == null)
                {
                    _instance = FindObjectOfType<InAppPurchase>();
                    // Unity runs Awake inside AddComponent, before this assignment, so _instance
                    // is still null when that Awake checks it.
                    if(_instance == null) _instance = new GameObject("InAppPurchaseWrapper").AddComponent<InAppPurchase_Android>();
                }
                return _instance;
            }
        }

        public abstract bool IsInited { get; }
        public abstract bool IsSupported { get; }
        public abstract bool CanMakePayments { get; }
        public abstract void Init();
        public abstract void RequestProductInfo(InAppProduct[] products, RequestProductCallback callback);
        public abstract void PurchaseProduct(InAppProduct product, PurchaseProductCallback callback);
        
        protected override void Awake()
        {
            if(_instance == null)
            {
                base.Awake();
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                // The duplicate component is removed before the exception, so a caller that
                // catches it still has only one live instance.
                Destroy(this);
                throw new UnityException("You're try to make new instance of singleton object. Use Instance method instead");
            }
        }
        
        protected override void OnDestroy()
        {
            // If a rejected duplicate is destroyed, this check keeps it from clearing the real
            // instance.
            if(_instance == this)
            {
                OnDestroyInstance();
                _instance = null;
            }
        }
    }
}
