using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Runs the server stand-in (GameServer.dll, built beside the tests) on a free port of 127.0.0.1
/// with its own data file, as a person does from the README.
/// </summary>
public class TestServer : IDisposable
{
    public readonly string DataFile = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N") + ".json");
    public readonly string Url;
    readonly Process process;

    public TestServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port;
        process = Start(port);
        process.StandardOutput.ReadLine(); // "GameServer listening on ..."
    }

    /// <summary>`add USER PASSWORD NICKNAME`: adds or changes an account; returns the fresh token it prints.</summary>
    public string Add(string user, string password, string nickname)
    {
        using var add = Start(0, "add", user, password, nickname);
        string line = add.StandardOutput.ReadToEnd();
        add.WaitForExit();
        return line.Trim().Substring(line.Trim().LastIndexOf(' ') + 1);
    }

    Process Start(int port, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        foreach (var a in args) info.ArgumentList.Add(a);
        info.Environment["GAME_SERVER_DATA"] = DataFile;
        info.Environment["GAME_SERVER_PORT"] = port.ToString();
        return Process.Start(info);
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        process.Dispose();
        File.Delete(DataFile);
    }
}
