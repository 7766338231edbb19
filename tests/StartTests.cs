/*
 * Runs the Example assembly's entry point on scripted console input and captures everything it
 * writes. It then checks the printed command prompts, text and tap lists.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, run on its own input as a user types it.
/// </summary>
public class StartTests
{
    [Fact]
    public void StartShowsTextsListsReachableNamesAndReadsOnAfterAMistypedCommand()
    {
        Scene.freshData();
        Engine.Reset();
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var screen = new StringWriter();
        // A bad wait argument, an unknown key, a bare tap and a send to a missing name come before
        // a valid send and quit. The run must read past each of them.
        Console.SetIn(new StringReader("wait abc\nkey nonsense\ntap\nsend nothing foo\nsend props/0 okAn\nquit\n"));
        Console.SetOut(screen);
        try
        {
            System.Reflection.Assembly.Load("Example").EntryPoint.Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            // Restores the console so later tests write to the real streams.
            Console.SetIn(input);
            Console.SetOut(output);
        }
        string[] lines = screen.ToString().Split('\n');
        Assert.Equal(4, lines.Count(l => l.StartsWith("commands:")));
        Assert.Contains("text: 0 | Tap the circled tile", lines);
        Assert.StartsWith("tap: props/0, score, sound", lines.Last(l => l.StartsWith("tap:")));
    }
}
