namespace ChartboostSDK
{
	/// <summary>
	/// Provides a definition for the denoted error when displaying an ad.
	/// </summary>
	public enum CBImpressionError
	{
		/// <summary>
		/// Internal error.
		/// </summary>
		Internal = 0,
		/// <summary>
		/// Internet unavailable.
		/// </summary>
		InternetUnavailable,
		/// <summary>
		/// Too many connections.
		/// </summary>
		TooManyConnections,
		/// <summary>
		/// Wrong orientation.
		/// </summary>
		WrongOrientation,
		/// <summary>
		/// First session interstitials disabled.
		/// </summary>
		FirstSessionInterstitialsDisabled,
		/// <summary>
		/// Network failure.
		/// </summary>
		NetworkFailure,
		/// <summary>
		/// No ads found.
		/// </summary>
		NoAdFound,
		/// <summary>
		/// Impression is already visible.
		/// </summary>
		ImpressionAlreadyVisible = 8,
        /// <summary>
        /// No host Activity.
        /// </summary>
        NoHostActivity,
		/// <summary>
		/// The user manually dismissed the interstitial ad.
		/// </summary>
		UserCancellation,
	}
}
