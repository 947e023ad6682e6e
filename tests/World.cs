/*
 * Gives every test a fresh engine and its own temporary folder, set as UNITY_PERSISTENT_DATA_PATH,
 * and runs tests one at a time because the engine is shared. Tests advance the world only through
 * Frames and FramesUntil.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine world with its own PlayerPrefs folder.
public abstract class WorldTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "veltalor-test-" + Guid.NewGuid().ToString("N"));

    protected WorldTest()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
        Engine.Reset();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        // An IOException from deleting the folder is ignored, so cleanup never fails a test.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    protected static void FramesUntil(Func<bool> done, double seconds = 10, Func<string> why = null)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // The message is built on every pass, so why runs each frame and not only on timeout.
            // The 5 ms sleep gives servers on other threads time to answer.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out" + (why == null ? "" : ": " + why()));
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
    }
}
