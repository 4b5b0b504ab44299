using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts from an empty scene.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerLoopStandIn.Reset();
        HjDebugUtil.EnableLog = false;
        HjDebugUtil.EnableSend = false;
        HjDebugUtil.filterParam = int.MaxValue;
    }

    /// <summary>
    /// What the action printed to standard output and standard error.
    /// </summary>
    protected static string[] printed(Action action)
    {
        TextWriter output = Console.Out, error = Console.Error;
        StringWriter o = new StringWriter(), e = new StringWriter();
        Console.SetOut(o);
        Console.SetError(e);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return new[] { o.ToString(), e.ToString() };
    }
}
