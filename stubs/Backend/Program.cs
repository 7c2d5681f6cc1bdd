// Starts the backend stand-in: dotnet run --project stubs/Backend [PORT] (5080 unless given).
using System;
using System.Threading;
using Backend;

var server = new BackendServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
server.Start();
Console.WriteLine("backend: " + server.Url);
Thread.Sleep(Timeout.Infinite);
