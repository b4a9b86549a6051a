/*
 * Checks the title scene's launch work and its menus. The tests restore every saved PlayerPrefs
 * value into Vars and grant the starting undos only once. They parse and rewrite the
 * comma-terminated star list and switch to each mode's scene. They also show the daily reward once
 * per day and lay out the stage select buttons with their star and lock states. The tests seed
 * PlayerPrefs before calling Launch, so each assertion reflects what a launch reads back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : Game
{
    [Fact]
    public void LaunchRestoresProgressAndGrantsUndosOnce()
    {
        Launch();
        // The first launch grants 3 undos and stores firstUndo as 1.
        Assert.Equal(3, Vars.undo);
        Assert.Equal(1, PlayerPrefs.GetInt("firstUndo"));
        Assert.NotNull(Find("ObjectPool").GetComponent<ObjectPool>());

        PlayerPrefs.SetInt("undo", 1);
        PlayerPrefs.SetInt("coin", 250);
        PlayerPrefs.SetInt("powerUp", 2);
        PlayerPrefs.SetInt("hpDown", 4);
        PlayerPrefs.SetInt("addBall", 5);
        PlayerPrefs.SetInt("snd", 1);
        PlayerPrefs.SetInt("colorNum", 6);
        PlayerPrefs.SetInt("classicBest", 88);
        PlayerPrefs.SetInt("oneShotBest", 77);
        // A relaunch with firstUndo already set keeps the saved undo count of 1 instead of
        // granting 3 again.
        Launch();

        Assert.Equal(new[] { 1, 250, 2, 4, 5, 1, 6, 88, 77 }, new[] { Vars.undo, Vars.coin, Vars.powerUp, Vars.hpDown, Vars.addBall,
            Vars.snd, Vars.colorNum, Vars.classicBest, Vars.oneShotBest });
        Assert.Equal("250", Text("coinCountTxt"));
        Assert.Equal("buttonicon_sound_02", Find("sndImg").GetComponent<UISprite>().spriteName);
        // Key Alpha0 leaves the saved coin count at 250.
        Do("key Alpha0");
        Assert.Equal(250, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void StarsListParsesAndSavesWithATrailingComma()
    {
        // A 700-entry list is cut to 660 entries, and starCount adds up all entries: 660 ones give
        // 660.
        PlayerPrefs.SetString("star", string.Concat(Enumerable.Repeat("1,", 700)));
        Launch();
        Assert.Equal(660, Vars.starArr.Length);
        Assert.Equal(660, Vars.starCount);

        // "1,2," parses despite the trailing comma, and the stages it does not list read as 0.
        PlayerPrefs.SetString("star", "1,2,");
        PlayerPrefs.SetInt("hpDown", 2);
        Launch();
        Assert.Equal(new[] { 1, 2, 0 }, Vars.starArr.Take(3));
        // Stage 1 is played with two hpDown uses, and its stored star value rises from 1 to 3.
        Do("send TitleManager goStage", "send \"STAGE 1\" btnClick", "send GameManager hpDown", "send GameManager hpDown", "wait 2");

        string saved = PlayerPrefs.GetString("star");
        Assert.StartsWith("3,2,0,", saved);
        Assert.EndsWith(",", saved);
        // The 660 values plus the empty piece after the trailing comma give 661 parts. starCount
        // is 3 + 2 = 5.
        Assert.Equal(661, saved.Split(',').Length);
        Assert.Equal(5, Vars.starCount);
    }

    [Fact]
    public void TitleMenu()
    {
        PlayerPrefs.SetInt("coin", 40);
        Launch();
        Assert.Equal("40", Text("coinCountTxt"));

        Do("send TitleManager setSound");
        Assert.Equal(1, PlayerPrefs.GetInt("snd"));
        Assert.Equal("buttonicon_sound_02", Find("sndImg").GetComponent<UISprite>().spriteName);

        Do("send TitleManager openOption");
        Assert.True(Shown("optionPanel"));
        Do("key Escape");
        Assert.False(Shown("optionPanel"));
        // A second Escape on the title neither changes the scene nor shows the exit panel.
        Do("key Escape");
        Assert.Equal("TITLE", Engine.sceneName);
        Assert.False(Shown("exitPanel"));

        Do("send TitleManager goAcade");
        Assert.Equal("CLASSIC", Engine.sceneName);
        Do("scene TITLE", "send TitleManager goBattle");
        Assert.Equal("ONESHOT", Engine.sceneName);
        Do("scene TITLE", "send TitleManager goStage");
        Assert.Equal("STAGE", Engine.sceneName);
        Do("scene TITLE");
        // Host.Exec reports false for the exitYes command.
        Assert.False(Host.Exec("send TitleManager exitYes", System.IO.TextWriter.Null));
    }

    [Fact]
    public void DailyRewardOncePerDay()
    {
        // Setting day to 0 lets the reward fire. It grants one hpDown, sets daily to 1 and makes
        // the day_1 sprite fully opaque.
        PlayerPrefs.SetInt("day", 0);
        Launch();
        Assert.True(Shown("dailyPanel"));
        Assert.Equal(1, Vars.hpDown);
        Assert.Equal(1, PlayerPrefs.GetInt("daily"));
        Assert.Equal(1f, Find("day_1").GetComponent<UISprite>().alpha);
        Do("key Escape");
        Assert.False(Shown("dailyPanel"));

        // A relaunch on the same day shows no panel and grants nothing more.
        Launch();
        Assert.False(Shown("dailyPanel"));
        Assert.Equal(1, Vars.hpDown);
        Assert.Equal(1, PlayerPrefs.GetInt("daily"));
    }

    [Fact]
    public void StageSelect()
    {
        PlayerPrefs.SetString("star", "3,1,2,1,1,1,1,1,1,1,");
        Launch();
        Do("send TitleManager goStage", "wait 2");
        // The select screen always builds 660 buttons, however short the star list is.
        Assert.Equal(660, Find("btns").transform.Cast<Transform>().Count());
        StageBtn Button(int n) => Find("STAGE " + n).GetComponent<StageBtn>();
        Assert.Equal(new[] { "star_3", "star_1", "star_2" }, new[] { 1, 2, 3 }.Select(n => Button(n).star.spriteName));
        // Stage 10 is the last one listed and uses stage_01. Stage 11 uses stage_02 with its star
        // sprite disabled, and stage 12 uses stage_03.
        Assert.Equal("stage_01", Button(10).img.spriteName);
        Assert.Equal("stage_02", Button(11).img.spriteName);
        Assert.False(Button(11).star.enabled);
        Assert.Equal("stage_03", Button(12).img.spriteName);
        // Stage 12 has no BoxCollider while stage 11 does, so only stage 12's button takes no
        // clicks.
        Assert.Null(Button(12).GetComponent<BoxCollider>());
        Assert.NotNull(Button(11).GetComponent<BoxCollider>());
        // Both the spring target and the panel position are at y 320 after the two-second wait.
        Assert.Equal(320f, Find("spring").GetComponent<SpringPanel>().target.y);
        Assert.Equal(320f, Find("spring").transform.localPosition.y);

        Do("key Escape");
        Assert.Equal("TITLE", Engine.sceneName);
        Do("send TitleManager goStage", "send \"STAGE 11\" btnClick");
        Assert.Equal("GAME", Engine.sceneName);
        // Clicking stage 11 opens the GAME scene, and its label shows the stage number 11.
        Assert.Equal("关 卡   11", Text("stageTxt"));
    }
}
