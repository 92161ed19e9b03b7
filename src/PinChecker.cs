/*
 * Checks with the pin checker server whether a pin can be claimed, and shows a claim code if it
 * can. StartChecks returns early when there is no network; otherwise it starts a coroutine that
 * sends the pin's details and a hash of them, then parses the JSON answer into PinCheckerData. The
 * answer leads to one of three outcomes: mark the pin claimed, show the claim QR code, or log that
 * the player holds too many.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Telbereldata
{
    /// <summary>
    /// Asks the pin checker server about a complete pin when the player claims it, and shows the
    /// claim QR code when the pin can still be claimed.
    /// </summary>
    public class PinChecker : MonoBehaviour
    {
        public string pinCheckerBaseURL = "http://pinquest.example/pinchecker.php";
        // These are the characters that will be added to the DeviceID before it's sent to the server
        public string saltMD5_PinChecker = "SALT_PLACEHOLDER";

        /// <summary>
        /// JsonUtility matches the server's JSON keys to these field names, and any key that is
        /// absent keeps its default of false or 0.
        /// </summary>
        [System.Serializable]
        public class PinCheckerData
        {
            public bool ThisExactPinAlreadyInDB;
            public int QtyOfThisPinTypeInDB;
        }

        /// <summary>
        /// Lower-case hexadecimal MD5 of the UTF-8 text.
        /// </summary>
        public static string Md5Sum(string strToEncrypt)
        {
            // MD5 gives 16 bytes, so the result is always 32 characters; "x2" pads each byte to
            // two digits, for example 10 becomes "0a".
            byte[] hashBytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strToEncrypt));
            StringBuilder hash = new StringBuilder();
            foreach (byte b in hashBytes)
            {
                hash.Append(b.ToString("x2"));
            }
            return hash.ToString();
        }

        public void StartChecks(PinData _pinData, PinButton _pinButton)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("No internet connexion.");
                return;
            }
            StartCoroutine(checkBeforeClaim(_pinData, _pinButton));
        }

        private IEnumerator checkBeforeClaim(PinData _pinData, PinButton _pinButton)
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;
            // The parts are joined with no separators in this order, so reordering them changes
            // the hash.
            string hash = Md5Sum(deviceID + _pinData.Name + saltMD5_PinChecker + _pinData.UniqueID);
            string url = pinCheckerBaseURL + "?deviceID=" + System.Uri.EscapeDataString(deviceID) + "&pinName=" + _pinData.Name + "&pinUniqueID=" + System.Uri.EscapeDataString(_pinData.UniqueID) + "&nbreMaxCollect=" + _pinData.NbreMaxCollect + "&hash=" + hash;

            WWW www = new WWW(url);
            yield return www;
            // An error or an empty body ends the check, leaving the pin and its button as they
            // were.
            if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
            {
                Debug.LogError("www error (claim check): " + www.error);
                yield break;
            }

            PinCheckerData answer;
            try
            {
                answer = JsonUtility.FromJson<PinCheckerData>(www.text);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Faulty server answer, unable to deserialize json (claim check): " + ex.Message);
                yield break;
            }

            // The exact-pin test comes first, so a pin already held is marked claimed even when
            // its type is at the limit.
            if (answer.ThisExactPinAlreadyInDB)
            {
                _pinData.Claimed = true;
                _pinButton.MarkAsRead();
            }
            else if (answer.QtyOfThisPinTypeInDB < _pinData.NbreMaxCollect)
            {
                // The booth scans this address to record the claim.
                string claimURL = url + "&claim=1";
                Debug.Log("Claim address: " + claimURL);
                // The panel must come from a ClaimFlowButtons on this object and have a SetQRCode
                // child. For example, with NbreMaxCollect 3, a count of 2 shows the code and a
                // count of 3 logs the error below.
                GameObject qrPanel = GetComponent<ClaimFlowButtons>().QRPanel;
                qrPanel.SetActive(true);
                qrPanel.GetComponentInChildren<SetQRCode>().Encode(claimURL);
            }
            else
            {
                Debug.LogError("You have more " + _pinData.Name + " than allowed (claim check).");
            }
        }
    }
}
