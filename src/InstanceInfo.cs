using System;
using UnityEngine;

/// <summary>
/// Identity of this install and build: version from CurrentBundleVersion and BuildInfo, and a user
/// id made on the first launch and kept in PlayerPrefs.
/// </summary>
public class InstanceInfo
{
	const string userIDKey = "UserID";

	public static string PlatformIndependentVersion { get { return CurrentBundleVersion.version; } }

	public string Version { get; private set; }
	public string UserID { get; private set; }
	/// <summary>
	/// The device's machine id; the user id when the platform gives none.
	/// </summary>
	public string OriginalUserID { get; private set; }
	public string BuildNumber { get; private set; }
	public bool IsCloudBuild { get; private set; }
	/// <summary>
	/// True when no user id was stored yet at this launch.
	/// </summary>
	public bool IsFirstInstall { get; private set; }

	public InstanceInfo()
	{
		var build = new BuildInfo();
		IsCloudBuild = build.IsCloudBuild;
		BuildNumber = build.BuildNumber;
		Version = PlatformIndependentVersion + build.PlatformVersionSuffix;

		string machineID = GUIDUtils.GenerateMachineID();
		IsFirstInstall = !PlayerPrefs.HasKey(userIDKey);
		if (IsFirstInstall)
		{
			PlayerPrefs.SetString(userIDKey, string.IsNullOrEmpty(machineID) ? Guid.NewGuid().ToString() : machineID);
		}
		UserID = PlayerPrefs.GetString(userIDKey);
		OriginalUserID = string.IsNullOrEmpty(machineID) ? UserID : machineID;
	}
}
