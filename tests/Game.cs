using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a fresh PlayerPrefs file, and fails a test whose run logged
/// an error. The game's state is static, so tests run one at a time.
/// </summary>
public abstract class Game : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.json");

    protected Game()
    {
        Engine.Reset();
        Engine.log = log.WriteLine;
        PlayerPrefs.path = prefs;
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("day", Today);
        Vars.screenWid = 0;
        Vars.selectStage = 0;
        Vars.isTest = false;
        Vars.maxStage = 660;
    }

    /// <summary>The title's daily reward is left out unless a test clears this.</summary>
    protected static int Today => DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;

    /// <summary>Starts the program again, keeping PlayerPrefs.</summary>
    protected void Launch()
    {
        Engine.Reset();
        Vars.screenWid = 0;
        Host.Boot();
    }

    protected string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands) Host.Exec(command, output);
        return output.ToString();
    }

    protected static GameObject Find(string name) => Host.Find(name);
    protected static string Text(string name) => Find(name).GetComponent<UILabel>().text;
    protected static bool Shown(string name) => Find(name).activeInHierarchy;

    protected static BRICK Brick(int x, int y) => Vars.bricksArr[x, y];

    /// <summary>Aims at the plain brick lowest on the board, nearest the middle, a little right of its
    /// centre (a ball that flies straight up can bounce between the top wall and a bounce-up item for good).</summary>
    protected void ShootAtABrick()
    {
        int[,] grid = Grid();
        var (x, y) = (from cx in Enumerable.Range(0, 11) from cy in Enumerable.Range(0, 14) where grid[cx, cy] / 1000 == 1
                      orderby cy descending, Math.Abs(cx - 5) select (cx, cy)).First();
        Do("tap " + (45 + 65 * x) + " " + (950 - 65 * y));
    }

    /// <summary>A turn in which the one ball shot is called back at once and hits nothing.</summary>
    protected void EmptyTurn(string manager = "GameManager") => Do("tap 360 1000", "send " + manager + " callBall", "wait 1");

    protected static int[,] Grid()
    {
        var grid = new int[11, 14];
        for (int x = 0; x < 11; x++)
            for (int y = 0; y < 14; y++)
                grid[x, y] = Vars.bricksArr[x, y] ? Vars.bricksArr[x, y].type * 1000 + Vars.bricksArr[x, y].hp : 0;
        return grid;
    }

    /// <summary>From the title to stage n through the stage select.</summary>
    protected void Stage(int n)
    {
        Launch();
        if (n > 1) PlayerPrefs.SetString("star", string.Concat(Enumerable.Repeat("1,", n - 1)));
        Do("send TitleManager goStage", "send \"STAGE " + n + "\" btnClick");
    }

    public void Dispose()
    {
        Engine.log = Console.WriteLine;
        Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));
    }
}
