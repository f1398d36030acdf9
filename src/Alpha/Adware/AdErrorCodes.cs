namespace Alpha.Adware
{
	// Why an interstitial failed; None when it did not
	public enum AdErrorCodes
	{
		None,
		NotSupported,
		Disabled,
		NotAvailable,
		Error,
	}
}
