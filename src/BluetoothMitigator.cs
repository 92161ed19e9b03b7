using UnityEngine;

// This monobehavior starts a timer. if the timer ends without getting resetted, the app will restart.
// This is a workaround because the bluetooth classic androidstudio plugin does not have any callbacks
// that warns if the bluetooth server has failed it's connection somewhere. This monobehavior will handle the
// case if the bluetooth server script has crashed.

public class BluetoothMitigator : GenericSingletonClass<BluetoothMitigator>
{
    public float Timeout = 10;

    float timer;
    bool canRestart = false;

    /// <summary>
    /// Reading CanRestart also zeroes the timer. Every read kicks the watchdog and returns the flag
    /// set by the last Update.
    /// </summary>
    public bool CanRestart
    {
        // This gets reset to zero because we only use this once. 
        // After we use this, an app reset will be done, which
        // restarts the whole app, and in turn, restarts this timer
        get
        {
            timer = 0;
            return canRestart;
        }
        private set
        {
            canRestart = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;


        // Recomputed every frame. It turns true once Timeout seconds (10 by default) pass without
        // CanRestart being read.
        if (timer >= Timeout)
        {
            canRestart = true;
        }
        else
        {
            canRestart = false;
        }
    }
}
