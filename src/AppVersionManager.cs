using UnityEngine;

/// <summary>
/// Remote settings must be set, and you need to publish changes by pressing the UpdateSettings() button.
/// Set MinVersion in the remote settings, and the same versionNumber non the app.
/// This will pop-up a non close-able message on the user's end.
/// </summary>
public class AppVersionManager : MonoBehaviour
{
	/// <summary>
	/// Latches once the lock pop-up has been spawned.
	/// </summary>
	bool triggered = false;

	public int LocalVersion = 1;
	public int OnlineVersion = 1;

	// Update is called once per frame
	public void Update()
	{
		// Stops a new pop-up from being instantiated every frame once the app is locked.
		if (triggered)
			return;

		if (LocalVersion < OnlineVersion)
		{
			// trigger the pop-up.
			Object.Instantiate(Resources.Load("AppLocked", typeof(GameObject)));
			triggered = true;
		}
	}

	public void checkForNewVersion()
	{
		print ("Checking for new appversion");

		if (RemoteSettings.HasKey("AppVersion"))
		{
			// If the key is missing, OnlineVersion keeps its last value. With both defaults at 1,
			// the app stays unlocked.
			OnlineVersion = RemoteSettings.GetInt("AppVersion");
			print ("Online version = " + OnlineVersion);
		}
		else
		{
			print("Remote setting key was not found.");
		}
	}
}
