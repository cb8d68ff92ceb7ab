// A plain stand-in for the game's own server, which cannot be had here. Usage:
//   dotnet run --project stubs/GameServer -- [--port 5080] [--code CODE=ID ...]
using System;
using System.Collections.Generic;
using System.Threading;

static class Program
{
    public static void Main(string[] args)
    {
        int port = 5080;
        Dictionary<string, int> codes = new Dictionary<string, int>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--code")
            {
                string[] pair = args[i + 1].Split('=', 2);
                codes[pair[0]] = int.Parse(pair[1]);
            }
        }
        new GameServer(port, codes).Start();
        Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
