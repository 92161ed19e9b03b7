/*
 * Drives the login and registration panel, made of five screens with exactly one active at a time,
 * switched by button handlers. Login and register read the input fields, post a JSON payload as a
 * form field to Login.URL, and show the loading screen while a coroutine waits for the reply. On
 * success the reply is saved through DataSaver, the success screen plays a win clip for the user's
 * coach, and an analytics event is sent. On failure a popup shows a localized message and returns
 * to the form. Destroying PanelToDestroy from the back or done button closes the whole flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class LoginFlow : MonoBehaviour
{
    /// <summary>
    /// Every transition below sets all five screens explicitly, so adding a screen means updating
    /// each of those blocks.
    /// </summary>
    public GameObject InitialScreen;
    public GameObject LoginScreen;
    public GameObject RegisterScreen;
    public GameObject LoadingScreen;
    public GameObject SuccessScreen;
    public InputField loginScreenUsername;
    public InputField loginScreenPassword;
    public InputField RegisterScreenFirstname;
    public InputField RegisterScreenLastname;
    public InputField RegisterScreenEmail;
    public InputField RegisterScreenPassword;
    /// <summary>
    /// Destroyed by the initial back button and the success done button, which ends the flow.
    /// </summary>
    public GameObject PanelToDestroy;

    /// <summary>
    /// Parent for the coach prefab instantiated on success; CoachF pairs with Coach_F_Win and
    /// CoachM with Coach_M_Win.
    /// </summary>
    public GameObject coachParent;
    public GameObject CoachF;
    public GameObject CoachM;
    public VideoClip Coach_F_Win;
    public VideoClip Coach_M_Win;

    /// <summary>
    /// Forces the initial screen no matter how the screens were left active in the scene.
    /// </summary>
    void Awake()
    {
        InitialScreen.SetActive( true );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( false );
    }

    public void InitialScreen_LoginButton()
    {
        InitialScreen.SetActive( false );
        LoginScreen.SetActive( true );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( false );
    }

    public void InitialScreen_RegisterButton()
    {
        InitialScreen.SetActive( false );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( true );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( false );
    }

    public void InitialScreen_BackButton()
    {
        Destroy(PanelToDestroy);
    }

    /// <summary>
    /// The request starts before the loading screen is shown. The reply can only arrive in a later
    /// frame through the coroutine, so the loading screen is up before any result replaces it.
    /// </summary>
    public void LoginScreen_LoginButton()
    {
        string user = loginScreenUsername.text;
        string pass = loginScreenPassword.text;

        doLogin( user, pass );

        InitialScreen.SetActive( false );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( true );
        SuccessScreen.SetActive( false );
    }

    public void LoginScreen_ForgotPasswordButton()
    {
        Application.OpenURL( I2.Loc.ScriptLocalization.ForgotPassword_URL );
    }

    public void LoginScreen_BackButton()
    {
        InitialScreen.SetActive( true );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( false );
    }


    public void SuccessScreen_DoneButton()
    {

        Destroy( PanelToDestroy );
    }

    /// <summary>
    /// The coach comes from stored settings. Any value other than F or M shows the success screen
    /// with no coach.
    /// </summary>
    private void goToSuccessScreen()
    {
        InitialScreen.SetActive( false );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( true );

        switch ( UserSettingsManager.Instance.Settings().Coach ) {
            case Coach.F:
                GameObject coach = Instantiate(CoachF,coachParent.transform);
                // The clip goes to the first VideoPlayer found in the instantiated prefab's
                // hierarchy.
                coach.GetComponentInChildren<VideoPlayer>().clip = Coach_F_Win;
                break;
            case Coach.M:
                GameObject coach2 = Instantiate(CoachM, coachParent.transform);
                coach2.GetComponentInChildren<VideoPlayer>().clip = Coach_M_Win;
                break;
        }
    }

    /// <summary>
    /// Fields are sent as typed. Validation problems come back from the server as msgid values,
    /// which getErrorString turns into text.
    /// </summary>
    public void RegisterScreen_RegisterButton()
    {
        string email = RegisterScreenEmail.text;
        string pass = RegisterScreenPassword.text;
        string first = RegisterScreenFirstname.text;
        string last = RegisterScreenLastname.text;

        doRegister( first, last, email, pass );

        InitialScreen.SetActive( false );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( true );
        SuccessScreen.SetActive( false );
    }

    public void RegisterScreen_BackButton()
    {
        InitialScreen.SetActive( true );
        LoginScreen.SetActive( false );
        RegisterScreen.SetActive( false );
        LoadingScreen.SetActive( false );
        SuccessScreen.SetActive( false );
    }





    /// <summary>
    /// Builds a form with a single field named payload that holds the LoginData JSON, e.g.
    /// {"username":"a","password":"b","method":"login"}. The form's own headers are reused so the
    /// declared content type matches the body.
    /// </summary>
    private void doLogin ( string _username, string _password )
    {
        LoginData l = new LoginData( _username, _password );
        string payload = JsonUtility.ToJson( l );

        WWWForm form = new WWWForm();
        form.AddField( "payload", payload );

        Dictionary<string, string> headers = form.headers;
        byte[] rawData = form.data;

        // When enabled, adds HTTP Basic authentication: the base64 of Login's static username and
        // password joined by a colon.
        if ( Login.useHTAccess ) {
            headers[ "Authorization" ] = "Basic " + System.Convert.ToBase64String( System.Text.Encoding.ASCII.GetBytes( Login.HTAccessUsername + ":" + Login.HTAccessPassword ) );
        }

        // Post a request to the server and store the result in a WWW object for future access
        WWW hs_post = new WWW( Login.URL, rawData, headers );

        // Start the coroutine we define below named waitLoginRequest.
        StartCoroutine( waitLoginRequest( hs_post ) );
    }

    // We should only read the request after it is done, otherwise we will get errors.
    IEnumerator waitLoginRequest ( WWW www )
    {
        // Yielding the WWW suspends the coroutine until the request finishes, so error and text
        // are complete afterwards.
        yield return www;

        // check for errors
        if ( www.error == null ) {
            // Any reply without an error string is parsed as ServerData. Keys missing from the
            // JSON keep their defaults, so a body without success counts as a failure with msgid
            // 0, which shows as unknown error.
            ServerData data = JsonUtility.FromJson<ServerData>( www.text );
            print( "success: " + data.success );
            print( "message: " + data.message );
            print( "qr: " + data.QR_code );
            // Only whether a token arrived is logged, never its value.
            print( "token: " + ( string.IsNullOrEmpty( data.token ) ? "none" : "received" ) );

            // login is OK!
            if ( data.success ) {
                // Persists the whole server reply through DataSaver before switching screens.
                DataSaver.SaveUserLoginInfos( data );
                goToSuccessScreen();
                analytics();
            }
            // we have an error from server, show the message
            else {
                // OK returns to the login form. The typed text survives because screens are only
                // hidden, not recreated.
                MNPopup popup = new MNPopup(I2.Loc.ScriptLocalization.Login_Error_alert_box_title, getErrorString(data.msgid));
                popup.AddAction( I2.Loc.ScriptLocalization.OK_button, delegate () {
                                          InitialScreen_LoginButton();
                } );
                popup.Show();
            }
        }
        // connection error or server is not responding
        else {
            // Any request that ends with an error string lands here and shows a generic network
            // message instead of a server id.
            Debug.LogError( www.error );
            MNPopup popup = new MNPopup(I2.Loc.ScriptLocalization.Login_Error_alert_box_title, I2.Loc.ScriptLocalization.Network_error__Please_check_your_Internet_connecti);
            popup.AddAction( I2.Loc.ScriptLocalization.OK_button, delegate () {
                                      InitialScreen_LoginButton();
            } );
            popup.Show();
        }
    }

    /// <summary>
    /// Maps server msgid values 1 to 12 to localized text. Id 8 yields the literal "OK", and any
    /// other id, including the default 0, gives "unknown error".
    /// </summary>
    private string getErrorString ( int _errorID )
    {
        switch ( _errorID ) {
            case 1:
                return I2.Loc.ScriptLocalization.Account_is_locked;
            case 2:
                return I2.Loc.ScriptLocalization.Login_or_pasword_does_not_match;
            case 3:
                return I2.Loc.ScriptLocalization.Unable_to_create_the_user;
            case 4:
                return I2.Loc.ScriptLocalization.There_is_already_a_user_with_that_email;
            case 5:
                return I2.Loc.ScriptLocalization.Your_password_must_contain_a_minimum_of_8_characte;
            case 6:
                return I2.Loc.ScriptLocalization.email_is_invalid;
            case 7:
                return I2.Loc.ScriptLocalization.email_or_password_is_invalid;
            case 8:
                return "OK";
            case 9:
                return I2.Loc.ScriptLocalization.id_is_missing;
            case 10:
                return I2.Loc.ScriptLocalization.user_does_not_exist;
            case 11:
                return I2.Loc.ScriptLocalization.token_is_missing;
            case 12:
                return I2.Loc.ScriptLocalization.firstname_or_lastname_is_missing;
            default:
                return "unknown error"; //should not happen, all errrors should be handled by server
        }
    }

    /// <summary>
    /// Same request shape, endpoint and optional Basic header as doLogin; the payload's method
    /// field is register instead of login.
    /// </summary>
    private void doRegister ( string _firstName, string _lastName, string _email, string _password )
    {
        RegisterData r = new RegisterData( _firstName, _lastName, _email, _password );
        string payload = JsonUtility.ToJson( r );

        WWWForm form = new WWWForm();
        form.AddField( "payload", payload );

        Dictionary<string, string> headers = form.headers;
        byte[] rawData = form.data;

        if ( Login.useHTAccess ) {
            headers[ "Authorization" ] = "Basic " + System.Convert.ToBase64String( System.Text.Encoding.ASCII.GetBytes( Login.HTAccessUsername + ":" + Login.HTAccessPassword ) );
        }

        // Post a request to the server and store the result in a WWW object for future access
        WWW hs_post = new WWW( Login.URL, rawData, headers );

        // Start the coroutine we define below named waitRegisterRequest.
        StartCoroutine( waitRegisterRequest( hs_post ) );
    }

    /// <summary>
    /// Mirrors waitLoginRequest, except that server failures also log the msgid and every OK action
    /// returns to the registration form.
    /// </summary>
    IEnumerator waitRegisterRequest ( WWW www )
    {
        yield return www;

        // check for errors
        if ( www.error == null ) {
            ServerData data = JsonUtility.FromJson<ServerData>( www.text );
            print( "success: " + data.success );
            print( "message: " + data.message );
            print( "qr: " + data.QR_code );
            print( "token: " + ( string.IsNullOrEmpty( data.token ) ? "none" : "received" ) );

            // registration is OK!
            if ( data.success ) {
                DataSaver.SaveUserLoginInfos( data );
                goToSuccessScreen();
                analytics();
            }
            // we have an error from server, show the message
            else {
                Debug.LogError("Server error id: " + data.msgid);
                MNPopup popup = new MNPopup(I2.Loc.ScriptLocalization.Registration_Error_alert_box_title, getErrorString(data.msgid));
                popup.AddAction( I2.Loc.ScriptLocalization.OK_button, delegate () {
                                          InitialScreen_RegisterButton();
                } );
                popup.Show();
            }
        }
        // connection error or server is not responding
        else {
            Debug.LogError( www.error );
            MNPopup popup = new MNPopup(I2.Loc.ScriptLocalization.Registration_Error_alert_box_title, I2.Loc.ScriptLocalization.Network_error__Please_check_your_Internet_connecti);
            popup.AddAction( I2.Loc.ScriptLocalization.OK_button, delegate () {
                                      InitialScreen_RegisterButton();
            } );
            popup.Show();
        }
    }
    

	/// <summary>
	/// One custom event covers both a successful login and a successful registration.
	/// </summary>
	void analytics ()
    {
        UnityEngine.Analytics.Analytics.CustomEvent("login_register_logged_in");
    }
}

/// <summary>
/// Field names become the JSON keys. The email is stored in username, so the server receives it
/// under that key.
/// </summary>
public class RegisterData
{
    public string firstname;
    public string lastname;
    public string username;
    public string password;
    public string method = "register";

    public RegisterData ( string _first, string _last, string _email, string _password )
    {
        firstname = _first;
        lastname = _last;
        username = _email;
        password = _password;
    }
}

/// <summary>
/// Shape the server reply is parsed into. JsonUtility matches keys to these field names, so
/// renaming a field silently drops that value.
/// </summary>
public class ServerData
{
    public bool success;
    public int msgid;
    public string token;
    public string QR_code;
    public string message;
}
