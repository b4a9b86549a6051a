/*
 * Plays the classic, one-shot and duel modes and drives the audio manager, checking labels,
 * PlayerPrefs and what the game sends to the room. Duel tests feed the game peer messages, a kind
 * and a payload split by '$' with USER fields split by '^', and read the game's replies in order
 * from Room.sent. Each duel test starts with Match, which returns the stage both sides share.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests : Game
{
    /// <summary>
    /// The room singleton; its sent list keeps outgoing messages in the order they were sent.
    /// </summary>
    GooglePlayRTM Room => SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance;
    /// <summary>
    /// Reads an info panel's count label, which duel tests show as removed/total.
    /// </summary>
    static string Count(string info) => Find(info).transform.Find("count").GetComponent<UILabel>().text;

    [Fact]
    public void ClassicKeepsItsBestScore()
    {
        PlayerPrefs.SetInt("firstUndo", 1);
        Launch();
        Do("send TitleManager goAcade");
        Assert.Equal("x   1", Text("ballCountTxt"));
        ShootAtABrick();
        // Undo sent during the shot brings up the pause panel here, not a rollback.
        Do("wait 0.3", "send ClassicManager undo");
        Assert.True(Shown("pausePanel"));
        Do("key Escape", "wait 4");
        int score = int.Parse(Text("scoreTxt"));
        // The empty turns that follow call their ball back before any hit, so this score stays the
        // same while the rows move down to the end.
        Assert.True(score > 0);
        while (!Shown("resultPanel")) EmptyTurn("ClassicManager");
        Do("send ClassicManager closeContinuePanel");
        Assert.True(Shown("result_fail"));
        Assert.Equal(score, PlayerPrefs.GetInt("classicBest"));
        Assert.Equal(score.ToString(), Text("bestScoreTxt"));
        Do("key Escape");
        Assert.Equal("TITLE", Engine.sceneName);
    }

    [Theory]
    [InlineData(1, 1, 6)]
    [InlineData(31, 2, 5)]
    [InlineData(61, 2, 4)]
    [InlineData(101, 2, 3)]
    public void ClassicLinesMixByLineNumber(int line, int hpKinds, int maxPicks)
    {
        Launch();
        Do("send TitleManager goAcade");
        // The field is private; it is set to line - 1 so that the row made by the next turn
        // carries hp equal to line.
        typeof(ClassicManager).GetField("startLine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(Vars.classicManager, line - 1);
        EmptyTurn("ClassicManager");
        int[] row = Enumerable.Range(0, 11).Select(x => Grid()[x, 0]).ToArray();
        Assert.Single(row, v => v == 11000);
        Assert.True(row.Count(v => v < 1000 || v >= 12000) < maxPicks);
        Assert.True(row.Where(v => v > 1000 && v < 2000).All(v => v == 1000 + line || (hpKinds == 2 && v == 1000 + 2 * line)));
    }

    [Fact]
    public void OneShotHundredBallsBestScoreReplay()
    {
        Launch();
        Do("send TitleManager goBattle");
        Assert.InRange(Vars.bricksArr.Cast<BRICK>().Count(b => b), 30, 90);
        Assert.InRange(Singleton<Levels>.Instance.star_3, 1, 99999);
        Assert.Equal("x100", Text("ballCountTxt"));
        ShootAtABrick();
        Do("wait 2", "send OneShotManager callBall", "tap 360 1000", "wait 3");
        int score = int.Parse(Text("scoreTxt"));
        Assert.True(score > 0);
        // Fresh prefs make the first score the best, both shown and stored.
        Assert.Equal(new[] { score, score }, new[] { int.Parse(Text("bestTxt")), PlayerPrefs.GetInt("oneShotBest") });
        Assert.Equal("游戏结束", Text("curScoreTxt (1)"));
        Do("send OneShotManager replay", "wait 1");
        Assert.False(Shown("resultPanel"));
        Assert.Equal(new[] { "x100", "0" }, new[] { Text("ballCountTxt"), Text("scoreTxt") });
    }

    /// <summary>Matches, hands over USER so that the shared stage has hidden rows; returns it.</summary>
    int Match()
    {
        Launch();
        Do("scene MULTI");
        Assert.Equal(GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING, Room.currentRoom.status);
        Assert.True(Shown("connectPanel"));
        Do("peer join");
        // The third '^' field of the game's USER message is its own number.
        int mine = int.Parse(Room.sent.Last().Split('^')[2]);
        Assert.Matches("^USER\\$.+\\^.*\\^" + mine + "\\^NULL$", Room.sent.Last());
        // The next multiple of 6 above mine: mine 7 or mine 6 gives 12, mine 0 gives 6.
        int stage = (mine / 6 + 1) * 6;
        // The rival sends stage - mine, so the two numbers sum to stage.
        Do("peer USER$Rival^kr^" + (stage - mine) + "^NULL", "wait 2");
        return stage;
    }

    [Fact]
    public void DuelMatchProgressEndRematchAndLeave()
    {
        int stage = Match();
        Levels levels = Singleton<Levels>.Instance;
        int[] uncounted = { 11, 12, 13, 14, 15, 25 };
        // The counter's total covers every cell of the level map, hidden rows too, except the
        // listed types.
        int blocks = levels.cubes.Cast<int>().Count(v => v > 0 && !uncounted.Contains(v / 1000));
        Assert.True(levels.startLine > 0);
        Assert.False(Shown("connectPanel"));
        Assert.Equal(new[] { "Rival", "0/" + blocks }, new[] { Find("info_you2").transform.Find("name").GetComponent<UILabel>().text, Count("info_you2") });
        Assert.Equal(levels.cubes[0, levels.startLine], Grid()[0, 0]);
        var counted = Vars.bricksArr.Cast<BRICK>().Where(b => b && !uncounted.Contains(b.type)).OrderBy(b => b.hp).ToList();
        // Colour scales with hp: the strongest counted brick takes the max colour at full alpha,
        // and a weaker one lies strictly between min and max in each channel.
        Color min = ColorManager.minColor[0], max = ColorManager.maxColor[0], strongest = counted.Last().img.color, weaker = counted.First().img.color;
        Assert.True(counted.First().hp < counted.Last().hp);
        Assert.Equal(new[] { max.r, max.g, max.b, 1f }, new[] { strongest.r, strongest.g, strongest.b, strongest.a }, new PlayTests.Near());
        Assert.All(new[] { (min.r, weaker.r, max.r), (min.g, weaker.g, max.g), (min.b, weaker.b, max.b) },
            c => Assert.True(c.Item2 < System.Math.Max(c.Item1, c.Item3) && c.Item2 > System.Math.Min(c.Item1, c.Item3)));

        ShootAtABrick();
        Do("wait 3");
        Assert.Contains("REMOVE$1", Room.sent);
        Do("peer REMOVE$4");
        Assert.Equal("4/" + blocks, Count("info_you2"));
        // The rival's END$WIN means this side lost.
        Do("tap 360 1000", "wait 1", "send MultiManager callBall", "peer END$WIN", "wait 1");
        Assert.True(Shown("resultPanel"));
        Assert.Equal("LOSE", Text("winLoseTxt"));

        // After this side's replay and the rival's REPLAY, the message following the first new one
        // must be a fresh USER, because matching starts again.
        int sent = Room.sent.Count;
        Do("send MultiManager replay", "peer REPLAY$1", "wait 1.5");
        Assert.True(Shown("connectPanel"));
        Assert.StartsWith("USER$", Room.sent.Skip(sent + 1).First());
        Do("peer USER$Rival^kr^3^NULL", "wait 2");
        Assert.False(Shown("resultPanel"));
        Assert.Equal("0/", Count("info_me2").Substring(0, 2));

        // The rival leaving turns the result to WIN, disables the replay button's collider and
        // stores one multiPoint.
        Do("peer leave");
        Assert.Equal("WIN", Text("winLoseTxt"));
        Assert.False(Find("replayBtn").GetComponent<BoxCollider>().enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("multiPoint"));
    }

    [Fact]
    public void DuelMessagesOutOfRangeOrOutOfRoomAreDropped()
    {
        Launch();
        // None of these is accepted: a USER before joining, the numbers 0 and 25, and a USER
        // missing fields.
        Do("scene MULTI", "peer USER$Early^kr^3^NULL", "peer join",
            "peer USER$Rival^kr^0^NULL", "peer USER$Rival^kr^25^NULL", "peer USER$Rival^kr", "wait 2");
        Assert.True(Shown("connectPanel"));
        Do("peer USER$Rival^kr^3^NULL", "wait 2");
        Assert.False(Shown("connectPanel"));
        // Negative and non-numeric counts leave the rival at 0.
        Do("peer REMOVE$-2", "peer REMOVE$x");
        Assert.StartsWith("0/", Count("info_you2"));
        Do("peer REMOVE$2");
        Assert.StartsWith("2/", Count("info_you2"));
        Do("peer END$LOSE");
        Assert.Equal("WIN", Text("winLoseTxt"));
    }

    [Theory]
    [InlineData(-1, "WIN")]
    [InlineData(0, "DRAW")]
    [InlineData(1, "LOSE")]
    public void DuelTimerDecidesByCount(int more, string result)
    {
        Match();
        ShootAtABrick();
        Do("wait 10");
        int mine = int.Parse(Count("info_me2").Split('/')[0]);
        Assert.True(mine > 0);
        // The rival reports mine + more. The match outlasts another 100 seconds, and within 11
        // more the timer gives the win to the larger count.
        Do("peer REMOVE$" + (mine + more), "wait 100");
        Assert.False(Shown("resultPanel"));
        Do("wait 11");
        Assert.Equal(result, Text("winLoseTxt"));
    }

    [Fact]
    public void SoundSlotsMusicAndMute()
    {
        Launch();
        AudioManager audio = Singleton<AudioManager>.Instance;
        AudioClip bounce = Vars.soundSource.getSnd("snd_bounce");
        // There are three bounce slots, at volumes 0.5, 0.2 and 0.1; a fourth call while all are
        // busy gets null.
        Assert.Equal(new float?[] { 0.5f, 0.2f, 0.1f, null }, Enumerable.Range(0, 4).Select(i => audio.PlayBounce(bounce, 1f)?.volume));
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => audio.PlayLazer(bounce, 1f) != null));
        Do("wait " + (bounce.length + 0.1f));
        Assert.NotNull(audio.PlayBounce(bounce, 1f));
        Assert.Null(GameObject.Find("Audio: snd_btn"));

        AudioSource music = audio.PlayMusic(Vars.soundSource.getSnd("snd_bgm"), 0.8f);
        Assert.True(music.isPlaying && music.loop);
        // Vars.bgm set to 1 silences the music that is playing within a short wait.
        Vars.bgm = 1;
        Do("wait 0.1");
        Assert.Equal(0f, music.volume);
        audio.StopMusic();
        Assert.False(music.isPlaying);

        // Vars.snd set to 1 blocks bounce sounds and plays other sounds at zero volume.
        Vars.snd = 1;
        Do("wait 1");
        Assert.Null(audio.PlayBounce(bounce, 1f));
        Assert.Equal(0f, audio.Play(bounce, 1f).volume);

        // Stage relaunches and rereads snd: 0 lets a shot fill all three bounce slots, 1 creates
        // no bounce audio object.
        PlayerPrefs.SetInt("snd", 0);
        Stage(1);
        ShootAtABrick();
        Do("wait 1");
        audio = Singleton<AudioManager>.Instance;
        Assert.Equal(new[] { "snd_bounce", "snd_bounce", "snd_bounce" }, new[] { audio.bounce1, audio.bounce2, audio.bounce3 }.Select(s => s?.clip.name));
        PlayerPrefs.SetInt("snd", 1);
        Stage(1);
        ShootAtABrick();
        Do("wait 1");
        Assert.Null(GameObject.Find("Audio: snd_bounce"));
    }
}
