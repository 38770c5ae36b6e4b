using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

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

    /// <summary>A guest's new game in the given mode and origin sect, named 青云门, then the given commands.</summary>
    public static string[] NewGame(int mode = 0, int origin = 0, params string[] more) =>
        new[] { "step", "call Login Login.guestLogin", "call Welcome Welcome.selectMode " + mode, "call Welcome Welcome.dropDownChange " + origin,
            "set Welcome/create/InputField 青云门", "call Welcome Welcome.beginGame 101" }.Concat(more).ToArray();

    /// <summary>Base URL of the server stand-in, when a test starts one.</summary>
    public string Server;

    public void Dispose()
    {
        if (Directory.Exists(GameData)) Directory.Delete(GameData, true);
    }
}
