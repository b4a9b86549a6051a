/*
 * Exercises the shop through scripted commands and direct messages: switching the pack and coin
 * tabs on the title screen, the price labels, and the coin and item grants from the store
 * callbacks. It also checks the failure panel that appears when the store answers unpaid in each
 * game scene. Each test calls Launch first, so it starts from a fresh launch.
 */
using UnityEngine;
using Xunit;

public class ShopTests : Game
{
    [Fact]
    public void ShopTabsAndPayments()
    {
        Launch();
        Do("send TitleManager setPack");
        Assert.True(Shown("packPanel"));
        Assert.False(Shown("coinPanel"));
        // The pack tab shows button 7's price, and the coin tab button is tinted gray while the
        // pack tab is active.
        Assert.Equal("￥10.00", Text("buyBtn_7_cost"));
        Assert.Equal(Color.gray, Find("coinBtn").GetComponent<UISprite>().color);
        Do("send TitleManager setCoin");
        Assert.True(Shown("coinPanel"));
        Assert.Equal("￥30.00", Text("buyBtn_6_cost"));
        // A store callback sent as a command string is refused with a message and grants nothing.
        // Only the direct SendMessage below changes the coin count.
        Assert.Contains("only the store sends puchaseCallBack", Do("send TitleManager puchaseCallBack 3-0"));
        Assert.Equal(0, Vars.coin);
        Find("TitleManager").SendMessage("puchaseCallBack", "3-0");
        Assert.Equal("1150", Text("coinCountTxt"));

        Do("send TitleManager goStage", "send \"STAGE 1\" btnClick", "send GameManager shopOpen");
        Assert.Contains("MainActivity.ShowMsg()", log.ToString());
        Do("send GameManager buyCoin buyBtn_7", "send GameManager puchaseComplete");
        Assert.Equal(1150, Vars.coin);
        Find("GameManager").SendMessage("puchaseComplete");
        // The direct completion adds 500 coins (1150 to 1650) and brings all three items to 3.
        Assert.Equal(new[] { 1650, 3, 3, 3 }, new[] { Vars.coin, Vars.addBall, Vars.hpDown, Vars.powerUp });
        Assert.Equal("x3", Find("item_hpDown").transform.Find("itemCountTxt").GetComponent<UILabel>().text);
        Find("GameManager").SendMessage("puchaseCallBack", "8-1");
        // Callback "8-1" leaves 4450 saved, which is 2800 above the 1650 held before.
        Assert.Equal(4450, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void TheTitleStoreAnswersUnpaid()
    {
        Launch();
        Do("send TitleManager buyCoin buyBtn_3", "send TitleManager openOption", "key Escape");
        Assert.Contains("doBuyPro(3-0)", log.ToString());
        Assert.True(Shown("resultPanel"));
        Assert.Equal("PUCHASE\nFAILED!!\n\nTRY AGAIN", Text("resultTxt"));
        Assert.Equal(0, Vars.coin);
        // An Escape pressed at once closes neither the result panel nor the option panel. After
        // two seconds, one Escape hides both.
        Assert.True(Shown("optionPanel"));
        Do("wait 2", "key Escape");
        Assert.False(Shown("resultPanel") || Shown("optionPanel"));
    }

    /// <summary>
    /// Each case logs doBuyPro with the expected pair of numbers and shows the shop result panel in
    /// the scene that made the purchase.
    /// </summary>
    [Theory]
    [InlineData("GAME", "GameManager", "buyCoin buyBtn_2", "doBuyPro(2-3)")]
    [InlineData("GAME", "GameManager", "buyDoubleChance", "doBuyPro(9-4)")]
    [InlineData("CLASSIC", "ClassicManager", "buyCoin buyBtn_5", "doBuyPro(5-1)")]
    [InlineData("ONESHOT", "OneShotManager", "buyCoin buyBtn_8", "doBuyPro(8-2)")]
    public void TheStoreAnswersUnpaidToWhoAsked(string scene, string manager, string buy, string call)
    {
        Launch();
        Do("scene " + scene, "send " + manager + " " + buy);
        Assert.Contains(call, log.ToString());
        Assert.True(Shown("shopResultPanel"));
        Assert.Equal("PUCHASE\nFAILED!!\n\nTRY AGAIN", Text("resultTxt"));
        Assert.Equal(0, Vars.coin);
        // While the result panel is shown, Escape does not open the pause panel. Once it can be
        // dismissed, Escape hides it, and the pause panel is shown half a second later.
        Do("key Escape");
        Assert.False(Shown("pausePanel"));
        Do("wait 2", "key Escape", "wait 0.5");
        Assert.False(Shown("shopResultPanel"));
        Assert.True(Shown("pausePanel"));
    }
}
