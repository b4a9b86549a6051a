using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OneShotManager : MonoBehaviour
{
    int score;//점수
    int combo;//콤보

    public GameObject gamePanel;//블럭들이 만들어질 패널
    public GameObject framePanel;//배경 블럭을 넣어둠
    public GameObject uipanel;
    public GameObject ballPrefab;//볼 프리팹
    public GameObject speedUp;//볼 발사 속도 증가
    public GameObject resultPanel;//결과판
    public GameObject pausePanel;//일지정지
    public GameObject shopPanel;//상점
    public GameObject bg;

    public GameObject brick_rect;//사각 블럭
    public GameObject brick_tri_1;//삼격 블럭
    public GameObject brick_tri_2;//삼격 블럭
    public GameObject brick_tri_3;//삼격 블럭
    public GameObject brick_tri_4;//삼격 블럭
    public GameObject brick_item;//아이템
    public GameObject brick_obj;//충돌 오브젝트

    public GameObject scoreEff;//점수줌 생성물
    public GameObject addBallPrefab;//볼 추가 프리팹
    public UILabel ballCountTxt;//볼 카운트
    public UILabel scoreTxt;//점수
    public UILabel resetBallCount;//리셋될 볼 카운트

    public GameObject[] popEffect;
    public GameObject item_hpDown;
    public GameObject item_addBall;
    public GameObject item_powerUp;
    public GameObject callBallBtn;

    int mapNum;//현재 맵 번호
    GameObject makeBrick;//블럭생성 할 변수
    BRICK _makeBrick;
    int startLine;//시작라인
    int makeType;//블럭 형태
    int makeHp;//블럭 목숨

    //볼 쏠때 사용할 변수
    public GameObject point;//화살표 방향 정할 포인트
    public GameObject ballPos;//볼 시작포인트 볼이 모이는 지점
    public GuideLine guide;//가이드 라인
    float shotAngle;//볼 쏠때 기준 각도
    int shotTime;//볼 쏠때 속도를 위해 사용됨
    float px;//터치한 x좌표
    float py;//터치한 y 좌표
    bool isShot;//볼 쏘는 동안 체크
    Coroutine c;//볼 주기적으로 생성함
    int shotBallCount;//볼 쏠 갯수
    int isShotCount;//볼 쏘고 갯수

    public float fixedShotAngle;

    private void Awake()
    {
        if (Vars.screenWid == 0)
        {
            Singleton<LoadVars>.Instance.Init();
        }

        Application.targetFrameRate = 60;

        Vars.gameManager = null;
        Vars.oneShotManager = this.GetComponent<OneShotManager>();
        Vars.classicManager = null;
        Vars.multiManager = null;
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

        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendView("ONE SHOT");

    }

    // Use this for initialization
    void Start()
    {
        Singleton<ObjectPool>.Instance.init();
        setDay();
        loadStage();
        setItem();

        uipanel.transform.Find("titleTxt").GetComponent<UILabel>().text = "";
        uipanel.transform.Find("titleTxt (1)").GetComponent<UILabel>().text = "百球模式";


        resultPanel.GetComponentsInChildren<UILabel>()[1].text = "最佳";
        resultPanel.transform.Find("curScoreTxt (1)").GetComponent<UILabel>().text = "游戏结束";


    }

    void loadStage()
    {
        mapNum = 1000 + Random.Range(1, 8);
        Singleton<Levels>.Instance.Load(mapNum);
    }

    void gameInit()
    {

        resultPanel.SetActive(false);
        pausePanel.SetActive(false);
        shopPanel.SetActive(false);
        isPause = false;
        Vars.pause = false;
        if (c != null)
        {
            StopCoroutine(c);
        }

        ballPos.transform.localPosition = new Vector2(0, -496);
        firstBall = null;
        gameEnd = false;
        isShot = false;
        guide.checkHide();

        combo = 0;
        score = 0;
        scoreTxt.text = score.ToString();
        makeStage();

        Vars.power = 1;
        item_powerUp.GetComponent<UISprite>().color = Color.white;
        ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
        item_addBall.GetComponent<UISprite>().color = Color.white;

        item_powerUp.transform.localPosition = new Vector3(200, -576, 0);
        item_hpDown.transform.localPosition = new Vector3(-200, -576, 0);
        item_addBall.transform.localPosition = new Vector3(0, -576, 0);
        callBallBtn.transform.localPosition = new Vector3(0, -876, 0);
    }

    int gridX = 11;//블럭들이 생성되는 x 위치 
    int gridY = 14;//블럭들이 생성되는 y 위치
    List<GameObject> brickArr = new List<GameObject>();//블럭 배열

    float startX = -325;//시작 지점 x좌표
    float startY = 310;//시작 지점 y좌표

    int curBallCount = 50;//현재 볼 갯수

    void makeStage()//시작시 한줄 생성
    {
        CancelInvoke();
        resetBallCount.enabled = false;

        Time.timeScale = Vars.startTimeScale;
        curBallCount = 100;
        brickArr = new List<GameObject>();
        Vars.bricksArr = new BRICK[gridX, gridY];
        //블럭들 초기화 
        for (int i = 0; i < gridX; i++)
        {
            for (int j = 0; j < gridY; j++)
            {
                Vars.bricksArr[i, j] = null;
            }
        }


        foreach (Transform child in gamePanel.transform)
        {
            Destroy(child.gameObject);
        }

        ballCountTxt.text = "x" + curBallCount;

        startLine = Singleton<Levels>.Instance.startLine;//맨위에 선이 만들어질 라인 위치

        for (int i = 0; i < gridX; i++)
        {
            for (int j = 0; j < Singleton<Levels>.Instance.showLine; j++)
            {
                if (Singleton<Levels>.Instance.cubes[i, startLine + j] > 0)
                {
                    makeType = Singleton<Levels>.Instance.cubes[i, startLine + j] / 1000;//블럭 형태 결정 1-9999
                    makeHp = Singleton<Levels>.Instance.cubes[i, startLine + j] % 1000;//블럭 목숨 결정

                    if (makeType == 1)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_rect);
                    }
                    else if (makeType == 2)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_1);

                    }
                    else if (makeType == 3)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_2);
                    }
                    else if (makeType == 4)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_3);
                    }
                    else if (makeType == 5)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_tri_4);
                    }
                    else if (makeType > 10 && makeType < 20)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_item);
                    }
                    else if (makeType > 20 && makeType < 30)
                    {
                        makeBrick = NGUITools.AddChild(gamePanel, brick_obj);
                    }

                    makeBrick.transform.localPosition = new Vector2(startX + i * 65, startY - j * 65);
                    makeBrick.name = "BRICK_" + i + "," + j;

                    _makeBrick = makeBrick.GetComponent<BRICK>();
                    _makeBrick.setHp(makeHp);
                    _makeBrick.setItem(makeType);
                    _makeBrick.x = i;
                    _makeBrick.y = j;
                    Vars.bricksArr[i, j] = makeBrick.GetComponent<BRICK>();

                    if (!(makeType == 11 || makeType == 12 || makeType == 13 || makeType == 14 || makeType == 15 || makeType == 25))
                    {
                        brickArr.Add(makeBrick);
                    }
                }
            }
        }

        checkColor();

        System.GC.Collect();
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameSet"), 1.0f);

    }


    void checkColor()
    {
        ColorManager.startNum = 0;
        ColorManager.endNum = 0;
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            for (int i = 0; i < gridX; i++)
            {
                for (int j = 0; j < gridY; j++)
                {
                    if (Vars.bricksArr[i, j] != null)
                    {
                        int tempHp = (Vars.bricksArr[i, j].hp) / 3;
                        if (tempHp < 3)
                        {
                            tempHp = 3;
                        }
                        Vars.bricksArr[i, j].hp -= tempHp;
                        Vars.bricksArr[i, j].hpTxt.text = Vars.bricksArr[i, j].hp.ToString();
                        Vars.bricksArr[i, j].setColor();

                        //체력검사
                        if (Vars.bricksArr[i, j].hp <= 0)
                        {
                            removeBrick(Vars.bricksArr[i, j].gameObject);
                        }
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPuchase)
            {
                return;
            }

            if (isShop)
            {
                closeShop();
            }
            else if (gameEnd)
            {
                home();
            }
            else if (isPause)
            {
                resume();
            }
            else
            {
                pause();
            }
        }


        if (gameEnd)
        {
            return;
        }

        if (isShop)
        {
            return;
        }

        if (isPuchase)
        {
            return;
        }

        if (isPause)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            f.x = Input.mousePosition.x;
            f.y = Input.mousePosition.y;
            touchMove(f);
            touchEnd(f);
        }

        if (Input.GetMouseButton(0))
        {
            f.x = Input.mousePosition.x;
            f.y = Input.mousePosition.y;
            touchMove(f);
        }
    }

    Vector2 f = new Vector2(0, 0);// 라인 이동시 posotion값을 둘수 없어서 임시로 위치값을 둠

    void touchMove(Vector2 f)
    {

        if (Vars.screenWid > 1)
        {
            px = (f.x - Screen.width / 2) * (720f / Screen.width);
        }
        else
        {
            px = (f.x - Screen.width / 2) * (720f * Vars.screenWid / Screen.width);
        }

        py = (f.y - Screen.height / 2) * (1280f / Screen.height);

        point.transform.localPosition = new Vector2(px, py);


        if (!isShot)//볼이 발사되고 있지 않다면
        {

            if (point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)//y값이 볼보다 높지않다면 실행하지 않음
            {
                shotAngle = Mathf.Rad2Deg * Mathf.Atan2((py - ballPos.transform.localPosition.y), (px - ballPos.transform.localPosition.x));//볼이 위치부터 포인트까지의 각도릉 구함
                shotAngle = Mathf.Clamp(shotAngle, 7, 173);
                if (fixedShotAngle != 0)
                {
                    shotAngle = fixedShotAngle;
                }
                guide.checkShow();
                guide.setAngle(shotAngle, ballPos.transform.localPosition.x);
            }
        }
    }

    void touchEnd(Vector2 f)
    {
        py = (f.y - Screen.height / 2) * (1280f / Screen.height);
        if (point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)//y값이 볼보다 높지않다면 실행하지 않음
        {
            Debug.Log(shotAngle);
            shotBall();
        }
    }


    void shotBall()
    {

        if (isShot)
        {
            return;
        }
        isShot = true;
        guide.checkHide();

        c = StartCoroutine(shot());
    }

    //여기서부터 볼 쏘는 코드

    GameObject makeBall;//생성할 볼

    List<BallScript> ballList = new List<BallScript>();
    List<GameObject> addBallList = new List<GameObject>();
    IEnumerator shot()
    {

        btnHide(item_powerUp);
        btnHide(item_hpDown);
        btnHide(item_addBall);
        combo = 0;
        isShotCount = 0;
        shotBallCount = curBallCount;
        removeBallCount = 0;
        ballList = new List<BallScript>();
        addBallList = new List<GameObject>();
        firstBall = null;

        for (int i = 0; i < shotBallCount; i++)
        {
            while (isPause)
            {
                yield return new WaitForSeconds(0.01f);
            }

            makeBall = Singleton<ObjectPool>.Instance.popBall();
            makeBall.name = "BALL_" + i;
            makeBall.transform.localPosition = ballPos.transform.localPosition;
            makeBall.GetComponent<BallScript>().setVelocity(shotAngle);
            ballList.Add(makeBall.GetComponent<BallScript>());
            ballCountTxt.text = "x" + (curBallCount - (i + 1)).ToString();

            if (Vars.power == 2)
            {
                makeBall.GetComponent<UISprite>().color = Color.red;
            }
            else
            {
                makeBall.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
            }

            if (i == 5)
            {
                btnShow(callBallBtn);
            }

            isShotCount++;
            yield return new WaitForSeconds(Vars.timeStep);
        }

        //공 다 나가면
        ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);//바닥볼 위치 이동
        speedUpTime = 0;
        Invoke("showSpeedUp", 2 * Time.timeScale);
        c = null;
        makeBall = null;
    }

    int speedUpTime;

    void showSpeedUp()
    {
        if (speedUpTime == 2)
        {
            return;
        }
        #region show speedUp
        speedUp.GetComponent<UISprite>().enabled = true;
        speedUp.GetComponent<Animation>().Play("SpeedUp");
        #endregion
        speedUpTime++;
        if (speedUpTime == 1)
        {
            Time.timeScale = Vars.firstSpeedUpTimeScale;
            Invoke("showSpeedUp", (4 * Time.timeScale));
        }
        else if (speedUpTime == 2)
        {
            Time.timeScale = Vars.secondSpeedUpTimeScale;
        }

    }

    int removeBallCount;//다시돌아온 볼 갯수
    public void removeBall(GameObject ballObj)
    {
        removeBallCount++;
        ballList.Remove(ballObj.GetComponent<BallScript>());

        if (firstBall == null)//첫번째 입구에 들어간 공인지 아닌지 검사
        {
            resetBallCount.enabled = true;
            resetBallCount.transform.localPosition = new Vector3(ballObj.transform.localPosition.x, resetBallCount.transform.localPosition.y, 0);
            setBallPos(ballObj);
        }
        else
        {
            ballObj.GetComponent<BallScript>().move(firstBall.transform.localPosition);
        }

        resetBallCount.text = "x " + removeBallCount;
        if (removeBallCount == isShotCount)//마지막으로 들어간 공때 실행
        {
            if (c == null)
            {
                CancelInvoke();
                gameOver();
            }
        }
    }

    public void inHole(GameObject ballObj)
    {
        if (firstBall == null)//첫번째 입구에 들어간 공인지 아닌지 검사
        {
            ballObj.transform.localPosition = ballPos.transform.localPosition;
        }
        else
        {
            ballObj.transform.localPosition = firstBall.transform.localPosition;
        }
        removeBall(ballObj);
    }

    GameObject firstBall;

    void setBallPos(GameObject obj)
    {
        firstBall = obj;
    }




    BRICK makeRemoveBrick;
    GameObject scoreObj;//점수텍스트
    GameObject breakimg;

    public void removeBrick(GameObject obj)
    {
        makeRemoveBrick = obj.GetComponent<BRICK>();
        Vars.bricksArr[makeRemoveBrick.x, makeRemoveBrick.y] = null;
        makeRemoveBrick = null;

        breakimg = NGUITools.AddChild(gamePanel, popEffect[Vars.colorNum]);
        breakimg.transform.localPosition = obj.transform.localPosition;

        brickArr.Remove(obj);
        Destroy(obj);
        combo += 10;
        score += combo;
        scoreTxt.text = score.ToString();

        #region  score effect
        //점수 텍스트 움직이는 효과

        scoreObj = NGUITools.AddChild(gamePanel, scoreEff);
        scoreObj.transform.localPosition = obj.transform.localPosition;
        scoreObj.SendMessage("setScore", combo);
        #endregion
    }

    public void removeItem(GameObject obj)
    {
        Destroy(obj);
    }

    public void callBall()
    {
        if (!isShot)
        {
            return;
        }
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"), 1.0f);
        if (c != null)
        {
            StopCoroutine(c);
            c = null;
        }

        for (int i = 0; i < ballList.Count; i++)
        {
            if (firstBall != null)
            {
                ballList[i].callHome(firstBall.transform.localPosition);
            }
            else
            {
                ballList[i].callHome(new Vector3(ballPos.transform.localPosition.x, -496, 0));
            }
        }

    }

    public void addBall(GameObject obj)
    {
        GameObject makeObj = NGUITools.AddChild(gamePanel, addBallPrefab);
        makeObj.transform.localPosition = obj.transform.localPosition;
        addBallList.Add(makeObj);
    }

    public void ballAdd()
    {
        curBallCount++;
        ballCountTxt.text = "x" + curBallCount;
    }

    #region 폭탄
    List<BRICK> bombArr = new List<BRICK>();
    public void Lazer_V(int y)
    {
        for (int i = 0; i < gridX; i++)
        {
            if (Vars.bricksArr[i, y] != null)
            {
                Vars.bricksArr[i, y].remove(1);
            }
        }
    }

    public void Lazer_H(int x)
    {
        for (int i = 0; i < gridY; i++)
        {
            if (Vars.bricksArr[x, i] != null)
            {
                Vars.bricksArr[x, i].remove(1);
            }
        }
    }

    public void bomb(int x, int y)
    {
        bombArr.Clear();

        if (x == 0)
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x + 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y]);
                }

                if (Vars.bricksArr[x + 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y + 1]);
                }
            }
            else
            {
                if (Vars.bricksArr[x, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y - 1]);
                }

                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x + 1, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y - 1]);
                }

                if (Vars.bricksArr[x + 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y]);
                }

                if (Vars.bricksArr[x + 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y + 1]);
                }
            }
        }
        else if (x == 10)
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x - 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y]);
                }

                if (Vars.bricksArr[x - 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y + 1]);
                }
            }
            else
            {
                if (Vars.bricksArr[x, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y - 1]);
                }

                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x - 1, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y - 1]);
                }

                if (Vars.bricksArr[x - 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y]);
                }

                if (Vars.bricksArr[x - 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y + 1]);
                }
            }


        }
        else
        {
            if (y == 0)
            {
                if (Vars.bricksArr[x - 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y]);
                }

                if (Vars.bricksArr[x - 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y + 1]);
                }

                if (Vars.bricksArr[x, y])
                {
                    bombArr.Add(Vars.bricksArr[x, y]);
                }

                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x + 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y]);
                }

                if (Vars.bricksArr[x + 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y + 1]);
                }
            }
            else
            {
                if (Vars.bricksArr[x - 1, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y - 1]);
                }

                if (Vars.bricksArr[x - 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y]);
                }

                if (Vars.bricksArr[x - 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x - 1, y + 1]);
                }

                if (Vars.bricksArr[x, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y - 1]);
                }

                if (Vars.bricksArr[x, y])
                {
                    bombArr.Add(Vars.bricksArr[x, y]);
                }

                if (Vars.bricksArr[x, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x, y + 1]);
                }

                if (Vars.bricksArr[x + 1, y - 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y - 1]);
                }

                if (Vars.bricksArr[x + 1, y])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y]);
                }

                if (Vars.bricksArr[x + 1, y + 1])
                {
                    bombArr.Add(Vars.bricksArr[x + 1, y + 1]);
                }
            }
        }
        for (int i = 0; i < bombArr.Count; i++)
        {
            bombArr[i].remove(1);
        }
        #endregion

    }

    void powerUp(GameObject obj)
    {
        if (isShot)
        {
            return;
        }
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        if (isPowerUp)
        {
            return;
        }
        if (Vars.powerUp > 0)
        {
            Vars.powerUp -= 1;
            PlayerPrefs.SetInt("powerUp", Vars.powerUp);
            setItem();
        }
        else
        {
            if (Vars.coin < 100)
            {
                shopInit();
                return;
            }
            else
            {
                Vars.coin -= 100;
                PlayerPrefs.SetInt("coin", Vars.coin);
            }
        }

        isPowerUp = true;
        Vars.power = 2;
        obj.GetComponent<UISprite>().color = Color.gray;
        ballPos.GetComponent<UISprite>().color = Color.red;
        itemEffect.color = Color.red;
        itemEffect.GetComponent<Animation>().Play("addBall");

        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "ONE SHOT", "POWER UP", 1);
    }

    bool isPowerUp;

    void hpDown()
    {
        if (isShot)
        {
            return;
        }
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        if (Vars.hpDown > 0)
        {
            Vars.hpDown -= 1;
            PlayerPrefs.SetInt("hpDown", Vars.hpDown);
            setItem();
        }
        else
        {
            if (Vars.coin < 100)
            {
                shopInit();
                return;
            }
            else
            {
                Vars.coin -= 100;
                PlayerPrefs.SetInt("coin", Vars.coin);
            }
        }


        gamePanel.GetComponent<Animation>().Play("hpDown");

        int arrCount = brickArr.Count;

        List<GameObject> removeList = new List<GameObject>();
        for (int i = 0; i < arrCount; i++)
        {
            int tempHp = ((brickArr[i].GetComponent<BRICK>().hp) / 3);
            if (tempHp < 3)
            {
                tempHp = 3;
            }
            brickArr[i].GetComponent<BRICK>().hp -= tempHp;
            brickArr[i].GetComponent<BRICK>().hpTxt.text = brickArr[i].GetComponent<BRICK>().hp.ToString();
            brickArr[i].GetComponent<BRICK>().setColor();

            if (brickArr[i].GetComponent<BRICK>().hp <= 0)
            {
                removeList.Add(brickArr[i]);
            }
        }

        foreach (GameObject temp in removeList)
        {
            removeBrick(temp);
        }
        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "ONE SHOT", "HP DOWN", 1);
    }

    void add30(GameObject obj)
    {
        if (isShot)
        {
            return;
        }
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        if (isAdd30)
        {
            return;
        }
        if (Vars.addBall > 0)
        {
            Vars.addBall -= 1;
            PlayerPrefs.SetInt("addBall", Vars.addBall);
            setItem();
        }
        else
        {
            if (Vars.coin < 100)
            {
                shopInit();
                return;
            }
            else
            {
                Vars.coin -= 100;
                PlayerPrefs.SetInt("coin", Vars.coin);
            }
        }

        isAdd30 = true;
        curBallCount += 30;
        ballCountTxt.text = "x" + curBallCount;
        obj.GetComponent<UISprite>().color = Color.gray;
        itemEffect.color = Color.white;
        itemEffect.GetComponent<Animation>().Play("addBall");
        SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "ONE SHOT", "PLUS BALL", 1);
    }

    bool isAdd30;
    void btnHide(GameObject btn)
    {
        btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -576, 0);

        if (btn.GetComponent<TweenPosition>())
        {
            Destroy(btn.GetComponent<TweenPosition>());
        }

        TweenPosition tweenPos = btn.AddComponent<TweenPosition>();
        tweenPos.from = btn.transform.localPosition;
        tweenPos.to = btn.transform.localPosition + new Vector3(0, -300, 0);
        tweenPos.duration = 0.3f;
        tweenPos.enabled = true;
    }

    void btnShow(GameObject btn)
    {
        btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -876, 0);

        if (btn.GetComponent<TweenPosition>())
        {
            Destroy(btn.GetComponent<TweenPosition>());
        }

        TweenPosition tweenPos = btn.AddComponent<TweenPosition>();
        tweenPos.from = btn.transform.localPosition;
        tweenPos.to = btn.transform.localPosition + new Vector3(0, 300, 0);
        tweenPos.duration = 0.3f;
        tweenPos.enabled = true;
    }

    public UILabel bestTxt;//최고 점수
    public UILabel curTxt;//현재 점수

    void gameOver()
    {
#if(UNITY_ANDROID)
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
            jc.CallStatic("SceneNum", "S_FAIL_" + "ONESHOT");
        }
