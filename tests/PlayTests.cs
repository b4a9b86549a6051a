/*
 * Plays normal stages through the host's tap, wait, send and key commands and checks the outcome
 * in the brick grid, labels and PlayerPrefs. Grid gives each cell as type * 1000 + hp, 11 columns
 * by 14 rows with row 0 at the top, and most tests compare it before and after an action. Bounce
 * places a ball against a brick by hand and measures its direction over one engine frame. Near is
 * the float comparer used by these tests and by ModeTests. The last test serves stage files from a
 * local listener used as the HTTP proxy.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : Game
{
    [Fact]
    public void StageOneFromTheTitle()
    {
        Launch();
        Do("send TitleManager goStage", "send \"STAGE 1\" btnClick");
        Assert.Equal("GAME", Engine.sceneName);
        int[,] before = Grid();
        // Stage 1 has a type-11 brick with 1 hp at column 5, row 4, and starts with 50 balls.
        Assert.Equal(11001, before[5, 4]);
        Assert.Equal("x   50", Text("ballCountTxt"));

        // Twelve seconds let every ball come back.
        Do("tap 405 1000", "wait 12");

        int[,] after = Grid();
        Assert.True(int.Parse(Text("scoreTxt")) > 0);
        // Rows move down one per turn, so the hp summed over the top five rows before must exceed
        // the hp summed over the top six after.
        Assert.True(Enumerable.Range(0, 11).Sum(x => Enumerable.Range(0, 5).Sum(y => before[x, y] % 1000))
            > Enumerable.Range(0, 11).Sum(x => Enumerable.Range(0, 6).Sum(y => after[x, y] % 1000)));
        Assert.Equal(0, FindObjects<BallScript>().Count(b => b.GetComponent<Collider2D>().enabled));
        // The turn ends with one ball more, and ballPos moves to resetBallCount's x on the bottom
        // line y = -496.
        Assert.Equal("x   51", Text("ballCountTxt"));
        float landed = Find("resetBallCount").transform.localPosition.x;
        Assert.NotEqual(0f, landed);
        Assert.Equal(new Vector3(landed, -496f, 0f), Find("ballPos").transform.localPosition);
    }

    /// <summary>
    /// Collects component T from each scene object that has one.
    /// </summary>
    static T[] FindObjects<T>() where T : Component =>
        Engine.SceneObjects.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    [Fact]
    public void ClearSavesStarsAndOffersTheNextStage()
    {
        PlayerPrefs.SetInt("hpDown", 2);
        Stage(1);
        StarObj stars = Find("starObj").GetComponent<StarObj>();
        // The star thresholds of stage 1: below 220 gives none, 220 gives one, 440 two and 880
        // three.
        Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 219, 220, 439, 440, 880 }.Select(stars.getStar));

        // Two hpDown items clear stage 1 and earn three stars.
        Do("send GameManager hpDown", "send GameManager hpDown", "wait 2");
        Assert.True(Shown("result_star"));
        Assert.True(new[] { "star_1", "star_2", "star_3" }.All(s => Find(s).GetComponent<UISprite>().enabled));
        Assert.Equal(3, Vars.starArr[0]);

        Do("send GameManager nextStage", "wait 1");
        Assert.Equal("关 卡   2", Text("stageTxt"));
        Assert.False(Shown("resultPanel"));
        // Checks only the type: the cell at (2, 0) of stage 2 is type 1.
        Assert.Equal(1005, Grid()[2, 0] / 1000 * 1000 + 5);
    }

    [Fact]
    public void HiddenRowsDangerGameOverContinueAndFail()
    {
        Stage(6);
        // Stage 6 keeps two rows hidden; each turn brings one in until the label goes.
        Assert.Equal("L i n e    :  2", Text("remailLine"));
        EmptyTurn();
        Assert.Equal("L i n e    :  1", Text("remailLine"));
        // The first hidden row, cubes row 1, is now on top.
        Assert.Equal(Singleton<Levels>.Instance.cubes[0, 1], Grid()[0, 0]);
        EmptyTurn();
        Assert.False(Shown("remailLine"));

        // Five more turns bring the danger sign, and the next turn ends the game with a continue
        // offer costing 50.
        for (int turn = 0; turn < 5; turn++) EmptyTurn();
        Assert.True(Shown("danger"));
        EmptyTurn();
        Do("wait 0.5");
        Assert.True(Shown("result_continue"));
        Assert.Equal("50", Text("continueCostTxt"));
        Assert.True(Shown("resultPanel"));
        // The private startLine is set to 1 and every brick above row 10 is removed before
        // continuing.
        typeof(GameManager).GetField("startLine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(Find("GameManager").GetComponent<GameManager>(), 1);
        foreach (BRICK brick in Vars.bricksArr.Cast<BRICK>().Where(b => b && b.y < 10).ToList()) brick.remove(brick.hp);

        // The first continue, short of coins, logs a message; after the purchase callback the
        // second goes through and leaves 1150 coins.
        Do("send GameManager continueGame");
        Assert.Contains("ShowMsg", log.ToString());
        Find("GameManager").SendMessage("puchaseCallBack", "7-0");
        Do("send GameManager continueGame", "wait 2");
        Assert.Equal(1150, Vars.coin);
        Assert.False(Shown("resultPanel"));
        int[,] grid = Grid();
        // Continuing clears rows 10 to 13.
        Assert.True(Enumerable.Range(0, 11).All(x => Enumerable.Range(10, 4).All(y => grid[x, y] == 0)));

        while (!Shown("result_continue") || !Shown("resultPanel")) EmptyTurn();
        // The second offer costs 100; left for 11 seconds, it gives way to the fail result.
        Assert.Equal("100", Text("continueCostTxt"));
        Do("wait 11");
        Assert.True(Shown("result_fail"));
        Assert.Equal("关 卡      6", Text("gameResultTxt"));
        Do("key Escape");
        Assert.Equal("STAGE", Engine.sceneName);
    }

    [Fact]
    public void ItemsThenCoinsThenTheShop()
    {
        PlayerPrefs.SetInt("powerUp", 1);
        PlayerPrefs.SetInt("coin", 150);
        Stage(1);
        // A powerUp item is spent first: power becomes 2 and coins stay at 150.
        Do("send GameManager powerUp item_powerUp");
        Assert.Equal(new[] { 0, 150, 2 }, new[] { Vars.powerUp, Vars.coin, Vars.power });
        // With no addBall item, 100 coins buy 30 more balls.
        Do("send GameManager add30 item_addBall");
        Assert.Equal(new[] { 0, 50 }, new[] { Vars.addBall, Vars.coin });
        Assert.Equal("x   80", Text("ballCountTxt"));
        int[,] before = Grid();
        // hpDown with neither an item nor enough coins changes nothing and logs a message.
        Do("send GameManager hpDown");
        Assert.Equal(50, Vars.coin);
        Assert.Equal(before, Grid());
        Assert.Contains("MainActivity.ShowMsg()", log.ToString());

        Do("tap 360 1000", "wait 0.2");
        // A powered ball is drawn red.
        Assert.Equal(Color.red, Find("BALL_0").GetComponent<UISprite>().color);
        Assert.True(Find("BALL_0").transform.localPosition.y > -496f);
        // Calling the balls back ends the turn with 50 balls, power back at 1 and the launch point
        // at x 0.
        Do("send GameManager callBall", "wait 1");
        Assert.Equal("x   50", Text("ballCountTxt"));
        Assert.Equal(1, Vars.power);
        Assert.Equal(new Vector3(0f, -496f, 0f), Find("ballPos").transform.localPosition);
    }

    [Fact]
    public void UndoRestoresHpAndGates()
    {
        Stage(3);
        int[,] before = Grid();
        // Stage 3 has a closed gate at (1, 1) and an open one at (3, 1).
        Assert.Equal(new[] { false, true }, new[] { Brick(1, 1).isOpen, Brick(3, 1).isOpen });
        Do("tap 360 1000", "wait 1");
        Assert.NotEqual(before, Grid());
        // Undo restores hp and gate states and leaves two undos.
        Do("send GameManager undo");
        Assert.Equal(before, Grid());
        Assert.Equal(new[] { false, true }, new[] { Brick(1, 1).isOpen, Brick(3, 1).isOpen });
        Assert.Equal(2, Vars.undo);
        Assert.Equal("x2", Find("undoBtn").transform.Find("itemCountTxt").GetComponent<UILabel>().text);

        // With no undo items, undo pauses the game and logs a message instead.
        PlayerPrefs.SetInt("undo", 0);
        Stage(3);
        Do("tap 360 1000", "wait 0.5", "send GameManager undo");
        Assert.True(Vars.pause);
        Assert.True(Shown("pausePanel"));
        Assert.Contains("ShowMsg", log.ToString());
    }

    [Fact]
    public void GatesTurnAndBlocksStay()
    {
        Stage(3);
        BRICK closed = Brick(1, 1), open = Brick(3, 1);
        // After Lazer_V(1), the closed gate has 7 hp and the open one 5.
        Vars.gameManager.Lazer_V(1);
        Assert.Equal(new[] { 7, 5 }, new[] { closed.hp, open.hp });
        // An empty turn swaps both gates and moves them down a row.
        EmptyTurn();
        Assert.Equal(new[] { true, false }, new[] { closed.isOpen, open.isOpen });
        Assert.Equal(new[] { closed, open }, new[] { Brick(1, 2), Brick(3, 2) });

        Stage(5);
        BRICK block = Brick(1, 1), lockBrick = Brick(1, 3), above = Brick(1, 0), free = Brick(0, 0);
        // On stage 5 the bricks in column 1 hold their places through a turn, while the free brick
        // at (0, 0) moves down.
        EmptyTurn();
        Assert.Equal(new[] { block, lockBrick, above, free }, new[] { Brick(1, 1), Brick(1, 3), Brick(1, 0), Brick(0, 1) });

        Stage(7);
        BRICK shut = Brick(1, 1), opened = Brick(3, 1), plain = Brick(0, 0);
        // On stage 7 the gates hold their places but still swap, and the plain brick moves.
        EmptyTurn();
        Assert.Equal(new[] { shut, opened, plain }, new[] { Brick(1, 1), Brick(3, 1), Brick(0, 1) });
        Assert.Equal(new[] { true, false }, new[] { shut.isOpen, opened.isOpen });
    }

    [Fact]
    public void LasersAndBombsReach()
    {
        // Setting selectStage directly opens stage 1004 without the select screen.
        Vars.selectStage = 1004;
        Launch();
        Do("scene GAME");
        int[,] before = Grid();
        Vars.gameManager.Lazer_V(0);
        Vars.gameManager.Lazer_H(10);
        Vars.gameManager.bomb(0, 0);
        Vars.gameManager.bomb(10, 3);
        Vars.gameManager.bomb(5, 0);
        Vars.gameManager.bomb(5, 3);
        // hits counts how many effects reach each cell: Lazer_V(0) reaches row 0, Lazer_H(10)
        // reaches column 10, and the bombs reach the listed cells and the 3 by 3 block.
        int[,] hits = new int[11, 14];
        for (int x = 0; x < 11; x++) hits[x, 0]++;
        for (int y = 0; y < 14; y++) hits[10, y]++;
        foreach (var (x, y) in new[] { (0, 1), (1, 0), (1, 1), (10, 2), (10, 4), (9, 2), (9, 3), (9, 4), (4, 0), (4, 1), (5, 0), (5, 1), (6, 0), (6, 1) })
            hits[x, y]++;
        for (int x = 4; x <= 6; x++) for (int y = 2; y <= 4; y++) hits[x, y]++;
        int[,] after = Grid();
        // Only type-1 bricks lose hp, one per hit; (10, 2), reached by the column and a bomb,
        // loses 2.
        for (int x = 0; x < 11; x++)
            for (int y = 0; y < 14; y++)
                Assert.Equal(before[x, y] / 1000 == 1 ? before[x, y] - hits[x, y] : before[x, y], after[x, y]);
    }

    [Theory]
    [InlineData(1, 48)]
    [InlineData(1, 1)]
    public void HpDownTakesAThirdAtLeastThree(int items, int stage)
    {
        // Each counted brick loses max(hp / 3, 3): hp 30 goes to 20, hp 10 to 7, and hp 3 or less
        // is removed. Types 11 to 16 and 25 stay as they were.
        PlayerPrefs.SetInt("hpDown", items);
        Stage(stage);
        int[,] before = Grid();
        Do("send GameManager hpDown");
        int[,] after = Grid();
        for (int x = 0; x < 11; x++)
            for (int y = 0; y < 14; y++)
            {
                int type = before[x, y] / 1000, hp = before[x, y] % 1000;
                bool counted = type > 0 && (type < 11 || type > 16) && type != 25;
                int left = hp - System.Math.Max(hp / 3, 3);
                Assert.Equal(!counted ? before[x, y] : left > 0 ? type * 1000 + left : 0, after[x, y]);
            }
    }

    /// <summary>
    /// dx and dy place the ball off the brick's centre. An expected value of ±1 is the sign of y
    /// after the bounce, ±2 is twice the sign of x, and 11 to 14 are the corners: 11 (-, -), 12 (-,
    /// +), 13 (+, +), 14 (+, -).
    /// </summary>
    [Theory]
    [InlineData(0, 40, -60, 1)]
    [InlineData(0, -40, 60, -1)]
    [InlineData(40, 0, 150, 2)]
    [InlineData(-40, 0, 30, -2)]
    [InlineData(-40, -40, 45, 11)]
    [InlineData(-40, 40, -45, 12)]
    [InlineData(40, 40, -135, 13)]
    [InlineData(40, -40, 135, 14)]
    public void BounceAtASquaresSidesAndCorners(float dx, float dy, float angle, int expected)
    {
        Stage(1);
        Vector3 v = Bounce(Brick(2, 0), dx, dy, angle);
        float sx = System.Math.Sign(v.x), sy = System.Math.Sign(v.y);
        if (expected == 1 || expected == -1) Assert.Equal(expected, sy);
        else if (expected == 2 || expected == -2) Assert.Equal(expected / 2, sx);
        else Assert.Equal(new[] { expected == 13 || expected == 14 ? 1 : -1, expected == 12 || expected == 13 ? 1 : -1 }, new[] { (int)sx, (int)sy });
    }

    [Fact]
    public void BounceAtTriangleFaces()
    {
        // On stage 1, cells (4, 2) and (6, 2) are triangles. A ball at their centre flying at -30
        // leaves along (0.5, -cos 30°) and its mirror, and one 50 above (4, 2) leaves along (cos
        // 30°, 0.5).
        Stage(1);
        Vector3 a = Bounce(Brick(4, 2), 0, 0, -30);
        Vector3 b = Bounce(Brick(6, 2), 0, 0, -30);
        Vector3 flat = Bounce(Brick(4, 2), 0, 50, -30);
        float c = (float)System.Math.Cos(System.Math.PI / 6), s = 0.5f;
        Assert.Equal(new[] { s, -c }, new[] { a.x, a.y }, new Near());
        Assert.Equal(new[] { -s, c }, new[] { b.x, b.y }, new Near());
        Assert.Equal(new[] { c, s }, new[] { flat.x, flat.y }, new Near());
    }

    /// <summary>A ball at (dx, dy) from the brick, flying at angle, touches it; its direction after.</summary>
    Vector3 Bounce(BRICK brick, float dx, float dy, float angle)
    {
        GameObject ball = Singleton<ObjectPool>.Instance.popBall();
        ball.transform.localPosition = brick.transform.localPosition + new Vector3(dx, dy, 0f);
        ball.GetComponent<BallScript>().setVelocity(angle);
        // With the collider off, the engine's own collision cannot bounce the ball again; the
        // trigger is sent by hand once.
        ball.GetComponent<Collider2D>().enabled = false;
        brick.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
        Vector3 from = ball.transform.localPosition;
        // One 8 ms frame moves the ball, and its displacement divided by its length gives the
        // direction, whatever the speed.
        Engine.Frame(0.008f);
        Vector3 d = ball.transform.localPosition - from;
        return d / d.magnitude;
    }

    internal class Near : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-3;
        /// <summary>
        /// A constant hash leaves every match to Equals, so values within 1e-3 are never split
        /// apart by their hash.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }

    [Fact]
    public void PauseThemeReviewDoubleChanceAndHome()
    {
        Stage(1);
        Do("send GameManager pauseGame", "wait 0.2");
        Assert.True(Shown("pausePanel") && Vars.pause);
        // Escape toggles the pause off and then on again, and going to the background pauses too.
        Do("key Escape");
        Assert.False(Shown("pausePanel") || Vars.pause);
        Do("key Escape");
        Assert.True(Shown("pausePanel"));
        Do("send GameManager resumeGame", "wait 0.2");
        Assert.False(Shown("pausePanel"));
        Do("background");
        Assert.True(Shown("pausePanel"));
        Do("key Escape");

        // Each changeDay steps colorNum and the theme colours; eight steps return to 0.
        Do("send GameManager changeDay");
        Assert.Equal(1, PlayerPrefs.GetInt("colorNum"));
        Assert.Equal(ColorManager.ballColor[1], Find("ballPos").GetComponent<UISprite>().color);
        Assert.Equal(ColorManager.bgColor[1], Find("dayImg").GetComponent<UISprite>().color);
        for (int i = 0; i < 7; i++) Do("send GameManager changeDay");
        Assert.Equal(0, Vars.colorNum);

        Do("send GameManager showReview");
        Assert.True(Shown("reviewPanel"));
        Do("key Escape");
        Assert.False(Shown("reviewPanel"));
        // The review panel shows once; a second showReview after closing it does nothing.
        Do("send GameManager showReview");
        Assert.False(Shown("reviewPanel"));

        Stage(20);
        // On stage 20 the first game over offers no double chance; after a replay, the second one
        // does.
        Do("send GameManager gameOver", "wait 1.2", "send GameManager closeContinuePanel");
        Assert.True(Shown("result_fail"));
        Assert.False(Shown("doubleChanceObj"));
        Do("send GameManager replay", "wait 1", "send GameManager gameOver", "wait 1.2");
        Assert.True(Shown("doubleChanceObj"));
        Assert.Equal("￥10.00", Text("doubleChanceCostTxt"));
        Do("send GameManager goHome", "wait 0.2");
        Assert.Equal("STAGE", Engine.sceneName);
    }

    [Fact]
    public void EveryMapLoadsAndShowsItsRows()
    {
        Launch();
        Do("scene GAME");
        foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "map")))
        {
            int n = int.Parse(System.IO.Path.GetFileNameWithoutExtension(file));
            string[] lines = System.IO.File.ReadAllLines(file);
            LitJson.JsonData head = LitJson.JsonMapper.ToObject(lines[0]), stars = LitJson.JsonMapper.ToObject(lines[1]);
            Vars.selectStage = n;
            Levels levels = Singleton<Levels>.Instance;
            levels.Load(n);
            Engine.Frame(Host.FrameTime);
            Assert.Equal(new[] { (int)head["w"], (int)head["h"], (int)head["show"], (int)stars["star_1"], (int)stars["star_2"], (int)stars["star_3"] },
                new[] { levels.w, levels.h, levels.showLine, levels.star_1, levels.star_2, levels.star_3 });
            Assert.True(levels.showLine <= 10);
            int[,] grid = Grid();
            for (int y = 0; y < levels.showLine; y++)
            {
                // Visible row y comes from map row startLine + y.
                int[] row = lines[2 + levels.startLine + y].TrimEnd(',').Split(',').Select(int.Parse).ToArray();
                // Types 23 and 27 show on the board one type lower.
                Assert.Equal(row.Select(v => v / 1000 == 23 || v / 1000 == 27 ? v - 1000 : v), Enumerable.Range(0, 11).Select(x => grid[x, y]));
            }
            Assert.Equal("关 卡   " + n, Text("stageTxt"));
        }
    }

    [Fact]
    public void TesterStagesComeOverHttp()
    {
        // Port 0 lets the system pick a free port; pointing http_proxy at it sends the game's GETs
        // here with the full URL in the request line.
        var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        server.Start();
        System.Environment.SetEnvironmentVariable("http_proxy", "http://" + server.LocalEndpoint);
        string map = "{\"w\":11,\"h\":1,\"show\":1}\n{\"star_1\":10,\"star_2\":20,\"star_3\":40}\n" + string.Concat(Enumerable.Repeat("1007,", 11)) + "\n";
        var requests = new System.Collections.Generic.List<string>();
        System.Threading.Tasks.Task.Run(() =>
        {
            // Serves two connections: a path ending in /1.txt gets a one-row map of 1007 bricks,
            // and anything else gets a 404 with an empty body.
            for (int i = 0; i < 2; i++)
                using (var client = server.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    string request = new System.IO.StreamReader(stream).ReadLine();
                    requests.Add(request);
                    string body = request.Contains("/1.txt") ? map : "";
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes((body == "" ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                        "\r\nContent-Length: " + System.Text.Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(reply, 0, reply.Length);
                }
        });
        // isTest makes the game fetch stages over HTTP.
        Vars.isTest = true;
        Vars.selectStage = 1;
        Launch();
        Do("scene GAME", "wait 0.1");
        Assert.Equal("GET http://levels.example/BRICK_BREAKE2/1.txt HTTP/1.1", requests[0]);
        Assert.True(Enumerable.Range(0, 11).All(x => Grid()[x, 0] == 1007));

        Vars.selectStage = 2;
        Do("send GameManager loadStage", "wait 0.1");
        Assert.Equal("GET http://levels.example/BRICK_BREAKE2/2.txt HTTP/1.1", requests[1]);
        // The missing stage 2 leaves an error line in the log, and stage 1 stays shown.
        Assert.Contains("ERROR ----", log.ToString());
        Assert.Equal("关 卡   1", Text("stageTxt"));
        server.Stop();
    }
}
