/*
 * Spawns the TooFarWarning prefab from Resources once GetDist.totalDistance has stayed above 40
 * for more than 5 seconds; for example, 5.01 s of frames above 40 is enough. Dropping to 40 or
 * below resets the timer, and after one warning no other appears until the app resumes.
 */
using UnityEngine;

public class TooFarAwayWarningManager : MonoBehaviour {
    public GetDistance GetDist;
    private bool triggered;
    private float timer;

    void OnApplicationPause(bool pause)
    {
        if (!pause) {
            // Resuming from pause re-arms the warning.
            triggered = false;
        }
    }

    // Update is called once per frame
    void Update () {
        if (!triggered)
        {
            if (GetDist.totalDistance > 40)
            {
                timer += Time.deltaTime;

                if (timer > 5f)
                {
                    GameObject.Instantiate(Resources.Load("TooFarWarning", typeof(GameObject)));
                    triggered = true;
                    timer = 0;
                }
            }
            else
            {
                timer = 0;
            }
        }
	}
}
