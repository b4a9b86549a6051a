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
        Assert.Equal(11001, before[5, 4]);
        Assert.Equal("x   50", Text("ballCountTxt"));

        Do("tap 405 1000", "wait 12");

        int[,] after = Grid();
        Assert.True(int.Parse(Text("scoreTxt")) > 0);
        Assert.True(Enumerable.Range(0, 11).Sum(x => Enumerable.Range(0, 5).Sum(y => before[x, y] % 1000))
            > Enumerable.Range(0, 11).Sum(x => Enumerable.Range(0, 6).Sum(y => after[x, y] % 1000)));
        Assert.Equal(0, FindObjects<BallScript>().Count(b => b.GetComponent<Collider2D>().enabled));
        Assert.Equal("x   51", Text("ballCountTxt"));
        float landed = Find("resetBallCount").transform.localPosition.x;
        Assert.NotEqual(0f, landed);
        Assert.Equal(new Vector3(landed, -496f, 0f), Find("ballPos").transform.localPosition);
    }

    static T[] FindObjects<T>() where T : Component =>
        Engine.SceneObjects.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
}
