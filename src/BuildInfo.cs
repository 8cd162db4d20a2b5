/*
 * Fills build details at construction, marking a cloud build when a Unity Cloud Build manifest
 * text resource is present and otherwise a manual build stamped with the current time. Also gives
 * a platform suffix for version strings.
 */
using UnityEngine;

using System;

public class BuildInfo
{
	public bool IsCloudBuild;
	public string BuildNumber;
	public DateTime BuildTime;
	public string CommitID;

	public BuildInfo()
	{
		UpdateBuildInfo();
	}

	void UpdateBuildInfo()
	{
		var manifest = Resources.Load<TextAsset> ("UnityCloudBuildManifest.json");

		IsCloudBuild = manifest != null;
	
		if (!IsCloudBuild) 
		{
			BuildNumber = "manual";
			BuildTime = System.DateTime.Now;
			CommitID = "0";
		} else 
		{
			Debug.Log("build manifest:\n" + manifest.text);
		}
	}

	public string PlatformVersionSuffix
	{
		get
		{
			// ".i" on iOS players, ".g" on Android, and empty everywhere else, including the
			// editor.
			string buildSuffix = Application.platform == RuntimePlatform.IPhonePlayer ? ".i" :
				Application.platform == RuntimePlatform.Android ? ".g" :
				string.Empty;

			return buildSuffix;
		}
	}
}

class BuildManifest
{
	public string buildNumber = "99";

	public string scmCommitId = "abc999";

	public string buildStartTime = "2014-12-08T17:17:12.000Z";
}
