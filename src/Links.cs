/*
 * Button handlers that open localized web addresses in the platform browser and switch the panel
 * between a link list and a QR code view. The QR view opens only when the stored user info reports
 * success; otherwise a login canvas is loaded from Resources. Every enable resets the panel to the
 * list.
 */
using UnityEngine;

public class Links : MonoBehaviour
{

    public GameObject LinksList;
    public GameObject QRCode;

    public void NorritroOrg ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Norritro_org_URL );
    }

    public void Athlete365 ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Athlete365_HUB_URL );
    }

    public void AthleteCommissionStrategy ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Athlete_Commission_Strategy_URL );
    }

    public void Twitter ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Twitter_URL );
    }

    public void Facebook ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Facebook_URL );
    }

    public void Pyeongchang2018GetReadySite ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Pyeongchang_Get_Ready_URL );
    }

    public void OnlinecourseNorritroOrg ()
    {
        // The only target here that comes from a fixed string rather than a localized entry.
        Application.OpenURL( "http://courses.example/" );
    }

    public void Library ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.Library_URL );
    }

    public void LANRARELAthletesCommission ()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.LANRAREL_Atheletes_Commission_URL );
    }

    public void QRCodeButtonAction ()
    {
        // a success with value false returned from server means
        // either the account is locked or the login/password are not matching a user

        if(UserSettingsManager.Instance.UserInfos().success) {
            LinksList.SetActive(false);
            QRCode.SetActive(true);
        } else {
            // The prefab is loaded by name from a Resources folder, so it must keep the name
            // LoginCanvas there. The QR view stays hidden on this path.
            GameObject login = Instantiate( Resources.Load( "LoginCanvas", typeof( GameObject ) ) ) as GameObject;
        }
    }

    public void QRBackButtonAction ()
    {
        setToInitialState();
    }

    /// <summary>
    /// OnEnable runs each time the object becomes active, so reopening the panel starts on the list
    /// rather than the QR code.
    /// </summary>
    void OnEnable ()
    {
        setToInitialState();
    }

    public void setToInitialState ()
    {
        LinksList.SetActive( true );
        QRCode.SetActive( false );
    }
}
