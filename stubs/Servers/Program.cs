// Runs the stand-in servers until stopped: dotnet run --project stubs/Servers [httpPort] [gamePort]
using System;
using System.Threading;
using System.Threading.Tasks;
using ImprisonedLauncher.Servers;

int httpPort = args.Length > 0 ? int.Parse(args[0]) : 5080;
int gamePort = args.Length > 1 ? int.Parse(args[1]) : 5081;
Console.WriteLine(StandInServers.Start(httpPort, gamePort));
await Task.Delay(Timeout.Infinite);
