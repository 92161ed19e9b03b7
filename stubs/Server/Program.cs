// Stand-in for the game's server: the command line. Usage: Server [--port 5080] [--salt S]
using System;
using System.Threading;

static class Program
{
    static int Main ( string[] args )
    {
        int port = 5080;
        string salt = GameServer.DefaultSalt;
        for ( int i = 0; i < args.Length; i++ )
        {
            if ( args[ i ] == "--port" && i + 1 < args.Length && int.TryParse( args[ i + 1 ], out port ) ) i++;
            else if ( args[ i ] == "--salt" && i + 1 < args.Length ) salt = args[ ++i ];
            else
            {
                Console.Error.WriteLine( "usage: Server [--port PORT] [--salt SALT]" );
                return 2;
            }
        }
        GameServer server = new GameServer( port, salt );
        server.Start();
        Console.WriteLine( "Game server stand-in listening on " + server.BaseUrl );
        Thread.Sleep( Timeout.Infinite ); // until killed
        return 0;
    }
}
