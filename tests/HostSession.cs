using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts the host program, as a person does, with its own save folder, feeds it commands and
/// returns what it printed.
/// </summary>
public class HostSession : IDisposable
{
    public readonly string GameData = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public string Run(params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.Environment["GAME_DATA"] = GameData;
        info.Environment.Remove("GAME_SERVER");
        if (Server != null) info.Environment["GAME_SERVER"] = Server;
        using var process = Process.Start(info);
        process.StandardInput.WriteLine(string.Join("\n", commands));
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(120000)) process.Kill();
        return output.Result + error.Result;
    }

    /// <summary>Base URL of the server stand-in, when a test starts one.</summary>
    public string Server;

    public void Dispose()
    {
        if (Directory.Exists(GameData)) Directory.Delete(GameData, true);
    }
}
