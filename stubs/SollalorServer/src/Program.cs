// Stand-in for the Sollalor content backend: starts the content server.
// Usage: SollalorServer <content folder> <port> [page size]
using System;
using SollalorServer;

if (args.Length < 2)
{
    Console.Error.WriteLine("Usage: SollalorServer <content folder> <port> [page size]");
    return 2;
}

ContentServer.Build(System.IO.Path.GetFullPath(args[0]), int.Parse(args[1]), args.Length > 2 ? int.Parse(args[2]) : 50).Run();
return 0;
