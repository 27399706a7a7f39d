// Runs the program as a player does: its start with typed commands, in a data directory of the test's own.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public static class Play
{
    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Writes the saved PlayerPrefs a run starts from (e.g. a finished guide) and returns the data directory.</summary>
    public static string Saved(string json)
    {
        string dir = NewData();
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), json);
        return dir;
    }

    /// <summary>The saved PlayerPrefs of a data directory.</summary>
    public static System.Text.Json.JsonElement Prefs(string data)
    {
        return System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"))).RootElement;
    }

    /// <summary>The output between "|" marks typed among the commands.</summary>
    public static string[] Parts(string output)
    {
        return output.Split("unknown command: |");
    }

    /// <summary>Starts the program (the game, or SCENE), types the commands and returns what it printed.</summary>
    public static string Run(string commands, string scene = null, string data = null, int seed = 1)
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "Game.dll");
        var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"" + (scene != null ? " " + scene : ""))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.Environment["GAME_DATA"] = data ?? NewData();
        psi.Environment["GAME_SEED"] = seed.ToString();
        using (Process p = Process.Start(psi))
        {
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException(output.Result); }
            string text = output.Result + err.Result;
            Assert.DoesNotContain("[Exception]", text);
            return text;
        }
    }
}