#endif

        Time.timeScale = 1;
        if (Vars.oneShotBest < score)
        {
            Vars.oneShotBest = score;
            PlayerPrefs.SetInt("oneShotBest", Vars.oneShotBest);
        }

        bestTxt.text = Vars.oneShotBest.ToString();
        curTxt.text = score.ToString();
        gameEnd = true;
        Invoke("showResultPanel", 1 * Time.timeScale);
    }

    void showResultPanel()
    {
        Singleton<AdMobManager>.Instance.bannerShow_2();
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameOver"), 1.0f);
        resultPanel.SetActive(true);
    }
    void replay()//리플레이
    {
        Singleton<AdMobManager>.Instance.ShowInterstitialAd();
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        Invoke("loadStage", 0.5f);

    }

    void pauseGame()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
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

    void pause()//멈춤
    {
        if (gameEnd)
        {
            return;
        }

        if (isShop)
        {
            return;
        }

        Singleton<AdMobManager>.Instance.bannerShow_2();

        Vars.pause = true;
        isPause = true;
        pausePanel.SetActive(true);

    }

    void resume()//멈춤 재개
    {
        Singleton<AdMobManager>.Instance.bannerShow_1();
        Vars.pause = false;
        isPause = false;
        pausePanel.SetActive(false);
    }

    void home()//홈으로 나가기
    {
		Singleton<AdMobManager>.Instance.ShowInterstitialAd();
        UnityEngine.SceneManagement.SceneManager.LoadScene("TITLE");
    }


    bool isPause;//게임이 멈췄는지 아닌지 체크
    bool gameEnd;//게임이 잘 끝났는지 체크

    #region day night
    //주간 야간 결정할 이미지
    public UISprite dayImg;

    void changeDay()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        Vars.colorNum++;
        if (Vars.colorNum == ColorManager.minColor.Length)
        {
            Vars.colorNum = 0;
        }
        PlayerPrefs.SetInt("colorNum", Vars.colorNum);

        setDay();
        ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
        for (int i = 0; i < ballList.Count; i++)
        {
            ballList[i].GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
        }

    }

    void setDay()
    {
        dayImg.color = ColorManager.bgColor[Vars.colorNum];
    }
    #endregion

    /// <summary>
    /// //여기서부터 상점 코드ㅏ
    /// </summary>
    bool isShop;//상점 열려있는지 확인
    bool isPuchase;//결제 중

    #region shop
    public GameObject coinPanel;
    public GameObject packPanel;
    public GameObject shopResultPanel;
    public UISprite coinBtn;
    public UISprite packBtn;
    public UILabel resultTxt;
    public UILabel shopCoinTxt;
    public UITexture itemEffect;

    int shopType = 1;
    void setItem()
    {
        item_hpDown.GetComponentsInChildren<UILabel>()[1].text = "全屏炸弹";
        item_addBall.GetComponentsInChildren<UILabel>()[1].text = "增加小虫";
        item_powerUp.GetComponentsInChildren<UILabel>()[1].text = "能量提升";

        if (Vars.hpDown > 0)
        {
            item_hpDown.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
            item_hpDown.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.hpDown;
            item_hpDown.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0, -29, 0);
        }
        else
        {
            item_hpDown.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
            item_hpDown.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
            item_hpDown.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15, -29, 0);
        }

        if (Vars.addBall > 0)
        {
            item_addBall.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
            item_addBall.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.addBall;
            item_addBall.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0, -29, 0);
        }
        else
        {
            item_addBall.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
            item_addBall.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
            item_addBall.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15, -29, 0);
        }

        if (Vars.powerUp > 0)
        {
            item_powerUp.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
            item_powerUp.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.powerUp;
            item_powerUp.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0, -29, 0);
        }
        else
        {
            item_powerUp.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
            item_powerUp.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
            item_powerUp.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15, -29, 0);
        }
    }

    void shopInit()
    {
#if (UNITY_ANDROID)
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
            jc.CallStatic("ShowMsg");
        }
