/*
 * Encodes the user's QR_code string into the SetQRCode component on enable. A button can switch
 * the encoding between QR_CODE and CODE_128, and the same string is re-encoded after each switch.
 */
using UnityEngine;
using QRCode;

public class PhotoboothQRCode : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
        // Needs SetQRCode on the same object and the user infos already loaded.
        string QrInfo =	UserSettingsManager.Instance.UserInfos().QR_code;
        GetComponent<SetQRCode>().Encode(QrInfo);
	}

    public void SwitchQRType()
    {
        string QrInfo = UserSettingsManager.Instance.UserInfos().QR_code;

        // Any format other than the two toggled ones falls back to QR_CODE.
        switch (GetComponent<SetQRCode>().e_qrController.eCodeFormat)
        {
            case QRCodeEncodeController.CodeMode.QR_CODE:
                GetComponent<SetQRCode>().e_qrController.eCodeFormat = QRCodeEncodeController.CodeMode.CODE_128;
                GetComponent<SetQRCode>().Encode(QrInfo);
                break;

            case QRCodeEncodeController.CodeMode.CODE_128:
                GetComponent<SetQRCode>().e_qrController.eCodeFormat = QRCodeEncodeController.CodeMode.QR_CODE;
                GetComponent<SetQRCode>().Encode(QrInfo);
                break;

            default:
                GetComponent<SetQRCode>().e_qrController.eCodeFormat = QRCodeEncodeController.CodeMode.QR_CODE;
                GetComponent<SetQRCode>().Encode(QrInfo);
                break;
        }
    }

}
