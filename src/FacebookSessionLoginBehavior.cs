using UnityEngine;

public enum FacebookSessionLoginBehavior
{
    /// <summary>
    /// Value 0 is the default for an unset field; the other explicit values pass through unchanged.
    /// </summary>
    WithFallbackToWebView = 0,
    //
	// Summary:
    //     Attempt login via the Facebook application with no fall back to use the WebView.
    //     Only attempt to login via the Facebook application
    WithNoFallbackToWebView = 1,
    //
	// Summary:
    //     Attempt to use WebView Authentication only.
    ForcingWebView = 2,
    UseSystemAccountIfPresent = 3
}
