/*
 * Once a second, starting immediately, shows MapNav's GPS accuracy in whole meters, or a localized
 * "unavailable" message while MapNav is not ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSStatusText : MonoBehaviour {
    public Text text;

    private MapNav gps;

    private void Awake()
    {
        gps = GameObject.FindGameObjectWithTag("GameController").GetComponent<MapNav>();
    }

    // Use this for initialization
    void Start () {
        InvokeRepeating("updateGPSInfos", 0, 1f);
    }

    private void updateGPSInfos()
    {
        if (gps.ready)
        {
            // The int cast truncates, so an accuracy of 12.8 shows as "12m.".
            text.text = "GPS Accuracy: " + (int)gps.accuracy + "m.";
        }
        else
        {
            text.text = I2.Loc.ScriptLocalization.GPS_Unavailable;
        }
    }
}
