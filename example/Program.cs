// Starts the server stand-in and the game at its first scene, then carries out the player's typed
// lines: tap OBJECT METHOD [ARG], type OBJECT TEXT, key K, wait SECONDS, show, quit.
using System;
using System.IO;
using Servers;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The server keeps its accounts in memory, so each run is a new device too, unless
        // UNITY_PERSISTENT_DATA_PATH names the device's folder.
        if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "veltalor-" + Guid.NewGuid().ToString("N")));
        ServerStandIn server = ServerStandIn.StartFromSettings(new string[0]);
        Host.Load(Path.Combine(AppContext.BaseDirectory, "scenes"));
        Application.LoadLevelAsync("1_update");
        Host.Run(1);
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null && Host.Command(line, Console.Out)) { }
        server.Stop();
    }
}
