/*
 * Distinguishes free apps from paid apps with two fixed numeric values.
 */
using UnityEngine;

public enum AppPricing
{
	FreeApp = 0,
	PayApp = 1
}
