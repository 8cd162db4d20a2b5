/*
 * Static pass-throughs to Application's level-loading calls and properties, so loading scenes by
 * name or build index, and reading the current level, go through one class.
 */
using UnityEngine;

public static class UnityVersionHelpers {
	public static void LoadLevel(string scene_name) {
		Application.LoadLevel(scene_name);
	}

	public static void LoadLevel(int scene_index) {
		Application.LoadLevel(scene_index);
	}

	public static AsyncOperation LoadLevelAdditiveAsync(int scene_index) {
		return Application.LoadLevelAdditiveAsync(scene_index);
	}

	public static int loadedLevel { get { return Application.loadedLevel; } }
	public static string loadedLevelName { get { return Application.loadedLevelName; } }
	public static int levelCount { get { return Application.levelCount; } }
}
