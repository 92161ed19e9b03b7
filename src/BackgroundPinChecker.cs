/*
 * Polls a server every five seconds, while the pin's button is active and enabled, to learn
 * whether the pin on this object has already been claimed. OnEnable caches the PinButton and the
 * Pin's data and schedules StartChecks. StartChecks launches the CheckOnlineStatus coroutine
 * whenever any network is reachable, then schedules itself again. The coroutine sends a hashed
 * query built from the device ID and the pin's name and unique ID. It parses the JSON reply into
 * PinChecker.PinCheckerData, then sets the pin's Claimed flag and either marks the button read or
 * saves the collection.
 */
using Telbereldata;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundPinChecker : MonoBehaviour
{
    private PinButton pinButton;
    private PinData pindataRef;
    /// <summary>
    /// Query parameters are appended to this base address with a leading "?", so the address must
    /// not already carry a query of its own.
    /// </summary>
    public string pinCheckerBaseURL = "http://pinquest.example/pinchecker.php";
    // These are the characters that will be added to the DeviceID before it's sent to the server
    public string saltMD5_PinChecker = "SALT_PLACEHOLDER";

    private void Start()
    {
        string deviceID = SystemInfo.deviceUniqueIdentifier;
    }

    void OnEnable()
    {
        pinButton = GetComponent<PinButton>();
        pindataRef = GetComponent<Pin>().PinData;
        // Only the first check is scheduled here, a tenth of a second after enabling; StartChecks
        // schedules every later one.
        Invoke("StartChecks", 0.1f);
    }

    public void StartChecks()
    {
        if (pinButton.isActiveAndEnabled)
        {
            // The data is read again each round, so a PinData replaced on the Pin after OnEnable
            // is still the one that gets checked.
            pindataRef = GetComponent<Pin>().PinData;

            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    Debug.LogError("No internet connexion.");
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    StartCoroutine(CheckOnlineStatus(pindataRef));
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    StartCoroutine(CheckOnlineStatus(pindataRef));
                    break;
            }

            // This is reached only when the button check above passes, so the five-second chain
            // stops at the first round where the button is inactive or disabled.
            Invoke("StartChecks", 5f);
        }
    }

    private IEnumerator CheckOnlineStatus(PinData _pinData)
    {
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        // The hash joins device ID, pin name, salt and unique ID in that order, so changing the
        // order or any field changes every hash sent.
        string _hash = PinChecker.Md5Sum(deviceID + _pinData.Name + saltMD5_PinChecker + _pinData.UniqueID);            // Creates the hash key for our URL
        string requesturl = pinCheckerBaseURL + "?deviceID=" + System.Uri.EscapeDataString(deviceID) + "&pinName=" + _pinData.Name + "&pinUniqueID=" + System.Uri.EscapeDataString(_pinData.UniqueID) + "&nbreMaxCollect=" + _pinData.NbreMaxCollect + "&hash=" + _hash;
        PinChecker.PinCheckerData pinCheckerData = new PinChecker.PinCheckerData();

        WWW www = new WWW(requesturl);

        yield return www;
        // An empty body is treated like a transport error, so the coroutine ends without touching
        // the pin's Claimed state.
        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
        {
            Debug.LogError("www error (background check): " + www.error);
            www.Dispose();
            yield break;
        }

        bool parseOK = true;

        try
        {
             print("www.text: " + www.text);
            print("request url: " + requesturl);
            pinCheckerData = JsonUtility.FromJson<PinChecker.PinCheckerData>(www.text);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Faulty server answer, unable to deserialize json (background check): " + ex.Message);
            parseOK = false;
        }
        www.Dispose();

        if (parseOK)
        {
            // An exact match takes priority over the quantity checks: the pin is marked claimed
            // and its button read, without saving here.
            if (pinCheckerData.ThisExactPinAlreadyInDB)
            {
                _pinData.Claimed = true;
                pinButton.MarkAsRead();
                Debug.LogWarning(_pinData.Name + " has already been calimed (background check).");
                yield return null;
            }
            else if (pinCheckerData.QtyOfThisPinTypeInDB <= _pinData.NbreMaxCollect)
            {
                _pinData.Claimed = false;
                DataSaver.SaveUserPinsCollection();
                Debug.LogWarning(_pinData.Name + " has NOT been calimed (background check).");
            }
            else
            {
                _pinData.Claimed = false;
                DataSaver.SaveUserPinsCollection();
                Debug.LogError("You have more " + _pinData.Name + " than allowed... what do we do? (background check)");
            }
        }
    }


}
