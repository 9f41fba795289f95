using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in holds static state (scene, input, screen), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the example's start, as typed commands do.</summary>
static class Game
{
    public static void Open(string scene)
    {
        Input.SetMouseButton(0, false);
        Input.SetMouseButton(1, false);
        Input.SetKey(KeyCode.LeftControl, false);
        Run(() => Program.Open(scene));
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public static string Run(params string[] commands) => Run(() => Array.ForEach(commands, Program.Command));

    static string Run(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Drags from one world point to another with the left button.</summary>
    public static string Drag(float fromX, float fromY, float toX, float toY) =>
        Run($"move {fromX} {fromY}", "press", $"move {toX} {toY}", "release", "wait 0.1");
}
