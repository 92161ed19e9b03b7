using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Login : MonoBehaviour
{
    public static string URL = "https://pinquest.example/api/";
    public static string HTAccessUsername = "admin";
    public static string HTAccessPassword = "<HTACCESS_PASSWORD>";
    public static bool useHTAccess = false;

    void Start ()
    {

    }

    //server responds: true and QR_code OR false and msgid
    private void doPost ( string _username, string _password )
    {
        LoginData l = new LoginData( _username, _password );
        string payload = JsonUtility.ToJson( l );

        WWWForm form = new WWWForm();
        // The whole request is sent as JSON in a single form field named "payload".
        form.AddField( "payload", payload );

        // The form headers already carry the form content type; the Authorization header is only
        // added on top of them.
        Dictionary<string, string> headers = form.headers;
        byte[] rawData = form.data;

        if ( useHTAccess )
        {
            // HTTP Basic authentication encodes "user:password" in ASCII and then in Base64.
            headers[ "Authorization" ] = "Basic " + System.Convert.ToBase64String( System.Text.Encoding.ASCII.GetBytes( HTAccessUsername + ":" + HTAccessPassword ) );
        }

        // Post a request to the server and store the result in a WWW object for future access
        WWW hs_post = new WWW( URL, rawData, headers );

        // Start the coroutine we define below named WaitForRequest.
        StartCoroutine( WaitForRequest( hs_post ) );
    }

    // We should only read the request after it is done, otherwise we will get errors.
    IEnumerator WaitForRequest ( WWW www )
    {
        // Yielding the WWW resumes the coroutine only once the request has completed.
        yield return www;

        // check for errors
        if ( www.error == null ) {
            ServerData data = JsonUtility.FromJson<ServerData>( www.text );
            print( "success: " + data.success );
            print( "message: " + data.message );
            print( "qr: " + data.QR_code );
            print( "token: " + ( string.IsNullOrEmpty( data.token ) ? "none" : "received" ) );
        } else {
            Debug.LogError( www.error );
        }
    }
}

/// <summary>
/// The server picks the operation from the method field; "login" is fixed for this type.
/// </summary>
public class LoginData
{
    public string username;
    public string password;
    public string method = "login";

    public LoginData ( string _username, string _password )
    {
        username = _username;
        password = _password;
    }
}
