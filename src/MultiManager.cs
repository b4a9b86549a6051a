/*
 * Runs one round of a two-player online brick-breaking match over Google Play real-time
 * multiplayer. It joins an automatic match, swaps profiles with the peer, and builds the brick
 * grid from a level number both sides compute from their two random numbers; the player then fires
 * volleys of balls upward. The two sides exchange text messages of the form KEY$payload: USER for
 * profiles, REMOVE for the running count of cleared bricks, END for a win or loss, and REPLAY for
 * a rematch request. Each turn runs shotBall, then the shot coroutine, then one removeBall per
 * returning ball, then resetShot to shift the bricks down a row, then moveBricks to feed in a new
 * top row. A round ends when the player clears every counted brick, a brick reaches grid row 12,
 * the 120-second timer expires (more cleared bricks wins), or the peer leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

/// <summary>
/// Awake stores this instance in Vars.multiManager. The public methods (removeBall, inHole,
/// removeBrick, addBall, ballAdd, Lazer_V, Lazer_H, bomb, callBall) are this class's entry points
/// from outside.
/// </summary>
public class MultiManager : MonoBehaviour
{
    public GameObject gamePanel;

    public GameObject framePanel;
    public GameObject bg;
    public GameObject uipanel;
    public GameObject ballPrefab;
    public GameObject resultPanel;
    public GameObject pausePanel;

    public GameObject danger;


    public GameObject connectPanel;
    public GameObject loading;

    public GameObject brick_rect;
    public GameObject brick_tri_1;
    public GameObject brick_tri_2;
    public GameObject brick_tri_3;
    public GameObject brick_tri_4;
    public GameObject brick_item;
    public GameObject brick_obj;

    public GameObject addBallPrefab;

    /// <summary>
    /// Holds only the bricks that feed checkColor's hp range. Types 11 to 15 and 25 are left out
    /// here, just as they are left out of totalBlockCount.
    /// </summary>
    List<GameObject> brickArr = new List<GameObject>();

    public UILabel ballCountTxt;
    public UILabel resetBallCount;
    public UISprite dayImg;

    public GameObject[] popEffect;
    public GameObject callBallBtn;

    public GameObject info_me1;
    public GameObject info_me2;
    public GameObject info_me3;
    public GameObject info_you1;
    public GameObject info_you2;
    public GameObject info_you3;

    /// <summary>
    /// A value of 0 means unset. sendMyInfo draws 1 to 24, because Random.Range excludes the int
    /// upper bound. The stage is myNum + youNum, so it falls between 2 and 48.
    /// </summary>
    private int myNum = 0;
    /// <summary>
    /// The peer's number, taken from its USER message and accepted only in the range 1 to 24. It
    /// stays 0 until the first valid profile arrives, which stops sendMyInfo from resending.
    /// </summary>
    private int youNum = 0;
    private bool gameStarted = false;

    /// <summary>
    /// The grid is 11 columns by 14 rows, with cells 65 units apart. Column 0 sits at x -325 and
    /// row 0 at y 310, so column 10 lands at x 325 and row 13 at y -535.
    /// </summary>
    int gridX = 11;
    int gridY = 14;
    float startX = -325.0f;
    float startY = 310.0f;

    /// <summary>
    /// Seconds left in the round. timeCheck counts it down, and the gauge shows gameTime / 120.
    /// </summary>
    float gameTime = 120.0f;
    public UILabel callballPriceTxt;
    public UISprite callballPriceImg;
    /// <summary>
    /// The first call-ball of each round is free; callBall charges 100 coins after that.
    /// </summary>
    int callBallFree = 1;

    /// <summary>
    /// The level-data row currently drawn as grid row 0. moveBricks lowers it by one per turn until
    /// it reaches 0.
    /// </summary>
    int startLine;

    /// <summary>
    /// Scratch fields used while a brick is being built; each build pass resets them to null
    /// afterwards.
    /// </summary>
    GameObject makeBrick;
    BRICK _makeBrick;
    int makeType;
    int makeHp;

    /// <summary>
    /// totalBlockCount counts the level's non-empty cells that are not types 11 to 15 or 25.
    /// Clearing that many bricks sets isClear.
    /// </summary>
    int totalBlockCount = 0;
    int totalRemoveBlockCount = 0;
    /// <summary>
    /// The peer's cleared count, overwritten by each REMOVE message and compared with the local
    /// count when time runs out.
    /// </summary>
    int totalYouRemoveBlockCount = 0;


    public GameObject point;
    public GameObject ballPos;
    public GuideLine guide;

    /// <summary>
    /// Reused buffer for the mouse position so Update allocates nothing per frame.
    /// </summary>
    Vector2 f = new Vector2(0, 0);
    float shotAngle;

    /// <summary>
    /// Balls fired per volley. It starts at the level's startBall and ballAdd raises it by one.
    /// </summary>
    int curBallCount = 50;


    float px;
    float py;
    bool isShot = false;

    /// <summary>
    /// Handle of the running shot coroutine. It is null once all balls have been launched or
    /// callBall has stopped it, and removeBall waits for null before scheduling resetShot.
    /// </summary>
    Coroutine c;

    /// <summary>
    /// shotBallCount is the volley size fixed at launch. isShotCount is how many balls have
    /// actually left so far, which can be fewer when callBall cuts the volley short.
    /// </summary>
    int shotBallCount = 0;
    int isShotCount = 0;

    GameObject makeBall;
    List<BallScript> ballList = new List<BallScript>();
    List<GameObject> addBallList = new List<GameObject>();
    /// <summary>
    /// Balls back this turn. When it equals isShotCount, the turn can end.
    /// </summary>
    int removeBallCount = 0;
    /// <summary>
    /// The first ball to come back this turn. Later balls gather at its position, and resetShot
    /// puts the next launch point at its x.
    /// </summary>
    GameObject firstBall;

    public GameObject notEnouge;

    public GameObject replayBtn;
    public UILabel gameResultTxt;
    public UILabel winLoseTxt;
    bool gameEnd = false;

    bool isClear = false;

    public UISprite timeGauge;
    public UISprite replayImg;

    /// <summary>
    /// Rematch handshake flags: one marks that a REPLAY was sent, the other that one was received.
    /// The board restarts only when both are set, whichever happens second.
    /// </summary>
    bool isSendReceive = false;
    bool isReplayReceive = false;

    bool isPause = false;

    /// <summary>
    /// Keeps OnRoomUpdate from sending the profile again on repeated ACTIVE updates. Any non-active
    /// status clears it.
    /// </summary>
    bool isActive = false;

    public bool isFindMatch = false;

    void Awake()
    {
        // A screenWid of 0 means the shared settings have not been loaded yet, for example when
        // this scene is opened first.
        if (Vars.screenWid == 0)
        {
            Singleton<LoadVars>.Instance.Init();
        }
        Application.targetFrameRate = 60;
        // Clears the other mode managers so only this multiplayer manager is registered in Vars.
        Vars.gameManager = null;
        Vars.oneShotManager = null;
        Vars.classicManager = null;
        Vars.multiManager = GetComponent<MultiManager>();
        // When screenWid is above 1, the panels are stretched on x only. Otherwise x and y are
        // both scaled by screenWid, keeping the layout's proportions.
        bg.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
        if (Vars.screenWid > 1)
        {
            gamePanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
            framePanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
            uipanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
        }
        else
        {
            gamePanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
            framePanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
            uipanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
        }

        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendView("MULTI");
    }
    void Start()
    {
        // The object pool must be ready before shot pops balls from it.
        Singleton<ObjectPool>.Instance.init();
        connectPanel.SetActive(true);

        resultPanel.SetActive(false);
        pausePanel.SetActive(false);
        danger.SetActive(false);

        // Subscribes to the multiplayer events before setMyInfo calls findMatch, so the room
        // updates that follow reach this object.
        setRTM();

        setMyInfo();
    }

    /// <summary>
    /// Fills the local player's three info panels, then starts matchmaking. The opponent panels
    /// stay hidden until setYouInfo accepts a profile.
    /// </summary>
    void setMyInfo()
    {
        info_you1.SetActive(false);
        info_you2.SetActive(false);
        //내정보
        if (SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player != null)
        {
            string name = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name;
            // Names longer than 6 characters are cut, so "ABCDEFGH" shows as "ABCDEF...".
            if (name.Length > 6)
                name = name.Substring(0, 6) + "...";
            info_me1.transform.Find("name").GetComponent<UILabel>().text = name;
            info_me2.transform.Find("name").GetComponent<UILabel>().text = name;
            info_me3.transform.Find("name").GetComponent<UILabel>().text = name;
            if (SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.hasIconImage)
            {
                StartCoroutine(loadMyIcon(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.iconImageUrl));
            }
        }
        // The flag sprite name is the lower-cased country code plus "-hd", so "KR" becomes
        // "kr-hd".
        info_me1.transform.Find("country").GetComponent<UISprite>().spriteName = Singleton<NativeManager>.Instance.countryCode.ToLower() + "-hd";
        info_me2.transform.Find("country").GetComponent<UISprite>().spriteName = Singleton<NativeManager>.Instance.countryCode.ToLower() + "-hd";
        info_me3.transform.Find("country").GetComponent<UISprite>().spriteName = Singleton<NativeManager>.Instance.countryCode.ToLower() + "-hd";



        findMatch();
        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("MULTI ", Singleton<NativeManager>.Instance.countryCode, "1", 1);
    }
    /// <summary>
    /// Waits for the download, then puts the texture on the UITexture of each panel object itself
    /// rather than on a child.
    /// </summary>
    IEnumerator loadMyIcon(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        info_me1.transform.GetComponent<UITexture>().mainTexture = www.texture;
        info_me2.transform.GetComponent<UITexture>().mainTexture = www.texture;
        info_me3.transform.GetComponent<UITexture>().mainTexture = www.texture;
    }
    /// <summary>
    /// Sends this player's profile as "USER$name^country^number^iconUrl", with "NULL" in place of
    /// the URL when there is no icon, for example "USER$Player^KR^7^NULL". While no peer profile
    /// has arrived it reschedules itself every second; once youNum is set, it calls loadStage.
    /// </summary>
    void sendMyInfo()
    {
        // The number is kept across resends, so the peer always receives the same value. It is
        // drawn again only after a round's end resets it to 0.
        if (myNum == 0)
            myNum = Random.Range(1, 25);
        string str = "USER" + "$" + SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.name + "^" + Singleton<NativeManager>.Instance.countryCode + "^" + myNum + "^";
        if (SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.hasIconImage)
        {
            str += SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.iconImageUrl;
        }
        else
        {
            str += "NULL";
        }


        // The repeat is decided before sending, so the resend loop continues until the peer's
        // profile has been accepted.
        if (youNum == 0)
            Invoke("sendMyInfo", 1.0f);

        sendMessage(str);


        if (youNum != 0)
            loadStage();


    }
    /// <summary>
    /// Accepts only the first valid peer profile, while youNum is still 0. A payload with fewer
    /// than 4 fields, or a third field that is not a whole number from 1 to 24, is ignored, and the
    /// peer's next resend gets another chance.
    /// </summary>
    void setYouInfo(string youInfo)
    {
        if (youNum == 0)
        {
            // Splits on the '^' character, giving name, country, number and icon URL in that
            // order.
            string[] arr = youInfo.Split("^"[0]);
            int num;
            if (arr.Length < 4 || !int.TryParse(arr[2], out num) || num < 1 || num > 24)
                return;
            info_you1.SetActive(true);
            info_you2.SetActive(true);
            loading.SetActive(false);
            string str = arr[0];
            if (str.Length > 6)
                str = str.Substring(0, 6) + "...";
            info_you1.transform.Find("name").GetComponent<UILabel>().text = str;
            info_you2.transform.Find("name").GetComponent<UILabel>().text = str;
            info_you3.transform.Find("name").GetComponent<UILabel>().text = str;
            info_you1.transform.Find("country").GetComponent<UISprite>().spriteName = arr[1].ToLower() + "-hd";
            info_you2.transform.Find("country").GetComponent<UISprite>().spriteName = arr[1].ToLower() + "-hd";
            info_you3.transform.Find("country").GetComponent<UISprite>().spriteName = arr[1].ToLower() + "-hd";
            // An icon URL is fetched only when the fourth field is longer than 5 characters. The
            // 4-character "NULL" is therefore skipped.
            if (arr[3].Length > 5)
            {
                StartCoroutine(loadYouIcon(arr[3]));
            }

            // youNum is set before loadStage, so loadMap sees both numbers. Setting it also ends
            // the resend loop in sendMyInfo.
            youNum = num;
            loadStage();
        }

    }

    IEnumerator loadYouIcon(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        info_you1.transform.GetComponent<UITexture>().mainTexture = www.texture;
        info_you2.transform.GetComponent<UITexture>().mainTexture = www.texture;
        info_you3.transform.GetComponent<UITexture>().mainTexture = www.texture;
    }
    /// <summary>
    /// Asks the multiplayer service for an automatic match. The result comes back through
    /// OnRoomUpdate.
    /// </summary>
    void findMatch()
    {
        SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.FindMatch(1, 1);
    }
    /// <summary>
    /// Delays the level load by 1.5 seconds through Invoke.
    /// </summary>
    void loadStage()
    {
        Invoke("loadMap", 1.5f);
    }
    void loadMap()
    {
        // Both sides add the same two numbers, so they load the same level. For example, 7 and 12
        // give stage 19 on both devices.
        int stageNum = myNum + youNum;
        Singleton<Levels>.Instance.Load(stageNum);
    }
    /// <summary>
    /// Resets all per-round state and UI: counters, rematch flags, the call-ball price and button,
    /// and the panels. It then builds the board through makeStage.
    /// </summary>
    void gameInit()
    {
        totalBlockCount = 0;
        totalRemoveBlockCount = 0;
        totalYouRemoveBlockCount = 0;

        isReplayReceive = false;
        isSendReceive = false;
        replayBtn.GetComponent<BoxCollider>().enabled = true;
        replayBtn.GetComponent<UISprite>().alpha = 1.0f;
        replayImg.enabled = false;

        callBallFree = 1;
        callballPriceTxt.text = "FREE 1";
        callballPriceTxt.transform.localPosition = new Vector3(0, -60, 0);
        callballPriceImg.enabled = false;
        callBallBtn.GetComponent<BoxCollider>().enabled = true;
        callBallBtn.GetComponent<UISprite>().color = Color.white;

        connectPanel.SetActive(false);
        resultPanel.SetActive(false);
        pausePanel.SetActive(false);
        danger.SetActive(false);
        notEnouge.SetActive(false);

        isPause = false;
        Vars.pause = false;

        isClear = false;

        // Stops a volley left over from an earlier round so it cannot keep launching balls onto
        // the new board.
        if (c != null)
            StopCoroutine(c);
        // Puts the launch point back at y -496, the floor height that resetShot and callBall also
        // use.
        ballPos.transform.localPosition = new Vector2(0, -496);
        firstBall = null;

        gameEnd = false;

        isShot = false;

        guide.checkHide();

        makeStage();

        // Vars.power returns to 1 each round. shot colors balls red only while it is 2.
        Vars.power = 1;
        ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];

        callBallBtn.transform.localPosition = new Vector3(0, -876, 0);

    }
    /// <summary>
    /// Counts the level's bricks and clears the old board. It then places the first showLine rows
    /// of level data, from startLine down, into grid rows 0 onward. Finally it sets ball count,
    /// colors, score labels and the 120-second timer.
    /// </summary>
    void makeStage()
    {
        //블럭 갯수 세기
        for (int i = 0; i < Singleton<Levels>.Instance.w; i++)
        {
            for (int ii = 0; ii < Singleton<Levels>.Instance.h; ii++)
            {
                if (Singleton<Levels>.Instance.cubes[i, ii] > 0)
                {
                    // Each level cell packs type and hit points as type*1000 + hp. For example,
                    // 2015 is type 2 with 15 hp.
                    int type = Singleton<Levels>.Instance.cubes[i, ii] / 1000;
                    if (type == 11 || type == 12 || type == 13 || type == 14 || type == 15 || type == 25)
                    {
                    }
                    else
                    {
                        totalBlockCount++;
                    }
                }
            }
        }

        // This count covers every row of the level, not only the visible ones, so bricks that
        // arrive later are included in the target.
        Vars.playTime++;
        // Destroys every child of the game panel, including leftover bricks, effects and add-ball
        // objects.
        foreach (Transform ob in gamePanel.transform)
        {
            Destroy(ob.gameObject);
        }

        // Cancels every pending Invoke on this component, such as a resetShot or moveBricks from
        // the previous round.
        CancelInvoke();

        resetBallCount.enabled = false;

        // Time.timeScale starts each round at Vars.startTimeScale; gameOver sets it back to 1.
        Time.timeScale = Vars.startTimeScale;

        curBallCount = Singleton<Levels>.Instance.startBall;

        brickArr = new List<GameObject>();

        // Uses a fresh grid each round, so no brick from the previous board stays referenced.
        Vars.bricksArr = new BRICK[gridX, gridY];
        for (int i = 0; i < gridX; i++)
        {
            for (int ii = 0; ii < gridY; ii++)
            {
                Vars.bricksArr[i, ii] = null;
            }
        }

        ballCountTxt.text = "x   " + curBallCount.ToString();

        startLine = Singleton<Levels>.Instance.startLine;

        // Level row startLine+ii becomes grid row ii. With startLine 20 and showLine 6, level rows
        // 20 to 25 fill grid rows 0 to 5.
        for (int i = 0; i < gridX; i++)
        {
            for (int ii = 0; ii < Singleton<Levels>.Instance.showLine; ii++)
            {
                if (Singleton<Levels>.Instance.cubes[i, startLine + ii] > 0)
                {

                    // Splits the cell into type (value / 1000) and hp (value % 1000).
                    makeType = Singleton<Levels>.Instance.cubes[i, startLine + ii] / 1000;
                    makeHp = Singleton<Levels>.Instance.cubes[i, startLine + ii] % 1000;
                    // Prefab by type: 1 is the rectangle, 2 to 5 are the four triangle prefabs, 11
                    // to 19 use the item prefab, and 21 to 29 use the object prefab.
                    if (makeType == 1)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_rect);
                    else if (makeType == 2)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_1);
                    else if (makeType == 3)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_2);
                    else if (makeType == 4)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_3);
                    else if (makeType == 5)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_4);
                    else if (makeType > 10 && makeType < 20)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_item);
                    else if (makeType > 20 && makeType < 30)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_obj);


                    // Column i goes to x = -325 + 65*i and row ii to y = 310 - 65*ii.
                    makeBrick.transform.localPosition = new Vector2(startX + (i) * 65, startY - ii * 65);
                    makeBrick.name = "BRICK_" + i + "," + ii;

                    _makeBrick = makeBrick.GetComponent<BRICK>();
                    _makeBrick.setHp(makeHp);
                    _makeBrick.setItem(makeType);

                    _makeBrick.x = i;
                    _makeBrick.y = ii;

                    Vars.bricksArr[i, ii] = _makeBrick;

                    // These types stay out of brickArr, so checkColor's hp range ignores them.
                    if (makeType == 11 || makeType == 12 || makeType == 13 || makeType == 14 || makeType == 15 || makeType == 25)
                    {
                    }
                    else
                    {

                        brickArr.Add(makeBrick);
                    }
                    makeBrick = null;
                    _makeBrick = null;
                }
            }
        }
        // Runs once all bricks exist, so the hp range covers the whole board.
        checkColor();

        System.GC.Collect();

        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameSet"), 1.0f);

        // Both score labels start as "0/total", sharing the same total because both sides load the
        // same level.
        info_me2.transform.Find("count").GetComponent<UILabel>().text = totalRemoveBlockCount + "/" + totalBlockCount;
        info_you2.transform.Find("count").GetComponent<UILabel>().text = totalYouRemoveBlockCount + "/" + totalBlockCount;

        // gameStarted lets Update process input and the timer from now on.
        gameStarted = true;
        gameTime = 120.0f;
        timeGauge.fillAmount = gameTime / 120.0f;
    }

    /// <summary>
    /// Called by moveBricks after startLine has been lowered by one. It reads that level row into
    /// grid row 0, for each column whose row-0 cell was left empty by resetShot. New bricks play
    /// their BRICK_IN animation, and the colors are recomputed afterwards.
    /// </summary>
    void makeMoreBlock()
    {
        for (int i = 0; i < gridX; i++)
        {
            for (int ii = 0; ii < 1; ii++)
            {
                // This adds only one new row, always at grid row 0. A column held up by a type
                // 24-26 brick can still fill row 0, and then that cell gets no new brick.
                if (Singleton<Levels>.Instance.cubes[i, startLine] > 0 && Vars.bricksArr[i, 0] == null)
                {

                    makeType = Singleton<Levels>.Instance.cubes[i, startLine + ii] / 1000;
                    makeHp = Singleton<Levels>.Instance.cubes[i, startLine + ii] % 1000;
                    if (makeType == 1)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_rect);
                    else if (makeType == 2)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_1);
                    else if (makeType == 3)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_2);
                    else if (makeType == 4)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_3);
                    else if (makeType == 5)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_4);
                    else if (makeType > 10 && makeType < 20)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_item);
                    else if (makeType > 20 && makeType < 30)
                        makeBrick = NGUITools.AddChild(gamePanel, brick_obj);


                    makeBrick.transform.localPosition = new Vector2(startX + (i) * 65, startY - ii * 65);
                    makeBrick.name = "BRICK_" + i + "," + ii;

                    _makeBrick = makeBrick.GetComponent<BRICK>();
                    _makeBrick.setHp(makeHp);
                    _makeBrick.setItem(makeType);

                    _makeBrick.x = i;
                    _makeBrick.y = ii;

                    Vars.bricksArr[i, ii] = _makeBrick;
                    if (makeType == 11 || makeType == 12 || makeType == 13 || makeType == 14 || makeType == 15 || makeType == 25)
                    {
                    }
                    else
                    {

                        brickArr.Add(makeBrick);
                    }
                    // The animation marks a brick that joined mid-round; makeStage's initial
                    // bricks appear without it.
                    _makeBrick.brickAnim.Play("BRICK_IN");
                    makeBrick = null;
                    _makeBrick = null;
                }
            }
        }
        checkColor();
    }
    /// <summary>
    /// Finds the lowest and highest hp in brickArr, stores them as ColorManager.startNum and
    /// endNum, and recolors every listed brick. For hps 3, 8 and 5 the range is 3 to 8. With an
    /// empty list, both values stay 0.
    /// </summary>
    void checkColor()
    {
        // Resets the range and builds colors once with 0 to 0 before the scan. Zero doubles as the
        // "no value yet" marker in the loop below.
        ColorManager.startNum = 0;
        ColorManager.endNum = 0;
        ColorManager.makeColor();
        for (int i = 0; i < brickArr.Count; i++)
        {
            int tempHP = brickArr[i].GetComponent<BRICK>().hp;
            if (ColorManager.startNum == 0)
                ColorManager.startNum = tempHP;
            else if (ColorManager.startNum > tempHP)
                ColorManager.startNum = tempHP;

            if (ColorManager.endNum == 0)
                ColorManager.endNum = tempHP;
            else if (ColorManager.endNum < tempHP)
                ColorManager.endNum = tempHP;

        }

        // Builds the colors again, now with the real hp range, before each brick applies its
        // color.
        ColorManager.makeColor();

        for (int i = 0; i < brickArr.Count; i++)
        {
            brickArr[i].GetComponent<BRICK>().setColor();
        }


    }




    /// <summary>
    /// Does nothing until makeStage has run. After that, Escape works even at the end of a round,
    /// while aiming, shooting and the timer stop once the round ends or the game is paused.
    /// </summary>
    void Update()
    {
        if (!gameStarted)
            return;

        // Escape goes home when the round is over, resumes when paused, and pauses otherwise.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (gameEnd)
                home();
            else if (isPause)
                resume();
            else
                pause();
        }



        if (gameEnd)
            return;

        if (isPause)
            return;
        //타임 체크
        if (gameTime > 0)
        {
            // Runs only while time remains, so the end-of-time result in timeCheck fires once.
            timeCheck();
        }
        // On release, touchMove runs first so the shot uses the release position. GetMouseButton
        // is already false on that frame, so the position is not processed twice.
        if (Input.GetMouseButtonUp(0))
        {
            f.x = Input.mousePosition.x; f.y = Input.mousePosition.y;
            touchMove(f);
            touchEnd(f);
        }
        if (Input.GetMouseButton(0))
        {
            f.x = Input.mousePosition.x; f.y = Input.mousePosition.y;
            touchMove(f);
        }

    }

    /// <summary>
    /// Maps screen pixels to the centered 720 by 1280 UI space. On a 1080-pixel-wide screen, x 810
    /// becomes (810 - 540) * 720/1080 = 180. While no volley is in flight, it aims the guide at the
    /// touch if the touch is above the launch point and below y 410.
    /// </summary>
    void touchMove(Vector2 f)
    {
        // With screenWid at or below 1 the panels are scaled on both axes, so the x conversion is
        // multiplied by screenWid to match.
        if (Vars.screenWid > 1)
        {
            px = (f.x - Screen.width / 2) * (720.0f / Screen.width);
        }
        else
        {
            px = (f.x - Screen.width / 2) * (720.0f * Vars.screenWid / (Screen.width));
        }
        py = (f.y - Screen.height / 2) * (1280.0f / Screen.height);
        point.transform.localPosition = new Vector2(px, py);

        if (!isShot)
        {
            if (point.transform.localPosition.y > ballPos.transform.localPosition.y)
            {
                if (point.transform.localPosition.y < 410)
                {
                    // The clamp keeps shots between 7 and 173 degrees so they never fly flat along
                    // the floor.
                    shotAngle = Mathf.Rad2Deg * Mathf.Atan2(py - ballPos.transform.localPosition.y, px - ballPos.transform.localPosition.x);
                    shotAngle = Mathf.Clamp(shotAngle, 7, 173);
                    guide.checkShow();
                    guide.setAngle(shotAngle, ballPos.transform.localPosition.x);
                }
            }
        }
    }
    /// <summary>
    /// Fires only if the release point, already placed by touchMove, is above the launch point and
    /// below y 410. Releases outside that band do nothing.
    /// </summary>
    void touchEnd(Vector2 f)
    {
        py = (f.y - Screen.height / 2) * (1280.0f / Screen.height);
        if (point.transform.localPosition.y > ballPos.transform.localPosition.y)
        {
            if (point.transform.localPosition.y < 410)
            {
                shotBall();
            }
        }
    }

    /// <summary>
    /// isShot allows one volley per turn. moveBricks clears it, and stageClear and drawGame set it
    /// to block further shots.
    /// </summary>
    void shotBall()
    {
        if (isShot)
            return;
        isShot = true;
        guide.checkHide();
        c = StartCoroutine(shot());
    }

    /// <summary>
    /// Shows the call-ball button, then launches one pooled ball every Vars.timeStep seconds toward
    /// shotAngle, holding while paused. After the last launch it moves the launch point to y 2000
    /// and sets c to null, which lets removeBall end the turn.
    /// </summary>
    IEnumerator shot()
    {
        btnShow(callBallBtn);



        isShotCount = 0;
        shotBallCount = curBallCount;
        removeBallCount = 0;
        ballList = new List<BallScript>();
        addBallList = new List<GameObject>();
        firstBall = null;

        // The count is fixed at launch, so a ballAdd during the volley only enlarges the next one.
        for (int i = 0; i < shotBallCount; i++)
        {
            while (isPause)
                yield return new WaitForSeconds(0.01f);
            makeBall = Singleton<ObjectPool>.Instance.popBall();
            makeBall.name = "BALL_" + i;
            makeBall.transform.localPosition = ballPos.transform.localPosition;
            makeBall.GetComponent<BallScript>().setVelocity(shotAngle);
            ballList.Add(makeBall.GetComponent<BallScript>());

            // The label counts down the balls still to launch. With 30 balls, it shows 29 after
            // the first.
            ballCountTxt.text = "x   " + (curBallCount - (i + 1)).ToString();
            if (Vars.power == 2)
            {
                makeBall.GetComponent<UISprite>().color = Color.red;
            }
            else
                makeBall.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
            isShotCount++;
            yield return new WaitForSeconds(Vars.timeStep);
        }
        // Only once the volley is complete does c become null, so a volley whose balls all return
        // early still waits for the last launch.
        ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);
        c = null;
        makeBall = null;
        yield break;
    }

    /// <summary>
    /// Ends a turn. It moves the launch point to where the first ball landed and either wins the
    /// round or walks each column from row 13 up to row 0. Used bricks are removed, bricks move
    /// down one row into empty cells, and types 22 and 26 are opened. Add-ball objects then move to
    /// the new launch point, and moveBricks runs after a short delay.
    /// </summary>
    void resetShot()
    {
        btnHide(callBallBtn);


        CancelInvoke("resetShot");
        resetBallCount.enabled = false;

        // resetShot is only scheduled from removeBall after at least one ball has returned, so
        // firstBall is set at this point.
        ballPos.transform.localPosition = new Vector2(firstBall.transform.localPosition.x, -496);
        ballCountTxt.text = "x   " + curBallCount.ToString();

        bool dangerCheck = false;
        danger.SetActive(false);
        // The first ball stayed on the floor as the gathering point, and is only removed now.
        firstBall.SendMessage("remove");

        if (isClear)
        {
            gameWin();
        }
        else
        {
            // Walking each column bottom-up moves every brick at most one row per turn. A brick
            // that just moved to ii+1 is not visited again, because the loop continues upward.
            for (int i = 0; i < gridX; i++)
            {
                for (int ii = 13; ii >= 0; ii--)
                {

                    if (Vars.bricksArr[i, ii] != null)
                    {
                        // Types 22 and 26 get setOpen every turn, whether or not they move.
                        if (Vars.bricksArr[i, ii].type == 22 || Vars.bricksArr[i, ii].type == 26)
                            Vars.bricksArr[i, ii].setOpen();
                        // isUsed bricks are destroyed and their cell cleared, which frees the
                        // space for the bricks above.
                        if (Vars.bricksArr[i, ii].isUsed)
                        {
                            removeItem(Vars.bricksArr[i, ii].gameObject);
                            Vars.bricksArr[i, ii] = null;
                        }
                        else if (Vars.bricksArr[i, ii + 1] == null)
                        {
                            // Types 24 to 26 keep their cell and never move down.
                            if (Vars.bricksArr[i, ii].type == 24 || Vars.bricksArr[i, ii].type == 25 || Vars.bricksArr[i, ii].type == 26)
                                continue;
                            // A brick moving from row 10 to row 11 is one row from the losing row,
                            // so the danger warning is shown.
                            if (Vars.bricksArr[i, ii].y == 10)
                                dangerCheck = true;

                            Vars.bricksArr[i, ii].move();

                            // The grid cell and the brick's own y are both updated, so removeBrick
                            // later clears the right cell.
                            Vars.bricksArr[i, ii + 1] = Vars.bricksArr[i, ii];
                            Vars.bricksArr[i, ii + 1].y += 1;
                            Vars.bricksArr[i, ii] = null;

                            // A brick reaching row 12 ends the round as a loss and notifies the
                            // peer.
                            if (Vars.bricksArr[i, ii + 1].y == 12)
                            {
                                gameLose();
                            }

                        }
                    }
                }
            }
        }
        // The warning was hidden at the top of resetShot, so it stays on only while some brick
        // moved from row 10 this turn.
        if (dangerCheck)
        {
            danger.SetActive(true);
        }

        // Add-ball objects collected this turn move to the new launch point. They are skipped once
        // the board is cleared.
        for (int i = 0; i < addBallList.Count; i++)
        {
            if (!isClear)
                addBallList[i].SendMessage("getMove", ballPos.transform.localPosition);
        }

        // Invoke follows scaled time, so multiplying by Time.timeScale keeps the pause at about
        // 0.5 real seconds at any game speed.
        Invoke("moveBricks", 0.5f * Time.timeScale);

        System.GC.Collect();
    }

    /// <summary>
    /// Reopens shooting, then either lowers startLine and feeds in the next level row or, when no
    /// rows remain above, just recolors the board.
    /// </summary>
    void moveBricks()
    {
        isShot = false;

        if (startLine > 0)
        {
            startLine -= 1;
            makeMoreBlock();
        }
        else
        {
            checkColor();
        }
    }

    /// <summary>
    /// Counts one returned ball. The first one becomes the gathering point, and the counter label
    /// is placed at its x; later balls are sent to it. Once every launched ball is back and the
    /// volley coroutine has finished, resetShot is scheduled.
    /// </summary>
    public void removeBall(GameObject ballObj)
    {
        removeBallCount++;

        // The returned ball leaves ballList, so callBall only calls home balls still in flight.
        ballList.Remove(ballObj.GetComponent<BallScript>());

        if (firstBall == null)
        {
            resetBallCount.enabled = true;
            resetBallCount.transform.localPosition = new Vector3(ballObj.transform.localPosition.x, resetBallCount.transform.localPosition.y, 0);
            firstBall = ballObj;
        }
        else
        {
            ballObj.GetComponent<BallScript>().move(firstBall.transform.localPosition);
        }

        resetBallCount.text = "x   " + removeBallCount;
        // Compares with the number actually launched, so a volley cut short by callBall still
        // ends. For example, if 30 balls were launched, the 30th return schedules resetShot. The
        // earlier CancelInvoke keeps at most one pending.
        if (removeBallCount == isShotCount && c == null)
        {
            CancelInvoke("resetShot");
            Invoke("resetShot", 0.3f * Time.timeScale);
        }
    }

    /// <summary>
    /// Places the ball at the gathering point, or at the launch point if no ball has landed yet,
    /// then counts it as returned.
    /// </summary>
    public void inHole(GameObject ballObj)
    {
        if (firstBall == null)
            ballObj.transform.localPosition = ballPos.transform.localPosition;
        else
            ballObj.transform.localPosition = firstBall.transform.localPosition;
        removeBall(ballObj);
    }

    /// <summary>
    /// Clears a brick's grid cell, counts it, spawns the pop effect, destroys it, and reports the
    /// new total to the peer.
    /// </summary>
    public void removeBrick(GameObject obj)
    {
        BRICK _thisBrick = obj.GetComponent<BRICK>();


        // Checking the cell first means a brick is counted once, even if removal is requested for
        // it again.
        if (Vars.bricksArr[_thisBrick.x, _thisBrick.y] != null)
        {
            Vars.bricksArr[_thisBrick.x, _thisBrick.y] = null;

            totalRemoveBlockCount++;
            // The effect prefab is chosen by the current color theme index.
            GameObject effect = NGUITools.AddChild(gamePanel, popEffect[Vars.colorNum]);
            effect.transform.localPosition = obj.transform.localPosition;


            brickArr.Remove(obj);
            Destroy(obj);

            // isClear is only acted on in resetShot at the end of the turn, so the win waits for
            // the balls to return.
            if (totalRemoveBlockCount == totalBlockCount)
                isClear = true;

            info_me2.transform.Find("count").GetComponent<UILabel>().text = totalRemoveBlockCount + "/" + totalBlockCount;


            // Sends the running total rather than a delta, for example "REMOVE$17", so the peer
            // can simply overwrite its copy.
            string str = "REMOVE" + "$" + totalRemoveBlockCount;
            sendMessage(str);
        }
    }


    /// <summary>
    /// Replaces the peer's count with the received value. A payload that is not a non-negative
    /// whole number is ignored.
    /// </summary>
    void reveiceRemoveBlock(string str)
    {
        int count;
        if (!int.TryParse(str, out count) || count < 0)
            return;
        totalYouRemoveBlockCount = count;
        info_you2.transform.Find("count").GetComponent<UILabel>().text = totalYouRemoveBlockCount + "/" + totalBlockCount;
    }
    /// <summary>
    /// Called by resetShot for bricks flagged isUsed; their grid cell is cleared there.
    /// </summary>
    public void removeItem(GameObject obj)
    {
        Destroy(obj);
    }
    /// <summary>
    /// Works only while a volley is in flight. It takes the free use or 100 coins, stops launching
    /// the remaining balls, and calls every flying ball back to the gathering point, or to the
    /// launch x at floor height if none has landed yet.
    /// </summary>
    public void callBall()
    {
        if (!isShot)
            return;
        // Using the free call switches the button to the 100-coin price, and disables it right
        // away if the player has fewer than 100 coins.
        if (callBallFree > 0)
        {
            callBallFree = 0;
            callballPriceTxt.text = "100";
            callballPriceTxt.transform.localPosition = new Vector3(20, -60, 0);
            callballPriceImg.enabled = true;
            if (Vars.coin < 100)
            {
                callBallBtn.GetComponent<BoxCollider>().enabled = false;
                callBallBtn.GetComponent<UISprite>().color = Color.gray;
                notEnouge.SetActive(true);
            }
            SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM", "MULTI", "CALL BALL FREE", 1);
        }
        else if (Vars.coin >= 100)
        {
            // The new balance is saved at once. For example, 250 coins leaves 150 and the button
            // stays on; 120 leaves 20 and the button is disabled.
            Vars.coin -= 100;
            PlayerPrefs.SetInt("coin", Vars.coin);
            if (Vars.coin < 100)
            {
                callBallBtn.GetComponent<BoxCollider>().enabled = false;
                callBallBtn.GetComponent<UISprite>().color = Color.gray;
                notEnouge.SetActive(true);
            }
            SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM", "MULTI", "CALL BALL", 1);
            Singleton<LoadVars>.Instance.useCoin();
        }
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"), 1.0f);
        // Stopping the coroutine leaves c null, so removeBall can end the turn once the balls
        // already launched return.
        if (c != null)
        {
            StopCoroutine(c);
            c = null;
        }
        for (int i = 0; i < ballList.Count; i++)
        {
            if (firstBall != null)
                ballList[i].callHome(firstBall.transform.localPosition);
            else
                ballList[i].callHome(new Vector3(ballPos.transform.localPosition.x, -496, 0));
        }
        // Moves the button straight back to y -876, the position btnShow starts from.
        callBallBtn.transform.localPosition = new Vector3(0, -876, 0);
    }
    /// <summary>
    /// Spawns an add-ball object where obj is. It is kept in addBallList so resetShot can move it
    /// to the next launch point.
    /// </summary>
    public void addBall(GameObject obj)
    {
        GameObject ob = NGUITools.AddChild(gamePanel, addBallPrefab);
        ob.transform.localPosition = obj.transform.localPosition;
        addBallList.Add(ob);
    }
    /// <summary>
    /// Adds one ball to the next volley and updates the label.
    /// </summary>
    public void ballAdd()
    {
        curBallCount += 1;
        ballCountTxt.text = "x   " + curBallCount.ToString();
    }
    /// <summary>
    /// Hits every brick in grid row y for 1 damage.
    /// </summary>
    public void Lazer_V(int y)
    {
        for (int i = 0; i < gridX; i++)
        {
            if (Vars.bricksArr[i, y] != null)
                Vars.bricksArr[i, y].remove(1);
        }
    }

    /// <summary>
    /// Hits every brick in grid column x for 1 damage.
    /// </summary>
    public void Lazer_H(int x)
    {
        for (int i = 0; i < gridY; i++)
        {
            if (Vars.bricksArr[x, i] != null)
                Vars.bricksArr[x, i].remove(1);
        }
    }
    /// <summary>
    /// Collects the bricks around cell (x, y), clipped at the left, right and top edges, and then
    /// hits each for 1 damage. In middle columns the cell itself is included. In the first and last
    /// columns only the neighbors are included.
    /// </summary>
    public void bomb(int x, int y)
    {
        List<BRICK> removeAr = new List<BRICK>();


        // The null checks rely on UnityEngine.Object converting to false when the reference is
        // empty.
        if (x == 0)
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x + 1, y])
                    removeAr.Add(Vars.bricksArr[x + 1, y]);
                if (Vars.bricksArr[x + 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y + 1]);
            }
            else
            {

                if (Vars.bricksArr[x, y - 1])
                    removeAr.Add(Vars.bricksArr[x, y - 1]);
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x + 1, y - 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y - 1]);
                if (Vars.bricksArr[x + 1, y])
                    removeAr.Add(Vars.bricksArr[x + 1, y]);
                if (Vars.bricksArr[x + 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y + 1]);
            }

        }
        else if (x == gridX - 1)
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x - 1, y])
                    removeAr.Add(Vars.bricksArr[x - 1, y]);
                if (Vars.bricksArr[x - 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y + 1]);
            }
            else
            {

                if (Vars.bricksArr[x, y - 1])
                    removeAr.Add(Vars.bricksArr[x, y - 1]);
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x - 1, y - 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y - 1]);
                if (Vars.bricksArr[x - 1, y])
                    removeAr.Add(Vars.bricksArr[x - 1, y]);
                if (Vars.bricksArr[x - 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y + 1]);
            }
        }
        else
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x - 1, y])
                    removeAr.Add(Vars.bricksArr[x - 1, y]);
                if (Vars.bricksArr[x - 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y + 1]);
                if (Vars.bricksArr[x, y])
                    removeAr.Add(Vars.bricksArr[x, y]);
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x + 1, y])
                    removeAr.Add(Vars.bricksArr[x + 1, y]);
                if (Vars.bricksArr[x + 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y + 1]);
            }
            else
            {
                if (Vars.bricksArr[x - 1, y - 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y - 1]);
                if (Vars.bricksArr[x - 1, y])
                    removeAr.Add(Vars.bricksArr[x - 1, y]);
                if (Vars.bricksArr[x - 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x - 1, y + 1]);
                if (Vars.bricksArr[x, y - 1])
                    removeAr.Add(Vars.bricksArr[x, y - 1]);
                if (Vars.bricksArr[x, y])
                    removeAr.Add(Vars.bricksArr[x, y]);
                if (Vars.bricksArr[x, y + 1])
                    removeAr.Add(Vars.bricksArr[x, y + 1]);
                if (Vars.bricksArr[x + 1, y - 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y - 1]);
                if (Vars.bricksArr[x + 1, y])
                    removeAr.Add(Vars.bricksArr[x + 1, y]);
                if (Vars.bricksArr[x + 1, y + 1])
                    removeAr.Add(Vars.bricksArr[x + 1, y + 1]);
            }


        }


        // Damage is applied only after the collection is complete, so removals during the loop do
        // not change which cells are hit.
        for (int i = 0; i < removeAr.Count; i++)
        {
            removeAr[i].remove(1);
        }


    }


    /// <summary>
    /// Replaces any running position tween with a new one that slides the button 316 units down
    /// over 0.3 seconds.
    /// </summary>
    void btnHide(GameObject btn)
    {
        if (btn.GetComponent<TweenPosition>())
        {
            Destroy(btn.GetComponent<TweenPosition>());
        }
        TweenPosition tp = btn.AddComponent<TweenPosition>();
        tp.from = btn.transform.localPosition;
        tp.to = btn.transform.localPosition + new Vector3(0, -316, 0);
        tp.duration = 0.3f;
        tp.enabled = true;
    }
    /// <summary>
    /// Snaps the button to y -876, then slides it 316 units up to y -560 over 0.3 seconds.
    /// </summary>
    void btnShow(GameObject btn)
    {
        btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -876, 0);
        if (btn.GetComponent<TweenPosition>())
        {
            Destroy(btn.GetComponent<TweenPosition>());
        }
        TweenPosition tp = btn.AddComponent<TweenPosition>();
        tp.from = btn.transform.localPosition;
        tp.to = btn.transform.localPosition + new Vector3(0, 316, 0);
        tp.duration = 0.3f;
        tp.enabled = true;
    }



    /// <summary>
    /// Tells the peer "END$LOSE" before showing the local loss. The peer treats that message as its
    /// own win.
    /// </summary>
    void gameLose()
    {
        string str = "END" + "$" + "LOSE";
        sendMessage(str);
        gameOver();
    }

    /// <summary>
    /// Shows a loss once: the gameEnd check makes later calls return early. The two numbers are
    /// reset so a rematch draws a new stage.
    /// </summary>
    void gameOver()
    {
        if (gameEnd)
            return;

        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_win"), 1.0f);

        // Restores normal speed so the result panel's timing is not affected by the game's time
        // scale.
        Time.timeScale = 1;




        gameEnd = true;

        gameResultTxt.text = "RESULT";
        winLoseTxt.text = "LOSE";
        Invoke("showResultPanel", 0.5f);
        myNum = 0;
        youNum = 0;
    }

    /// <summary>
    /// Tells the peer "END$WIN" before showing the local win. The peer treats that message as its
    /// own loss.
    /// </summary>
    void gameWin()
    {
        string str = "END" + "$" + "WIN";
        sendMessage(str);
        stageClear();
    }
    /// <summary>
    /// Shows a win once, guarded by gameEnd. It hides the launch point, blocks shots through
    /// isShot, and adds a multiplayer point that is saved right away.
    /// </summary>
    void stageClear()
    {
        if (gameEnd)
            return;
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_win"), 1.0f);

        gameResultTxt.text = "RESULT";
        winLoseTxt.text = "WIN";
        gameEnd = true;
        ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);
        isShot = true;
        showResultPanel();
        Vars.multiPoint++;
        PlayerPrefs.SetInt("multiPoint", Vars.multiPoint);

        myNum = 0;
        youNum = 0;
    }
    void showResultPanel()
    {
        resultPanel.SetActive(true);
    }

    /// <summary>
    /// Reverses the peer's result: a peer win becomes a local loss, and a peer loss becomes a local
    /// win.
    /// </summary>
    void receiveGameEnd(string result)
    {
        Vars.pause = true;
        if (result.Contains("WIN"))
        {
            gameOver();
        }
        else if (result.Contains("LOSE"))
        {
            stageClear();
        }
    }
    /// <summary>
    /// Shows a draw once, guarded by gameEnd, and resets the numbers for a rematch. Unlike a win,
    /// it awards no point.
    /// </summary>
    void drawGame()
    {
        if (gameEnd)
            return;

        Vars.pause = true;

        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_win"), 1.0f);

        gameResultTxt.text = "RESULT";
        winLoseTxt.text = "DRAW";
        gameEnd = true;
        ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);
        isShot = true;
        showResultPanel();

        myNum = 0;
        youNum = 0;
    }


    /// <summary>
    /// Counts the timer down by frame time and updates the gauge. When time runs out, it compares
    /// cleared counts: 30 against 25 is a win, 25 against 30 a loss, and a tie a draw.
    /// </summary>
    void timeCheck()
    {

        gameTime -= Time.deltaTime;
        timeGauge.fillAmount = gameTime / 120.0f;
        // Update stops calling this once gameTime is at or below 0, so the result is decided once.
        if (gameTime <= 0)
        {
            Vars.pause = true;
            if (totalRemoveBlockCount > totalYouRemoveBlockCount)
            {
                stageClear();
            }
            else if (totalRemoveBlockCount < totalYouRemoveBlockCount)
            {
                gameOver();
            }
            else
            {
                drawGame();
            }
        }
    }
    /// <summary>
    /// Sends "REPLAY$1" and disables the button. If the peer's request has already arrived, the
    /// board is torn down and the profile exchange restarts a second later.
    /// </summary>
    void replay()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        replayBtn.GetComponent<BoxCollider>().enabled = false;
        replayBtn.GetComponent<UISprite>().alpha = 0.5f;
        string str = "REPLAY" + "$" + 1;
        sendMessage(str);
        isSendReceive = true;
        // Whichever side holds both the sent and received flags restarts. Both flags are cleared
        // again in gameInit.
        if (isReplayReceive)
        {
            // A turn still finishing from the last round must not run on the destroyed board.
            CancelInvoke();
            foreach (Transform ob in gamePanel.transform)
            {
                Destroy(ob.gameObject);
            }
            resultPanel.SetActive(false);
            connectPanel.SetActive(true);
            // The numbers were reset at the round's end, so sendMyInfo draws a new one and a new
            // stage is chosen.
            Invoke("sendMyInfo", 1.0f);


        }
    }

    /// <summary>
    /// Shows the peer's rematch request. If this side already sent its own, it restarts the same
    /// way replay does.
    /// </summary>
    void receiveReplay()
    {
        replayImg.enabled = true;


        isReplayReceive = true;
        if (isSendReceive)
        {
            // A turn still finishing from the last round must not run on the destroyed board.
            CancelInvoke();
            foreach (Transform ob in gamePanel.transform)
            {
                Destroy(ob.gameObject);
            }
            resultPanel.SetActive(false);
            connectPanel.SetActive(true);
            Invoke("sendMyInfo", 1.0f);


        }
    }

    /// <summary>
    /// Disables rematch and shows "PEER  LEFT". If the round was still running, it counts as a win.
    /// </summary>
    void peerLeft()
    {
        Vars.pause = true;


        replayBtn.GetComponent<BoxCollider>().enabled = false;
        replayBtn.GetComponent<UISprite>().alpha = 0.5f;
        gameResultTxt.text = "PEER  LEFT";
        if (gameEnd)
            return;
        stageClear();
    }

    /// <summary>
    /// Handles a peer disconnect the same way as a peer leaving.
    /// </summary>
    void peersDisconnected()
    {
        Vars.pause = true;
        replayBtn.GetComponent<BoxCollider>().enabled = false;
        replayBtn.GetComponent<UISprite>().alpha = 0.5f;
        gameResultTxt.text = "PEER  LEFT";
        if (gameEnd)
            return;
        stageClear();
    }


    /// <summary>
    /// Plays the click, then pauses 0.1 seconds later.
    /// </summary>
    void pauseGame()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        // Invoke follows scaled time, so multiplying by Time.timeScale makes the delay about 0.1
        // real seconds.
        Invoke("pause", 0.1f * Time.timeScale);
    }
    void resumeGame()
    {

        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        Invoke("resume", 0.1f * Time.timeScale);
    }



    void goHome()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        Invoke("home", 0.1f * Time.timeScale);
    }



    /// <summary>
    /// Sets both the shared Vars.pause and the local isPause. The shot coroutine and Update check
    /// the local flag.
    /// </summary>
    void pause()
    {
        Singleton<AdMobManager>.Instance.bannerShow_2();
        Vars.pause = true;
        isPause = true;
        pausePanel.SetActive(true);
    }

    void resume()
    {
        Singleton<AdMobManager>.Instance.bannerShow_1();
        Vars.pause = false;
        isPause = false;
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// Leaves the multiplayer room before loading the title scene.
    /// </summary>
    void home()
    {
        SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.LeaveRoom();
        Singleton<AdMobManager>.Instance.ShowInterstitialAd();
        UnityEngine.SceneManagement.SceneManager.LoadScene("TITLE");
    }


    /// <summary>
    /// These events are static, so the handlers stay attached until OnDestroy removes them.
    /// </summary>
    void setRTM()
    {
        GooglePlayRTM.ActionLeftRoom += OnRoomLeft;
        GooglePlayRTM.ActionRoomCreated += OnRoomCreated;
        GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;
        GooglePlayRTM.ActionRoomUpdated += OnRoomUpdate;
        GooglePlayRTM.ActionPeerLeft += OnPeerLeft;
        GooglePlayRTM.ActionPeersDisconnected += OnPeersDisconnected;
    }

    /// <summary>
    /// Detaches from the static events so they cannot call into this object after the scene
    /// unloads.
    /// </summary>
    void OnDestroy()
    {
        GooglePlayRTM.ActionLeftRoom -= OnRoomLeft;
        GooglePlayRTM.ActionRoomCreated -= OnRoomCreated;
        GooglePlayRTM.ActionDataRecieved -= OnGCDataReceived;
        GooglePlayRTM.ActionRoomUpdated -= OnRoomUpdate;
        GooglePlayRTM.ActionPeerLeft -= OnPeerLeft;
        GooglePlayRTM.ActionPeersDisconnected -= OnPeersDisconnected;
    }


    void OnRoomLeft(GP_RTM_Result package)
    {


    }

    void OnRoomCreated(GP_GamesStatusCodes code)
    {

    }




    /// <summary>
    /// A peer leaving only counts while the room is active.
    /// </summary>
    void OnPeerLeft(string[] ids)
    {
        if (SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
            peerLeft();
    }

    void OnPeersDisconnected(string[] id)
    {
        if (SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
            peersDisconnected();
    }


    /// <summary>
    /// On the first ACTIVE status it sends the profile, which starts the resend loop, and marks the
    /// room active. AUTO_MATCHING sets isFindMatch, and any non-active status clears isActive so a
    /// later activation sends again.
    /// </summary>
    void OnRoomUpdate(GP_RTM_Room room)
    {

        if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
        {
            if (isActive)
                return;
            sendMyInfo();
            isFindMatch = false;
            isActive = true;
        }
        else
        {
            if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING)
                isFindMatch = true;
            isActive = false;
        }

    }



    /// <summary>
    /// Public wrapper around SendData.
    /// </summary>
    public void sendMessage(string str)
    {
        SendData(str);
    }

    void SendData(string str)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] buffer = encoding.GetBytes(str);

        // Messages are UTF-8 text sent to every peer as reliable packages.
        SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.SendDataToAll(buffer, GP_RTM_PackageType.RELIABLE);
    }

    /// <summary>
    /// Decodes the package as UTF-8 and drops it unless the room is active. It routes by keyword in
    /// the order USER, REMOVE, END, REPLAY. The checks use Contains, so the first keyword found
    /// anywhere in the text wins.
    /// </summary>
    void OnGCDataReceived(GP_RTM_Network_Package package)
    {

        UTF8Encoding encoding = new UTF8Encoding();
        string str = encoding.GetString(package.buffer);

        if (SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance.currentRoom.status != GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
            return;

        if (str.Contains("USER"))
        {
            // Splits on '$' and passes on only the second part, so "REMOVE$17" yields "17".
            // Anything after a second '$' is dropped.
            string[] arr = str.Split("$"[0]);
            if (arr.Length < 2)
                return;
            setYouInfo(arr[1]);
        }
        else if (str.Contains("REMOVE"))
        {
            string[] arr = str.Split("$"[0]);
            if (arr.Length < 2)
                return;
            reveiceRemoveBlock(arr[1]);
        }
        else if (str.Contains("END"))
        {
            string[] arr = str.Split("$"[0]);
            if (arr.Length < 2)
                return;
            receiveGameEnd(arr[1]);
        }
        else if (str.Contains("REPLAY"))
        {
            string[] arr = str.Split("$"[0]);
            receiveReplay();
        }
    }

}
