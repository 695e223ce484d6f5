// Plays the game through the host as a player would: a fresh save folder, typed commands, the printed screen.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByName", "Game.Tests")]

// The test classes run in the order of their names, so every run plays the same game.
public class ByName : ITestCollectionOrderer
{
    /// <summary>
    /// Orders collections by display name so every run plays the test classes in the same sequence
    /// on the same seed.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(
        System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections) => collections.OrderBy(c => c.DisplayName);
}

public sealed class Play : System.IDisposable
{
    public readonly string Dir;
    readonly StringWriter output = new StringWriter();
    public readonly Host Host;
    /// <summary>
    /// Read once per process and parsed with int.Parse, so a non-numeric ISLAND_SEED throws; it
    /// defaults to 3.
    /// </summary>
    static readonly int Seed = int.Parse(System.Environment.GetEnvironmentVariable("ISLAND_SEED") ?? "3");

    // A new host on the given save folder (a fresh one if null), at the splash screen.
    public Play(string dir = null)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("island").FullName;
        // This sets a process-wide variable, and each Play overwrites it, which is one reason the
        // tests must not run in parallel.
        System.Environment.SetEnvironmentVariable("ISLAND_DATA", Dir);
        UnityEngine.Random.InitState(Seed);   // the same island and the same dice in every run
        Host = new Host(output);
    }

    // Runs the commands and returns what they printed.
    public string Do(params string[] commands)
    {
        // The writer keeps everything printed since the host started, so only the text after this
        // mark belongs to these commands.
        int start = output.GetStringBuilder().Length;
        foreach (var c in commands) Host.Exec(c);
        return output.ToString().Substring(start);
    }

    // Splash, menu, New game, and the intro played out: the player stands on the island.
    public string NewGame() => Do("wait 4", "click MainMenu/MenuButtons/NewGameBtn", "wait 25");

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public void Dispose() => Host.Quit();
}
