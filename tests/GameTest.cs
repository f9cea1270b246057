using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MapGenerator;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through play/'s scenes and commands and reads what `show` prints.
public abstract class GameTest
{
    protected readonly List<string> log = new();

    /// <summary>
    /// Engine.output is static, so each test points it at its own log; the assembly attribute stops
    /// tests from running in parallel and mixing their output.
    /// </summary>
    protected GameTest() => Engine.output = log.Add;

    // Runs the commands; the log then holds what they printed.
    protected void Do(params string[] commands)
    {
        // Only the output of these commands is kept, so an assertion never matches a line printed
        // earlier.
        log.Clear();
        foreach (string command in commands) Session.Run(command);
    }

    protected void NewGame(int seed = 7)
    {
        Session.Start(seed);
        // E brings up the menu and Play loads the game; the wait gives the island time to generate
        // before the test looks at it.
        Do("key E", "press Play", "wait 10");
    }

    // The first line of `show` that starts with the prefix and holds the text, or null.
    protected string Shown(string prefix, string holding = "")
    {
        // This runs `show` itself and clears the log, so anything printed before it is gone
        // afterwards.
        Do("show");
        return log.FirstOrDefault(line => line.StartsWith(prefix) && line.Contains(holding));
    }

    protected static ResourceManager Resources => GameObject.Find("GameManager").GetComponent<ResourceManager>();

    /// <summary>
    /// Invariant formatting keeps a dot in the coordinates whatever the culture, e.g. "click 0.1
    /// 0", not "click 0,1 0".
    /// </summary>
    protected static string At(string command, Vector3 p, string rest = "") => FormattableString.Invariant($"{command} {p.x} {p.y} {rest}");

    /// <summary>
    /// The colon and comma around the position match it exactly as `show` prints it, so (1, 2)
    /// cannot also match (1, 20).
    /// </summary>
    protected static string Where(Vector3 p) => $": {(Vector2)p},";

    // The tile of that type nearest the island's centre, past the villagers standing there.
    protected static Vector3 Nearest(TileType type, int skip = 0) => GameObject.FindGameObjectsWithTag("GridTile")
        .Where(t => t.GetComponent<TileBehaviour>().tileType == type && ((Vector2)t.transform.position).magnitude > 0.2f)
        .OrderBy(t => ((Vector2)t.transform.position).magnitude).Skip(skip).First().transform.position;
}