#endif
    }

    void setCoin()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        if (shopType == 1)
        {
            return;
        }
        shopType = 1;

        shopInit();
    }

    void setPack()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        if (shopType == 2)
        {
            return;
        }
        shopType = 2;

        shopInit();
    }

    void closeShop()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        isShop = false;
        shopPanel.SetActive(false);
    }

    int buyIdx;
    void buyCoin(GameObject obj)
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
        buyIdx = int.Parse(obj.name.Substring(7, 1));
        isPuchase = true;

#if (UNITY_ANDROID)
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
            jc.CallStatic("doBuyPro", buyIdx + "-2");
        }
#endif
    }

    public void puchaseComplete()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
        int giveCoin = 0;
        switch (buyIdx)
        {
            case 1://3300
                giveCoin = 300;
                break;

            case 2://6600
                giveCoin = 550;
                break;

            case 3://13200
                giveCoin = 1150;
                break;

            case 4://39600
                giveCoin = 3600;
                break;

            case 5://75000
                giveCoin = 6250;
                break;

            case 6://165000
                giveCoin = 15000;
                break;
            case 7://120000
                giveCoin= 500;
                break;
            case 8://480000
                giveCoin= 2000;
                break;
        }

        Vars.coin += giveCoin;
        PlayerPrefs.SetInt("coin", Vars.coin);
        checkCoin();

        if (buyIdx == 7)
        {
            Vars.addBall += 3;
            Vars.hpDown += 3;
            Vars.powerUp += 3;
            PlayerPrefs.SetInt("hpDown", Vars.hpDown);
            PlayerPrefs.SetInt("powerUp", Vars.powerUp);
            PlayerPrefs.SetInt("addBall", Vars.addBall);
            setItem();
        }
        else if (buyIdx == 8)
        {
            Vars.addBall += 15;
            Vars.hpDown += 15;
            Vars.powerUp += 15;
            PlayerPrefs.SetInt("hpDown", Vars.hpDown);
            PlayerPrefs.SetInt("powerUp", Vars.powerUp);
            PlayerPrefs.SetInt("addBall", Vars.addBall);
            setItem();
        }
    }

    void puchaseFailed()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
        shopResultPanel.SetActive(true);
        resultTxt.text = "PUCHASE" + "\n" + "FAILED!!" + "\n\n" + "TRY AGAIN";
        Invoke("closeResult", 2);
    }

    void puchaseCancel()
    {
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
        shopResultPanel.SetActive(true);
        resultTxt.text = "PUCHASE" + "\n" + "CANCEL!!";
        Invoke("closeResult", 2);
    }

    void closeResult()
    {
        shopResultPanel.SetActive(false);
        isPuchase = false;
        buyIdx = 0;
    }

    void checkCoin()
    {
        shopCoinTxt.text = Vars.coin.ToString();
    }

    public void puchaseCallBack(string str)
    {
        string[] values = str.Split('-');
        int idx = System.Convert.ToInt32(values[0]);
        bool isTest = System.Convert.ToInt32(values[1]) != 0;
        Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
        Debug.Log(idx + "  " + "puchaseComplete");
        int giveCoin = 0;
        switch (idx)
        {
            case 7://120000
                giveCoin= 1200;
                break;
            case 8://480000
                giveCoin= 2800;
                break;
        }

        Vars.coin += giveCoin;
        PlayerPrefs.SetInt("coin", Vars.coin);
        if (isTest == false)
        {
            checkCoin();
        }
    }
    #endregion

}
