// Stand-in for the launcher's HTTP API, download nodes, add-on zips and images (local testing only).
// Start: dotnet run --project stubs/LauncherStub  (default https://127.0.0.1:5443, API base https://127.0.0.1:5443/api/)
LauncherStub.StubServer.Build(args).Run();
