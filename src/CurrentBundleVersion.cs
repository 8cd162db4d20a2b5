/*
 * Holds the app's bundle identifier and version string as static fields.
 */
using UnityEngine;

public class CurrentBundleVersion {
	
	public static readonly string bundleIdentifier = "com.veldenia.GiantSword";
	public static string version = "01.00.03";
}
