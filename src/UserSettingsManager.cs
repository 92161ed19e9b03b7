using System;
using UnityEngine;

public enum Coach { F, M }

public enum Maps { GLV, PLV }

[Serializable]
public class UserSettings
{
    public Coach Coach;
    public Maps Map;
    public bool SoundOn = true;
    public bool TermsAndConditionsAccepted;
    public bool OnboardingSeenOnce;
}

/// <summary>
/// Holds the saved settings and login infos for the whole session; the settings are written back
/// when the app pauses or quits.
/// </summary>
public class UserSettingsManager : GenericSingletonClass<UserSettingsManager>
{
    public ServerData userInfos;
    UserSettings settings;

    public override void Awake()
    {
        base.Awake();

        // No file yet gives null, so fresh defaults are used instead.
        DataSaver.LoadUserSettings(ref settings);
        if (settings == null)
        {
            settings = new UserSettings();
        }

        DataSaver.LoadUserLoginInfos(ref userInfos);
        if (userInfos == null)
        {
            userInfos = new ServerData();
        }
    }

    public UserSettings Settings()
    {
        return settings;
    }

    public ServerData UserInfos()
    {
        return userInfos;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            DataSaver.SaveUserSettings(settings);
        }
    }

    void OnApplicationQuit()
    {
        DataSaver.SaveUserSettings(settings);
    }
}
