/*
 * Carries an interstitial event's outcome; constructing with an error code sets Succeed false for
 * any code except None.
 */
using System;

namespace Alpha.Adware
{
	// Container for interstitial event arguments
	public class AdInterstitialCallbackArgs : EventArgs
	{
		public bool IsOpen;
		public bool Succeed = true;
		public AdErrorCodes ErrorCode;

		public AdInterstitialCallbackArgs()
		{ }

		public AdInterstitialCallbackArgs(AdErrorCodes err)
		{
			Succeed = err == AdErrorCodes.None;
			ErrorCode = err;
		}
	}
}
