// Runs the program's App inside the test process, for the rule tests: a data directory of its own, a fixed
// seed, and frames run on demand. Tests that use it share one collection, so they run one at a time.
using System;
using Framework;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine")]
public class EngineCollection : ICollectionFixture<InProcess> { }

public class InProcess
{
    public InProcess()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Play.NewData());
        Environment.SetEnvironmentVariable("GAME_SEED", "1");
        Engine.Output = System.IO.TextWriter.Null;
        App.Launch();
        Frames(() => App.Started);
    }

    /// <summary>
    /// Runs frames until the condition holds (at most 500 frames, 10 s of game time). A pause makes each
    /// frame wait that many milliseconds first, for replies that come in real time, as from a socket.
    /// </summary>
    public static void Frames(Func<bool> until, int pauseMs = 0)
    {
        for (int i = 0; i < 500 && !until(); i++) { System.Threading.Thread.Sleep(pauseMs); Engine.Frame(); }
        Assert.True(until());
    }
}
