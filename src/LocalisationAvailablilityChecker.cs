/*
 * Watches location and Bluetooth availability and alerts the user when location is off. While no
 * alert is pending, Update accumulates time; once 4 seconds pass with location neither enabled nor
 * running, it shows an alert that offers the device settings. check reacts to the location status
 * and the Bluetooth LE state, restarting iBeaconReceiver when either changes and turning Bluetooth
 * on when it is powered off. pauseCheck is the shared state between these paths: it is set while
 * the alert is up and cleared by the OK button or by resuming the app, and each of those also
 * schedules check 3 seconds later.
 */
using UnityEngine;

public class LocalisationAvailablilityChecker : MonoBehaviour
{

    /// <summary>
    /// Seconds since the last reset; Update compares it against 4.
    /// </summary>
    private float timer;
    /// <summary>
    /// True while the alert is up; it freezes Update's timer and blocks a second alert.
    /// </summary>
    private bool pauseCheck;
    /// <summary>
    /// Last Bluetooth LE state seen by check. It starts at the enum's default value, so the first
    /// check may restart the receiver.
    /// </summary>
    private BluetoothLowEnergyState prevBLEStatus;
    private LocationServiceStatus prevLocationServiceStatus;

    void Start ()
    {
        timer = 0;
        check();
    }

    /// <summary>
    /// Acts only on resume. CancelInvoke drops every pending Invoke on this component, including a
    /// check queued by the OK button, so exactly one check is queued after returning.
    /// </summary>
    void OnApplicationPause ( bool pause )
    {
        if ( !pause )
        {
            timer = 0;
            CancelInvoke();
            Invoke( "check", 3 );
            pauseCheck = false;
        }
    }


    void Update ()
    {
        if ( !pauseCheck )
        {
            timer += Time.deltaTime;
            // Both conditions must hold, location disabled by the user and the service not
            // running. For example, when the timer reaches 4.02 with location off, the alert shows
            // and counting restarts from 0.
            if ( timer >= 4 && !Input.location.isEnabledByUser && Input.location.status != LocationServiceStatus.Running )
            {
                timer = 0;
                popupTheBox();
            }
        }
    }

    private void check ()
    {
        // Only Failed raises the alert here; the other states leave everything unchanged.
        switch ( Input.location.status )
        {
            case LocationServiceStatus.Stopped:
                break;
            case LocationServiceStatus.Initializing:
                break;
            case LocationServiceStatus.Running:
                break;
            case LocationServiceStatus.Failed:
                popupTheBox();
                break;
        }

        // The branches are exclusive: a Bluetooth state change comes first, then a powered-off
        // adapter, and a location status change is handled only when Bluetooth is steady. A
        // skipped location change is caught on a later call because prevLocationServiceStatus was
        // not updated.
        if ( BluetoothState.GetBluetoothLEStatus() != prevBLEStatus )
        {
            prevBLEStatus = BluetoothState.GetBluetoothLEStatus();
            iBeaconReceiver.Restart();
        }
        else if ( BluetoothState.GetBluetoothLEStatus() == BluetoothLowEnergyState.POWERED_OFF )
        {
            BluetoothState.EnableBluetooth();
            iBeaconReceiver.Restart();
        }
        else if ( Input.location.status != prevLocationServiceStatus )
        {
            iBeaconReceiver.Restart();
            prevLocationServiceStatus = Input.location.status;
        }
    }

    private void popupTheBox ()
    {
        // Keeps a single alert on screen at a time.
        if(pauseCheck) {
            return;
        }

        pauseCheck = true;
        MNPopup popup = new MNPopup(I2.Loc.ScriptLocalization.Location_is_disabled_alert_box_title, I2.Loc.ScriptLocalization.Location_disabled_alert_box_message);
        // Choosing Settings leaves pauseCheck set, so Update stays paused until the app resumes
        // and OnApplicationPause clears it.
        popup.AddAction(I2.Loc.ScriptLocalization.Settings, delegate () {
                                  openSettings();
        });
        popup.AddAction(I2.Loc.ScriptLocalization.OK_button, delegate () {
                                  pauseCheck = false;
                                  Invoke( "check", 3 );//seems stupid but if they are very fast and we try again too quick they redirect to the app with the box again

        });
        popup.Show();
    }

    private void openSettings ()
    {

        // Tries the location settings screen first. If any step throws, the catch opens the
        // general settings screen with the same category and flags.
        try
        {
            using ( AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
            {
                using ( AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) )
                {
                    using ( AndroidJavaClass cls_Uri = new AndroidJavaClass( "android.net.Uri" ) )
                    {
                        using ( AndroidJavaObject obj_Intent = new AndroidJavaObject( "android.content.Intent", "android.settings.LOCATION_SOURCE_SETTINGS" ) )
                        {
                            obj_Intent.Call<AndroidJavaObject>( "addCategory", "android.intent.category.DEFAULT" );
                            obj_Intent.Call<AndroidJavaObject>( "setFlags", 0x10000000 );//==Intent.FLAG_ACTIVITY_NEW_TASK
                            obj_Activity.Call( "startActivity", obj_Intent );
                        }
                    }
                }
            }
        }
        catch ( System.Exception e )
        {
            Debug.Log( e.Message );

            using ( AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
            {
                using ( AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) )
                {
                    using ( AndroidJavaClass cls_Uri = new AndroidJavaClass( "android.net.Uri" ) )
                    {
                        using ( AndroidJavaObject obj_Intent = new AndroidJavaObject( "android.content.Intent", "android.settings.SETTINGS" ) )
                        {
                            obj_Intent.Call<AndroidJavaObject>( "addCategory", "android.intent.category.DEFAULT" );
                            obj_Intent.Call<AndroidJavaObject>( "setFlags", 0x10000000 );//==Intent.FLAG_ACTIVITY_NEW_TASK
                            obj_Activity.Call( "startActivity", obj_Intent );
                        }
                    }
                }
            }

        }
    }
}
