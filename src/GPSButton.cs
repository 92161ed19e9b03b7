/*
 * Keeps a button reference and the MapNav found on the GameController-tagged object, and calls a
 * status refresh for the button every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSButton : MonoBehaviour {
    public Button button;

    private MapNav gps;

    private void Awake()
    {
        gps = GameObject.FindGameObjectWithTag("GameController").GetComponent<MapNav>();
    }

    // Update is called once per frame
    void Update () {
        updateButtonStatus();
    }

    private void updateButtonStatus()
    {
    }
}
