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
        Output(() => Program.Open(scene));
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public static string Run(params string[] commands) => Output(() => Array.ForEach(commands, Program.Command));

    public static string Output(Action action)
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

    public static void At(float x, float y, Vector3 position)
    {
        Assert.Equal(x, position.x, 3);
        Assert.Equal(y, position.y, 3);
    }

    /// <summary>Drags from one world point to another with the left button.</summary>
    public static string Drag(float fromX, float fromY, float toX, float toY) =>
        Run($"move {fromX} {fromY}", "press", $"move {toX} {toY}", "release", "wait 0.1");
}
