/*
 * Reads the stored user settings at startup and loads a scene asynchronously: build index 2 if
 * OnboardingSeenOnce is set, otherwise build index 1. The coroutine yields each frame until the
 * load completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class Loading : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadYourAsyncScene());
    }
    void Update() { }
    IEnumerator LoadYourAsyncScene()
    {
        UserSettings uset = new UserSettings();
        DataSaver.LoadUserSettings(ref uset);
        
        // A null settings object counts the same as onboarding not seen.
        if(uset!=null && uset.OnboardingSeenOnce)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(2);
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
        else
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }


    }
}
