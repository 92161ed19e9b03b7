// Stand-in for the game's server: accounts (POST /api/), pin claims (/pinchecker.php) and the page NetworkCheck reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

public class GameServer : IDisposable
{
    public const string DefaultSalt = "SALT_PLACEHOLDER";

    // The page NetworkCheck reads: its first 80 characters hold "schema.org/WebPage".
    public const string HomePage = "<!doctype html><html itemscope itemtype=\"http://schema.org/WebPage\" lang=\"en\">"
        + "<head><title>Pin Quest</title></head><body>Pin Quest stand-in server</body></html>";

    class Account
    {
        public string FirstName, LastName, Email, Password, Token, QRCode;
    }

    // The answer of /api/, with exactly ServerData's field names.
    class ServerData
    {
        public bool success;
        public int msgid;
        public string token = "";
        public string QR_code = "";
        public string message = "";
    }

    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };
    static readonly Regex emailForm = new Regex( @"^[^@\s]+@[^@\s]+\.[^@\s]+$" );

    readonly HttpListener listener = new HttpListener();
    readonly object gate = new object();
    // Accounts by e-mail (case ignored).
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>( StringComparer.OrdinalIgnoreCase );
    // Claims: deviceID + "\n" + pinUniqueID -> pinName.
    readonly Dictionary<string, string> claims = new Dictionary<string, string>();
    Thread loop;

    public int Port { get; }
    public string Salt { get; }
    public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

    public GameServer ( int port, string salt = DefaultSalt )
    {
        Port = port;
        Salt = salt;
        listener.Prefixes.Add( BaseUrl );
        listener.Prefixes.Add( "http://localhost:" + port + "/" );
    }

    // A port on 127.0.0.1 that nothing listens on right now.
    public static int FreePort ()
    {
        TcpListener l = new TcpListener( IPAddress.Loopback, 0 );
        l.Start();
        int port = ( (IPEndPoint)l.LocalEndpoint ).Port;
        l.Stop();
        return port;
    }

    // MD5 as lower-case hex, as the game's PinChecker.Md5Sum.
    public static string Md5Hex ( string text )
    {
        return Convert.ToHexStringLower( MD5.HashData( Encoding.UTF8.GetBytes( text ) ) );
    }

    // The hash the pin checkers send: MD5 of deviceID + pinName + salt + pinUniqueID.
    public static string PinHash ( string deviceID, string pinName, string salt, string pinUniqueID )
    {
        return Md5Hex( deviceID + pinName + salt + pinUniqueID );
    }

    public void Start ()
    {
        listener.Start();
        loop = new Thread( Accept ) { IsBackground = true, Name = "GameServer" };
        loop.Start();
    }

    public void Dispose ()
    {
        try { listener.Close(); } catch ( ObjectDisposedException ) { }
    }

    void Accept ()
    {
        while ( true )
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch ( Exception ) { return; } // closed
            ThreadPool.QueueUserWorkItem( _ => Handle( ctx ) );
        }
    }

    void Handle ( HttpListenerContext ctx )
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath;
        int status = 200;
        string type = "application/json";
        string body;
        string note = "";
        try
        {
            if ( req.HttpMethod == "POST" && ( path == "/api/" || path == "/api" ) )
            {
                string form;
                using ( StreamReader r = new StreamReader( req.InputStream, Encoding.UTF8 ) ) form = r.ReadToEnd();
                ServerData answer = Api( HttpUtility.ParseQueryString( form )[ "payload" ], out note );
                note = " " + note + " msgid " + answer.msgid;
                body = JsonSerializer.Serialize( answer, jsonOptions );
            }
            else if ( req.HttpMethod == "GET" && path == "/pinchecker.php" )
            {
                body = PinCheck( req.QueryString, out status );
                if ( status != 200 ) type = "text/plain";
            }
            else if ( req.HttpMethod == "GET" && path == "/" )
            {
                type = "text/html";
                body = HomePage;
            }
            else
            {
                status = 404;
                type = "text/plain";
                body = "Not found";
            }
        }
        catch ( Exception ex )
        {
            status = 500;
            type = "text/plain";
            body = ex.Message;
        }
        Console.WriteLine( req.HttpMethod + " " + req.Url.PathAndQuery + note + " -> " + status );
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes( body );
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write( bytes, 0, bytes.Length );
            ctx.Response.Close();
        }
        catch ( Exception ) { } // the caller went away
    }

    // POST /api/: the payload is LoginData or RegisterData as JSON.
    ServerData Api ( string payload, out string note )
    {
        note = "?";
        JsonElement root;
        try { root = JsonDocument.Parse( payload ?? "" ).RootElement; }
        catch ( JsonException ) { return Fail( 9, "payload is missing or not JSON" ); }
        if ( root.ValueKind != JsonValueKind.Object ) return Fail( 9, "payload is not a JSON object" );

        string method = Str( root, "method" );
        string email = Str( root, "username" ).Trim();
        string password = Str( root, "password" );
        note = method == "" ? "?" : method;
        lock ( gate )
        {
            if ( method == "register" )
            {
                string first = Str( root, "firstname" ).Trim();
                string last = Str( root, "lastname" ).Trim();
                if ( first == "" || last == "" ) return Fail( 12, "firstname or lastname is missing" );
                if ( !emailForm.IsMatch( email ) ) return Fail( 6, "email is invalid" );
                if ( password.Length < 8 ) return Fail( 5, "password must contain a minimum of 8 characters" );
                if ( accounts.ContainsKey( email ) ) return Fail( 4, "there is already a user with that email" );
                Account a = new Account {
                    FirstName = first, LastName = last, Email = email, Password = password,
                    Token = Guid.NewGuid().ToString( "N" ),
                    QRCode = "PQ" + ( accounts.Count + 1 ).ToString( "D6" ) + "-" + Convert.ToHexString( RandomNumberGenerator.GetBytes( 3 ) )
                };
                accounts[ email ] = a;
                return Ok( a, "user created" );
            }
            if ( method == "login" )
            {
                Account a;
                if ( !accounts.TryGetValue( email, out a ) || a.Password != password ) return Fail( 2, "login or password does not match" );
                return Ok( a, "logged in" );
            }
        }
        return Fail( 3, "unknown method" );
    }

    static string Str ( JsonElement root, string name )
    {
        JsonElement v;
        return root.TryGetProperty( name, out v ) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
    }

    static ServerData Ok ( Account a, string message )
    {
        return new ServerData { success = true, msgid = 0, token = a.Token, QR_code = a.QRCode, message = message };
    }

    static ServerData Fail ( int msgid, string message )
    {
        return new ServerData { success = false, msgid = msgid, message = message };
    }

    // GET /pinchecker.php: PinCheckerData for this device and pin name; &claim=1 records the claim first.
    string PinCheck ( NameValueCollection q, out int status )
    {
        string device = q[ "deviceID" ] ?? "", name = q[ "pinName" ] ?? "", unique = q[ "pinUniqueID" ] ?? "";
        if ( !string.Equals( q[ "hash" ], PinHash( device, name, Salt, unique ), StringComparison.OrdinalIgnoreCase ) )
        {
            status = 403;
            return "Wrong hash";
        }
        status = 200;
        lock ( gate )
        {
            string key = device + "\n" + unique;
            if ( q[ "claim" ] == "1" && !claims.ContainsKey( key ) ) claims[ key ] = name;
            int qty = 0;
            foreach ( KeyValuePair<string, string> c in claims )
            {
                if ( c.Value == name && c.Key.StartsWith( device + "\n", StringComparison.Ordinal ) ) qty++;
            }
            return "{\"ThisExactPinAlreadyInDB\":" + ( claims.ContainsKey( key ) ? "true" : "false" ) + ",\"QtyOfThisPinTypeInDB\":" + qty + "}";
        }
    }
}
