using System;
using System.Globalization;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int Port))
        {
            Console.Error.WriteLine("Usage: Server <port>");
            return 2;
        }

        GameServer Server = new GameServer(Port);
        Server.Start();
        Console.WriteLine($"Server listening on http://127.0.0.1:{Port}/");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
