/*
 * Runs the endless brick-shooting mode on a fixed grid. Each turn the player drags to aim and
 * releases to fire a stream of balls. Once every fired ball has been counted back through
 * removeBall, resetShot shifts the bricks down one row, and moveBricks then adds a new top row.
 * The grid lives in the static Vars.bricksArr (gridX by gridY BRICK cells), while brickArr holds
 * only the bricks that count toward clearing and toward the hp-down item. Items, continuing after
 * game over, undo and coin purchases keep their counts in PlayerPrefs, and the flags isShot,
 * isPause, isShop, isPuchase and gameEnd gate input in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

public class ClassicManager : MonoBehaviour
{
	/// <summary>
	/// The grid has 11 columns and 14 rows. startX/startY give the local position of cell (0,0),
	/// and cells are 65 units apart, so column 10 sits at x = -325 + 650 = 325 and row 3 at y = 310
	/// - 195 = 115.
	/// </summary>
	int gridX = 11;
	int gridY = 14;
	float startX = -325;
	float startY = 310;
	/// <summary>
	/// The current row number. It sets the base hp of newly generated bricks and picks the
	/// difficulty band in makeLine, and moveBricks raises it by one each turn.
	/// </summary>
	int startLine = 1;
	/// <summary>
	/// When nonzero, this replaces the aimed angle in touchMove, so every shot uses this fixed
	/// direction in degrees.
	/// </summary>
	public float fixedShotAngle = 0;

	Vector2 f = new Vector2(0, 0);
	/// <summary>
	/// combo restarts at 0 when each shot starts and grows by 10 per destroyed brick. score adds
	/// the current combo each time.
	/// </summary>
	int score = 0, combo = 0;

	public GameObject gamePanel, framePanel, bg, uipanel, ballPrefab, speedUp, resultPanel, pausePanel, shopPanel, danger;
	public GameObject brick_rect, brick_tri_1, brick_tri_2, brick_tri_3, brick_tri_4, brick_item, brick_obj, scoreEff, addBallPrefab;
	public UILabel ballCountTxt, scoreTxt, resetBallCount;
	public GameObject[] popEffect;
	public GameObject item_hpDown, item_addBall, item_powerUp, undoBtn, callBallBtn;
	int curBallCount = 1;
	/// <summary>
	/// One entry per column for the next row, encoded as type * 1000 + hp. A value of 0 means an
	/// empty cell.
	/// </summary>
	private List<int> numArr = new List<int>();
	/// <summary>
	/// Holds only bricks of types other than 11-15 and 25. gameContinue treats an empty list as a
	/// cleared stage, and hpDown damages only these.
	/// </summary>
	private List<GameObject> brickArr = new List<GameObject>();
	/// <summary>
	/// Balls fired in the current shot that have not yet come back. removeBall drops each one as it
	/// returns, so callBall and undo act only on balls still in play.
	/// </summary>
	private List<BallScript> ballList = new List<BallScript>();
	private int makeCount = 0;
	private GameObject makeBrick;
	private BRICK _makeBrick;
	int makeType, makeHp;
	/// <summary>
	/// The launch position captured when a shot starts, so undo can put the launcher back where it
	/// was.
	/// </summary>
	Vector3 makeBallPos = new Vector3(0, 0, 0);
	public GameObject point;
	public GameObject ballPos;
	private List<GameObject> addBallList = new List<GameObject>();
	public GuideLine guide;
	private float shotAngle;
	float px, py;
	/// <summary>
	/// True from the moment of firing until moveBricks, undo or gameContinue clears it. While true,
	/// touchMove stops aiming and the item buttons do nothing, while undo requires it.
	/// </summary>
	bool isShot = false;

	void Awake()
	{
		// A screenWid of 0 means the shared variables were never loaded, for example when this
		// scene is opened directly.
		if (Vars.screenWid == 0) { Singleton<LoadVars>.Instance.Init(); }
		Application.targetFrameRate = 60;
		Vars.gameManager = null; Vars.oneShotManager = null; Vars.classicManager = this.GetComponent<ClassicManager>(); Vars.multiManager = null;
		bg.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
		// When screenWid is above 1, only the x axis is stretched. Otherwise the panels are scaled
		// uniformly, which touchMove mirrors when it converts touch coordinates.
		if (Vars.screenWid > 1) {
			gamePanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
			framePanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
			uipanel.transform.localScale = new Vector3(Vars.screenWid, 1, 1);
		}
		else {
			gamePanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
			framePanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
			uipanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1);
		}

		Singleton<AndroidGoogleAnalytics>.Instance.SendView("CLASSIC");

		// On Android the native activity is told the current scene name. Other platforms skip
		// this.
		if (Application.platform == RuntimePlatform.Android) {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity")) {
				jc.CallStatic("SceneNum", new object[] { "S_MAIN" });
			}
		}
	}

	void Start()
	{
		// The ball pool must be initialised before shot() pops balls from it.
		Singleton<ObjectPool>.Instance.init();
		setDay();
		loadStage();
		setItem();
		uipanel.transform.Find("stageTxt").GetComponent<UILabel>().text = "无尽模式";

		// The indexes into GetComponentsInChildren depend on the child order in the prefab
		// hierarchy.
		result_fail.GetComponentsInChildren<UILabel>()[1].text = "最佳";
		result_continue.GetComponentsInChildren<UILabel>()[1].text = "删除三行";
		result_fail.GetComponentsInChildren<UISprite>()[4].gameObject.SetActive(false);
		result_continue.GetComponentsInChildren<UISprite>()[2].gameObject.SetActive(false);
	}

	void loadStage()
	{
		gameInit();
	}

	/// <summary>
	/// Builds the next row into numArr. At startLine 45 (band above 30), each cell has a 1-in-5
	/// chance of hp 45 * 20 / 10 = 90, encoded 1090, and otherwise gets 1045. At startLine 30 or
	/// below every cell gets hp equal to startLine.
	/// </summary>
	void makeLine()
	{
		numArr = new List<int>();

		for (int i = 0; i < gridX; i++)
		{
			if (startLine > 100) {
				if (UnityEngine.Random.Range(0, 2) == 0)
					numArr.Add(1000 + (startLine * 20 / 10));
				else
					numArr.Add(1000 + startLine);
			}
			else if (startLine > 60) {
				if (UnityEngine.Random.Range(0, 3) == 0)
					numArr.Add(1000 + (startLine * 20 / 10));
				else
					numArr.Add(1000 + startLine);
			}
			else if (startLine > 30) {
				if (UnityEngine.Random.Range(0, 5) == 0)
					numArr.Add(1000 + (startLine * 20 / 10));
				else
					numArr.Add(1000 + startLine);
			}else
				numArr.Add(1000 + startLine);
		}

		bool isOne = false;

		int make1000 = UnityEngine.Random.Range(4, 7);
		if (startLine > 100)
			make1000 = UnityEngine.Random.Range(2, 4);
		else if (startLine > 60)
			make1000 = UnityEngine.Random.Range(2, 5);
		else if (startLine > 30)
			make1000 = UnityEngine.Random.Range(3, 6);

		for (int i = 0; i < make1000; i++)
		{
			// The first pass always places one type-11 item (11000) in a random column.
			if (!isOne)
			{
				isOne = true;
				numArr[UnityEngine.Random.Range(0, numArr.Count)] = 11000;
			}
			else
			{
				// Later passes pick a random column not already holding an item (value below
				// 10000). A kind of 0-3 places item types 12-15, and 4-9 empties the cell, so each
				// later pass empties the cell with a 60% chance.
				int kind = UnityEngine.Random.Range(0, 10);
				int r = UnityEngine.Random.Range(0, numArr.Count);

				if (numArr[r] < 10000) {
					if (kind == 0)
						numArr[r] = 12000;
					else if (kind == 1)
						numArr[r] = 13000;
					else if (kind == 2)
						numArr[r] = 14000;
					else if (kind == 3)
						numArr[r] = 15000;
					else
						numArr[r] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Starts a fresh run. makeLine must run before makeMoreBlock, which reads numArr, and
	/// makeStage must run before makeMoreBlock because it destroys every child of gamePanel and
	/// reallocates the grid.
	/// </summary>
	void gameInit()
	{
		startLine = 1;

		makeLine();

		resultPanel.SetActive(false);
		pausePanel.SetActive(false);
		shopPanel.SetActive(false);
		danger.SetActive(false);

		continueTime = 0;
		gameOverCoinTxt.text = Vars.coin.ToString();

		isPause = false;
		Vars.pause = false;
		isClear = false;

		// Stops a firing coroutine left over from the previous run so no more balls are launched.
		if (c != null)
			StopCoroutine(c);

		ballPos.transform.localPosition = new Vector2(0, -496);
		firstBall = null;
		gameEnd = false;
		isShot = false;
		guide.checkHide();
		combo = 0;
		score = 0;
		scoreTxt.text = score.ToString();

		makeStage();
		makeMoreBlock();

		Vars.power = 1;
		item_powerUp.GetComponent<UISprite>().color = Color.white;
		ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];

		item_addBall.GetComponent<UISprite>().color = Color.white;

		item_powerUp.transform.localPosition = new Vector3(200, -576, 0);
		item_hpDown.transform.localPosition = new Vector3(-200, -576, 0);
		item_addBall.transform.localPosition = new Vector3(0, -576, 0);

		callBallBtn.transform.localPosition = new Vector3(0, -876, 0);
		undoBtn.transform.localPosition = new Vector3(284, -876, 0);
	}

	/// <summary>
	/// Counts plays in Vars.playTime, which nextStage uses to decide between an interstitial and a
	/// banner. It then wipes the panel and the grid and resets the ball count to 1.
	/// </summary>
	void makeStage()
	{
		Vars.playTime++;
		foreach (Transform child in gamePanel.transform)
			Destroy(child.gameObject);

		// Cancels any pending resetShot, moveBricks or showSpeedUp calls from the previous run.
		CancelInvoke();

		resetBallCount.enabled = false;
		Time.timeScale = Vars.startTimeScale;
		curBallCount = 1;
		brickArr = new List<GameObject>();
		Vars.bricksArr = new BRICK[gridX, gridY];
		for (int i = 0; i < gridX; i++)
		{
			for (int j = 0; j < gridY; j++)
				Vars.bricksArr[i, j] = null;
		}
		ballCountTxt.text = "x   " + curBallCount.ToString();
		GC.Collect();

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameSet"), 1.0f);
	}

	/// <summary>
	/// Decodes numArr into row 0. For example, 1045 gives type 1 (rectangle) with hp 45, and 13000
	/// gives item type 13 with hp 0. Zero entries are skipped. The inner loop runs only for j = 0,
	/// so new bricks always enter at the top row.
	/// </summary>
	void makeMoreBlock()
	{
		for (int i = 0; i < gridX; i++)
		{
			for (int j = 0; j < 1; j++)
			{
				if (numArr[i] > 0)
				{
					makeType = numArr[i] / 1000;
					makeHp = (numArr[i] % 1000);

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

					// For example, column 4 is placed at (-325 + 260, 310) = (-65, 310).
					makeBrick.transform.localPosition = new Vector2(startX + (i * 65), startY - (j * 65));
					makeBrick.name = "BRICK_" + i + "," + j;
					_makeBrick = makeBrick.GetComponent<BRICK>();
					_makeBrick.setHp(makeHp);
					_makeBrick.setItem(makeType);
					_makeBrick.x = i;
					_makeBrick.y = j;
					Vars.bricksArr[i, j] = _makeBrick;

					// Item types 11-15 and type 25 stay in the grid but are kept out of brickArr,
					// so they neither block a clear nor take hpDown damage.
					if (makeType != 11 && makeType != 12 && makeType != 13 && makeType != 14 && makeType != 15 && makeType != 25)
						brickArr.Add(makeBrick);

					_makeBrick.brickAnim.Play("BRICK_IN");
					makeBrick = null;
					_makeBrick = null;
				}
			}
		}

		checkColor();
	}

	void checkColor()
	{
		ColorManager.startNum = 0;
		ColorManager.endNum = 0;
	}

	/// <summary>
	/// The continue countdown runs only while the shop is closed. The Escape key then works in
	/// priority order: an ongoing purchase ignores it, an open shop closes, a finished game either
	/// closes the continue offer or goes home, and otherwise pause toggles.
	/// </summary>
	private void Update()
	{
		if (continueTimer > 0 && !isShop)
		{
			continueTimer -= Time.deltaTime;
			checkContinueGuage();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (isPuchase)
				return;

			if (isShop) {
				closeShop();
			}
			else if (gameEnd)
			{
				if (continueTimer > 0)
					continueClose();
				else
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
			return;
		if (isShop)
			return;
		if (isPuchase)
			return;
		if (isPause)
			return;

		// On release, touchMove runs first so the angle and point reflect the final finger
		// position before touchEnd decides whether to fire.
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

	/// <summary>
	/// Maps screen pixels to the 720 x 1280 UI space. On a 1080 x 1920 screen, a touch at (540,
	/// 1920) gives px = 0 and py = (1920 - 960) * 1280 / 1920 = 640. When screenWid is 1 or below,
	/// the x factor is scaled by screenWid to match the uniform panel scaling from Awake.
	/// </summary>
	void touchMove(Vector2 f)
	{
		if (Vars.screenWid > 1)
			px = (f.x - (Screen.width / 2)) * (720f / Screen.width);
		else
			px = (f.x - (Screen.width / 2)) * (720f * Vars.screenWid / Screen.width);
		py = ((f.y - (Screen.height / 2)) * (1280f / Screen.height));
		point.transform.localPosition = new Vector2(px, py);

		if (!isShot) {
			// Aiming counts only between the launcher and y = 370. With the ball at (0, -496), a
			// point at (100, -396) gives atan2(100, 100) = 45 degrees. The clamp to 7-173 keeps
			// shots from running almost flat.
			if (point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)
			{
				shotAngle = Mathf.Rad2Deg * Mathf.Atan2(py - ballPos.transform.localPosition.y, px - ballPos.transform.localPosition.x);
				shotAngle = Mathf.Clamp(shotAngle, 7, 173);
				if (fixedShotAngle != 0)
					shotAngle = fixedShotAngle;

				guide.checkShow();
				guide.setAngle(shotAngle, ballPos.transform.localPosition.x);
			}
		}
	}

	/// <summary>
	/// Fires only if the last point from touchMove is inside the same band, so releasing below the
	/// launcher or above the field cancels the shot. The py recomputed here is not used by the
	/// check.
	/// </summary>
	void touchEnd(Vector2 f)
	{
		py = ((f.y - (Screen.height / 2)) * (1280f / Screen.height));
		if (point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)
		{
			shotBall();
		}
	}

	void shotBall()
	{
		// Ensures only one firing coroutine runs per turn.
		if (isShot)
			return;

		isShot = true;
		guide.checkHide();
		c = StartCoroutine(shot());
	}

	Coroutine c;
	/// <summary>
	/// shotBallCount is the number of balls to fire this shot. isShotCount is how many have
	/// actually launched, and removeBall compares returns against it.
	/// </summary>
	int shotBallCount, isShotCount;

	/// <summary>
	/// Fires one pooled ball every Vars.timeStep seconds, waiting while paused. The undo snapshot
	/// is taken before any ball moves. The counter label counts down, so with 5 balls it shows 2
	/// after the third launch.
	/// </summary>
	IEnumerator shot()
	{
		callBallBtn.GetComponent<BoxCollider>().enabled = true;
		btnHide(item_powerUp);
		btnHide(item_hpDown);
		btnHide(item_addBall);
		btnShow(callBallBtn);
		btnShow(undoBtn);

		combo = 0;

		isShotCount = 0;
		shotBallCount = curBallCount;
		makeUndoData();
		removeBallCount = 0;

		ballList = new List<BallScript>();
		addBallList = new List<GameObject>();
		firstBall = null;
		makeBallPos = ballPos.transform.localPosition;

		for (int i = 0; i < shotBallCount; i++)
		{
			while (isPause) {
				yield return new WaitForSeconds(0.01f);
			}

			makeBall = Singleton<ObjectPool>.Instance.popBall();

			makeBall.name = "BALL_" + i;
			makeBall.transform.localPosition = ballPos.transform.localPosition;
			makeBall.GetComponent<BallScript>().setVelocity(shotAngle);
			ballList.Add(makeBall.GetComponent<BallScript>());
			ballCountTxt.text = "x   " + (curBallCount - (i + 1)).ToString();

			if (Vars.power == 2)
				makeBall.GetComponent<UISprite>().color = Color.red;
			else
				makeBall.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];

			isShotCount++;
			yield return new WaitForSeconds(Vars.timeStep);
		}

		// Hides the launcher off-screen. Setting c to null afterwards tells removeBall that
		// launching has finished and the turn may end once all balls are back.
		ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);
		speedUpTime = 0;
		Invoke("showSpeedUp", 3.0f * Time.timeScale);
		c = null;
		makeBall = null;
	}

	int speedUpTime;
	/// <summary>
	/// Runs in two stages. The first call, 3 seconds after firing ends, switches to
	/// firstSpeedUpTimeScale and schedules a second call 4 seconds later, which switches to
	/// secondSpeedUpTimeScale. After that speedUpTime is 2 and further calls do nothing.
	/// CancelInvoke in removeBall, resetShot and undo stops the chain.
	/// </summary>
	void showSpeedUp()
	{
		if (speedUpTime == 2)
			return;

		speedUp.GetComponent<UISprite>().enabled = true;
		speedUp.GetComponent<Animation>().Play("SpeedUp");
		speedUpTime++;
		if (speedUpTime == 1)
		{
			Time.timeScale = Vars.firstSpeedUpTimeScale;
			Invoke("showSpeedUp", 4 * Time.timeScale);
		}
		else if (speedUpTime == 2)
		{
			Time.timeScale = Vars.secondSpeedUpTimeScale;
		}
	}

	/// <summary>
	/// Ends a turn and reverts one-turn items: power-up returns power to 1, and add30 takes back
	/// the 30 balls it granted. The launcher moves to the x of firstBall, which is always set here
	/// because resetShot is scheduled only by removeBall after it assigns firstBall.
	/// </summary>
	void resetShot()
	{
		Time.timeScale = Vars.startTimeScale;

		if (!isClear)
		{
			btnShow(item_powerUp);
			btnShow(item_hpDown);
			btnShow(item_addBall);
		}
		btnHide(callBallBtn);
		btnHide(undoBtn);

		if (isPowerUp)
		{
			isPowerUp = false;
			Vars.power = 1;
			item_powerUp.GetComponent<UISprite>().color = Color.white;
			ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
		}

		if (isAdd30)
		{
			isAdd30 = false;
			curBallCount -= 30;
			item_addBall.GetComponent<UISprite>().color = Color.white;
		}

		Vars.power = 1;

		CancelInvoke();

		resetBallCount.enabled = false;
		ballPos.transform.localPosition = new Vector2(firstBall.transform.localPosition.x, -496);
		ballCountTxt.text = "x   " + curBallCount.ToString();
		bool isDanger = false;
		danger.SetActive(false);
		firstBall.SendMessage("remove");

		if (isClear)
		{
			StartCoroutine(stageClear());
		}
		else
		{
			// Each column is scanned from the bottom row up, so a brick can drop into the cell
			// just vacated by the brick below it in the same pass.
			for (int i = 0; i < gridX; i++)
			{
				for (int j = (gridY - 1); j >= 0; j--)
				{
					if (Vars.bricksArr[i, j] != null)
					{
						// Types 22 and 26 get setOpen called on them each turn whether or not they
						// move.
						if (Vars.bricksArr[i, j].type == 22 || Vars.bricksArr[i, j].type == 26)
						{
							Vars.bricksArr[i, j].setOpen();
						}

						if (Vars.bricksArr[i, j].isUsed)
						{
							removeItem(Vars.bricksArr[i, j].gameObject);
							Vars.bricksArr[i, j] = null;
						}
						else
						{
							// A brick moves down only when the cell below is empty, and types 24,
							// 25 and 26 never move. A brick leaving row 10 raises the danger
							// warning because it lands one row above the game-over row.
							if (Vars.bricksArr[i, j + 1] == null && Vars.bricksArr[i, j].type != 24 && Vars.bricksArr[i, j].type != 25 && Vars.bricksArr[i, j].type != 26) {
								if (Vars.bricksArr[i, j].y == 10)
									isDanger = true;

								Vars.bricksArr[i, j].move();
								Vars.bricksArr[i, j + 1] = Vars.bricksArr[i, j];
								Vars.bricksArr[i, j + 1].y++;
								Vars.bricksArr[i, j] = null;

								// Reaching row 12 ends the game, unless the brick is an item
								// (types 11-19), which is simply destroyed.
								if (Vars.bricksArr[i, j + 1].y == 12) {
									if (Vars.bricksArr[i, j + 1].type > 10 && Vars.bricksArr[i, j + 1].type < 20) {
										Destroy(Vars.bricksArr[i, j + 1].gameObject);
										Vars.bricksArr[i, j + 1] = null;
									}
									else {
										gameOver();
									}
								}
							}
						}
					}
				}
			}
		}

		if (isDanger)
			danger.SetActive(true);

		// Markers collected by addBall are told to move to the new launcher position.
		for (int i = 0; i < addBallList.Count; i++)
		{
			if (!isClear)
				addBallList[i].SendMessage("getMove", ballPos.transform.localPosition);
		}

		// The new row is delayed so the shift animation can run first.
		Invoke("moveBricks", 0.5f * Time.timeScale);
		GC.Collect();
	}

	/// <summary>
	/// Clears isShot here rather than in resetShot, so aiming stays blocked until the new top row
	/// has been built.
	/// </summary>
	void moveBricks()
	{
		isShot = false;
		startLine++;
		makeLine();
		makeMoreBlock();
		checkColor();
	}

	int removeBallCount;

	/// <summary>
	/// The first ball back becomes firstBall and anchors the return counter label. Every later ball
	/// is sent to its position. The turn ends only when the return count equals the launched count
	/// and the firing coroutine has finished. The pending speed-up is cancelled, and resetShot is
	/// scheduled 0.3 seconds later.
	/// </summary>
	public void removeBall(GameObject ballObj)
	{
		removeBallCount++;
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

		if (removeBallCount == isShotCount && c == null)
		{
			CancelInvoke();
			Invoke("resetShot", 0.3f * Time.timeScale);
		}
	}

	GameObject firstBall;
	/// <summary>
	/// A ball that falls into a hole is placed at the return anchor (firstBall, or the launcher if
	/// none has returned yet) and then counted as returned.
	/// </summary>
	public void inHole(GameObject ballObj)
	{
		if (firstBall == null)
		{
			ballObj.transform.localPosition = ballPos.transform.localPosition;
		}
		else
		{
			ballObj.transform.localPosition = firstBall.transform.localPosition;
		}

		removeBall(ballObj);
	}

	public UITexture itemEffect;
	bool isPowerUp = false;

	/// <summary>
	/// Clears the brick's grid cell and removes it from brickArr before destroying it. Destroy is
	/// deferred to the end of the frame, so obj.transform can still be read for the score popup.
	/// Three bricks in one shot score 10 + 20 + 30 = 60.
	/// </summary>
	public void removeBrick(GameObject obj)
	{
		BRICK _obj = obj.GetComponent<BRICK>();
		Vars.bricksArr[_obj.x, _obj.y] = null;

		NGUITools.AddChild(gamePanel, popEffect[Vars.colorNum]).transform.localPosition = obj.transform.localPosition;

		brickArr.Remove(obj);
		Destroy(obj);

		combo += 10;
		score += combo;
		scoreTxt.text = score.ToString();
		GameObject scoreEffObj = NGUITools.AddChild(gamePanel, scoreEff);
		scoreEffObj.transform.localPosition = obj.transform.localPosition;
		scoreEffObj.SendMessage("setScore", combo);
	}

	public void removeItem(GameObject obj)
	{
		Destroy(obj);
	}

	/// <summary>
	/// The button collider is disabled so it can be pressed only once per shot. Launching stops,
	/// and every ball still in play is sent to firstBall, or to the launch row below the launcher
	/// if none has returned.
	/// </summary>
	public void callBall()
	{
		callBallBtn.GetComponent<BoxCollider>().enabled = false;
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"), 1.0f);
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
	}

	/// <summary>
	/// The marker is kept in addBallList so resetShot can move it to the new launcher position.
	/// ballAdd is the separate call that actually raises the ball count.
	/// </summary>
	public void addBall(GameObject obj)
	{
		GameObject makeObj = NGUITools.AddChild(gamePanel, addBallPrefab);
		makeObj.transform.localPosition = obj.transform.localPosition;
		addBallList.Add(makeObj);
	}

	public void ballAdd()
	{
		curBallCount += 1;
		ballCountTxt.text = "x   " + curBallCount.ToString();
	}

	/// <summary>
	/// Deals 1 damage to every brick in row y across all columns.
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
	/// Deals 1 damage to every brick in column x across all rows.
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
	/// Collects the occupied cells in the 3 x 3 block around (x, y), cut off at the left or right
	/// edge and the top row, and only then applies 1 damage to each, so removals during the hits
	/// cannot change which cells are struck. The centre cell is included only when x is not an edge
	/// column. For example, (0, 0) checks 3 cells and (5, 4) checks 9. The if tests use
	/// UnityEngine.Object's bool conversion, which is false for null or destroyed objects.
	/// </summary>
	public void bomb(int x, int y)
	{
		List<BRICK> bombBricksList = new List<BRICK>();

		if (x == 0)
		{
			if (y == 0)
			{
				if (Vars.bricksArr[x, y + 1])
					bombBricksList.Add(Vars.bricksArr[x, y + 1]);

				if (Vars.bricksArr[x + 1, y])
					bombBricksList.Add(Vars.bricksArr[x + 1, y]);

				if (Vars.bricksArr[x + 1, y + 1])
					bombBricksList.Add(Vars.bricksArr[x + 1, y + 1]);
			}
			else
			{
				if (Vars.bricksArr[x, (y - 1)])
					bombBricksList.Add(Vars.bricksArr[x, (y - 1)]);

				if (Vars.bricksArr[x, (y + 1)])
					bombBricksList.Add(Vars.bricksArr[x, (y + 1)]);

				if (Vars.bricksArr[(x + 1), (y - 1)])
					bombBricksList.Add(Vars.bricksArr[(x + 1), (y - 1)]);

				if (Vars.bricksArr[(x + 1), y])
					bombBricksList.Add(Vars.bricksArr[(x + 1), y]);

				if (Vars.bricksArr[(x + 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x + 1), (y + 1)]);
			}
		}
		else if (x == (gridX - 1))
		{
			if (y == 0)
			{
				if (Vars.bricksArr[x, y + 1])
					bombBricksList.Add(Vars.bricksArr[x, y + 1]);

				if (Vars.bricksArr[(x - 1), y])
					bombBricksList.Add(Vars.bricksArr[(x - 1), y]);

				if (Vars.bricksArr[(x - 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y + 1)]);
			}
			else
			{
				if (Vars.bricksArr[x, y - 1])
					bombBricksList.Add(Vars.bricksArr[x, y - 1]);

				if (Vars.bricksArr[x, y + 1])
					bombBricksList.Add(Vars.bricksArr[x, y + 1]);

				if (Vars.bricksArr[(x - 1), (y - 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y - 1)]);

				if (Vars.bricksArr[(x - 1), y])
					bombBricksList.Add(Vars.bricksArr[(x - 1), y]);

				if (Vars.bricksArr[(x - 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y + 1)]);
			}
		}
		else
		{
			if (y == 0)
			{
				if (Vars.bricksArr[(x - 1), y])
					bombBricksList.Add(Vars.bricksArr[(x - 1), y]);

				if (Vars.bricksArr[(x - 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y + 1)]);

				if (Vars.bricksArr[x, y])
					bombBricksList.Add(Vars.bricksArr[x, y]);

				if (Vars.bricksArr[x, (y + 1)])
					bombBricksList.Add(Vars.bricksArr[x, (y + 1)]);

				if (Vars.bricksArr[(x + 1), y])
					bombBricksList.Add(Vars.bricksArr[(x + 1), y]);

				if (Vars.bricksArr[(x + 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x + 1), (y + 1)]);
			}
			else
			{
				if (Vars.bricksArr[(x - 1), (y - 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y - 1)]);

				if (Vars.bricksArr[(x - 1), y])
					bombBricksList.Add(Vars.bricksArr[(x - 1), y]);

				if (Vars.bricksArr[(x - 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x - 1), (y + 1)]);

				if (Vars.bricksArr[x, (y - 1)])
					bombBricksList.Add(Vars.bricksArr[x, (y - 1)]);

				if (Vars.bricksArr[x, y])
					bombBricksList.Add(Vars.bricksArr[x, y]);

				if (Vars.bricksArr[x, (y + 1)])
					bombBricksList.Add(Vars.bricksArr[x, (y + 1)]);

				if (Vars.bricksArr[(x + 1), (y - 1)])
					bombBricksList.Add(Vars.bricksArr[(x + 1), (y - 1)]);

				if (Vars.bricksArr[(x + 1), y])
					bombBricksList.Add(Vars.bricksArr[(x + 1), y]);

				if (Vars.bricksArr[(x + 1), (y + 1)])
					bombBricksList.Add(Vars.bricksArr[(x + 1), (y + 1)]);
			}
		}

		for (int i = 0; i < bombBricksList.Count; i++)
			bombBricksList[i].remove(1);
	}

	/// <summary>
	/// Works only before a shot. It uses a stored item first, otherwise 100 coins, and opens the
	/// shop if coins are short. The click sound plays before the repeat check, so a second press in
	/// the same turn only makes a sound. Power 2 turns the fired balls red in shot(), and resetShot
	/// reverts it.
	/// </summary>
	private void powerUp(GameObject obj)
	{
		if (isShot)
			return;

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		if (isPowerUp)
			return;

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
				Singleton<LoadVars>.Instance.useCoin();
			}
		}

		isPowerUp = true;
		Vars.power = 2;
		obj.GetComponent<UISprite>().color = Color.gray;
		ballPos.GetComponent<UISprite>().color = Color.red;
		itemEffect.color = Color.red;
		itemEffect.GetComponent<Animation>().Play("addBall");


		SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "CLASSIC", "POWER UP", 1);

	}

	/// <summary>
	/// Damages every brick in brickArr by a third of its hp, with a minimum of 3. For example, hp
	/// 45 takes 15 and drops to 30, hp 7 drops to 4, and hp 2 drops to -1 and is removed. Unlike
	/// the other items there is no once-per-turn flag.
	/// </summary>
	private void hpDown()
	{
		if (isShot)
			return;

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
				Singleton<LoadVars>.Instance.useCoin();
			}
		}

		int length = brickArr.Count;
		List<GameObject> removeList = new List<GameObject>();
		for (int i = 0; i < length; i++)
		{
			int damage = brickArr[i].GetComponent<BRICK>().hp / 3;
			if (damage < 3)
				damage = 3;
			brickArr[i].GetComponent<BRICK>().hp -= damage;

			brickArr[i].GetComponent<BRICK>().hpTxt.text = brickArr[i].GetComponent<BRICK>().hp.ToString();

			brickArr[i].GetComponent<BRICK>().setColor();

			if (brickArr[i].GetComponent<BRICK>().hp <= 0)
				removeList.Add(brickArr[i]);
		}

		// Removal happens after the loop because removeBrick edits brickArr, which the loop is
		// indexing. These removals also add combo score.
		foreach (var brick in removeList)
			removeBrick(brick);

		gamePanel.GetComponent<Animation>().Play("hpDown");

		SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "CLASSIC", "HP DOWN", 1);
	}

	bool isAdd30 = false;
	/// <summary>
	/// Adds 30 balls for one turn, paid for with a stored item or 100 coins. resetShot subtracts
	/// the 30 again when the turn ends.
	/// </summary>
	private void add30(GameObject obj)
	{
		if (isShot)
			return;

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		if (isAdd30)
			return;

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
				Singleton<LoadVars>.Instance.useCoin();
			}
		}

		isAdd30 = true;
		curBallCount += 30;
		ballCountTxt.text = "x   " + curBallCount.ToString();
		obj.GetComponent<UISprite>().color = Color.gray;
		itemEffect.color = Color.white;
		itemEffect.GetComponent<Animation>().Play("addBall");

		SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("USE ITEM ", "CLASSIC", "PLUS BALL", 1);
	}

	/// <summary>
	/// Snaps the button to y -576 and tweens it 300 units down to -876 over 0.3 seconds. btnShow
	/// does the reverse. Any existing tween is removed first so two tweens cannot fight over the
	/// position.
	/// </summary>
	void btnHide(GameObject btn)
	{
		btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -576, 0);
		if (btn.GetComponent<TweenPosition>())
			Destroy(btn.GetComponent<TweenPosition>());

		TweenPosition tposition = btn.AddComponent<TweenPosition>();
		tposition.from = btn.transform.localPosition;
		tposition.to = btn.transform.localPosition + new Vector3(0, -300, 0);
		tposition.duration = 0.3f;
		tposition.enabled = true;
	}

	void btnShow(GameObject btn)
	{
		btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -876, 0);
		if (btn.GetComponent<TweenPosition>())
			Destroy(btn.GetComponent<TweenPosition>());

		TweenPosition tposition = btn.AddComponent<TweenPosition>();
		tposition.from = btn.transform.localPosition;
		tposition.to = btn.transform.localPosition + new Vector3(0, 300, 0);
		tposition.duration = 0.3f;
		tposition.enabled = true;
	}

	/// <summary>
	/// Resets the time scale, blocks input through gameEnd, and offers a continue. The cost is 50 +
	/// 50 * continueTime, so 50 the first time, 100 the second and 150 the third. The 10-second
	/// countdown runs in Update. A new best score is saved and sent to NativeManager.
	/// </summary>
	void gameOver()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity"))
			{
				jc.CallStatic("SceneNum", new object[] { "S_FAIL_CLASSIC" });
			}
		}

		Time.timeScale = 1;
		gameEnd = true;
		gameResultTxt.text = "继续游戏?";
		Invoke("showContinuePanel", 0.5f);
		result_star.SetActive(false);
		result_fail.SetActive(false);
		result_continue.SetActive(true);
		continueGauge.fillAmount = 1;
		int needGem = 50 + continueTime * 50;
		continueCostTxt.text = needGem.ToString();
		continueTimer = 10;

		if (Vars.classicBest < score) {
			Vars.classicBest = score;
			PlayerPrefs.SetInt("classicBest", Vars.classicBest);
			Singleton<NativeManager>.Instance.sendClassicScore(Vars.classicBest);
		}
		bestScoreTxt.text = Vars.classicBest.ToString();
		getScoreTxt.text = score.ToString();
	}

	void showContinuePanel()
	{
		Singleton<AdMobManager>.Instance.bannerShow_1();
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_continue"), 1.0f);
		resultPanel.SetActive(true);
	}

	/// <summary>
	/// continueTime rises only after a successful payment, so each paid continue makes the next one
	/// cost 50 more. If coins are short, the shop opens instead.
	/// </summary>
	void continueGame()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		int needGem = 50 + continueTime * 50;

		if (Vars.coin >= needGem)
		{
			Vars.coin -= needGem;
			PlayerPrefs.SetInt("coin", Vars.coin);
			checkCoin();

			continueTime++;
			StartCoroutine(gameContinue());
			SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("CONTINUE", "CLASSIC", needGem.ToString(), 1);

			Singleton<LoadVars>.Instance.useCoin();
		}
		else
		{
			shopInit();
		}
	}

	/// <summary>
	/// Shows the remaining fraction, so 4 seconds left fills the gauge to 0.4. Once time runs out,
	/// the game over becomes final.
	/// </summary>
	void checkContinueGuage()
	{
		continueGauge.fillAmount = continueTimer / 10;
		if (continueTimer <= 0)
		{
			continueClose();
		}
	}

	void closeContinuePanel()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		continueClose();
	}

	/// <summary>
	/// Zeroing continueTimer stops the countdown in Update and makes Escape go home from now on.
	/// </summary>
	void continueClose()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameOver"), 1.0f);
		continueTimer = 0;

		gameResultTxt.text = "游戏结束";
		result_star.SetActive(false);
		result_fail.SetActive(true);
		result_continue.SetActive(false);

		Singleton<AdMobManager>.Instance.bannerShow_2();
	}

	/// <summary>
	/// Clears rows 10 and below. brickArr members there are first unlinked from the grid, then
	/// anything left in those grid cells (such as items) is destroyed, and then the collected
	/// bricks pop and are destroyed. An empty brickArr triggers the clear sequence. Input is
	/// re-enabled one second later.
	/// </summary>
	IEnumerator gameContinue()
	{
		Singleton<AdMobManager>.Instance.bannerShow_1();
		continueTimer = 0;
		resultPanel.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		List<GameObject> a = new List<GameObject>();
		for (int i = 0; i < brickArr.Count; i++)
		{
			if (brickArr[i].GetComponent<BRICK>().y >= 10)
			{
				a.Add(brickArr[i]);
				BRICK _brick = brickArr[i].GetComponent<BRICK>();
				Vars.bricksArr[_brick.x, _brick.y] = null;
			}
		}

		for (int i = 0; i < gridX; i++)
		{
			for (int j = 10; j < gridY; j++)
			{
				if (Vars.bricksArr[i, j] != null)
				{
					Destroy(Vars.bricksArr[i, j].gameObject);
					Vars.bricksArr[i, j] = null;
				}
			}
		}

		for (int i = 0; i < a.Count; i++)
		{
			NGUITools.AddChild(gamePanel, popEffect[Vars.colorNum]).transform.localPosition = a[i].transform.localPosition;
			brickArr.Remove(a[i]);
			Destroy(a[i]);

			if (brickArr.Count == 0)
			{
				isClear = true;
				StartCoroutine(stageClear());
			}
		}
		danger.SetActive(false);
		yield return new WaitForSeconds(1);
		gameEnd = false;
		isShot = false;
	}

	/// <summary>
	/// Runs at double speed with the launcher hidden and isShot set, so no aiming is possible. It
	/// then shows the result panel with all three stars hidden, and finally restores normal speed
	/// and saves a new best score.
	/// </summary>
	IEnumerator stageClear(){
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_win"), 1.0f);
		gameResultTxt.text = "L   E   V   E   L      " + Vars.selectStage.ToString();
		Time.timeScale = 2;
		gameEnd = true;

		ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x, 2000);
		isShot = true;

		yield return new WaitForSeconds(0.1f * Time.timeScale);

		showResultPanel();
		result_star.SetActive(true);
		result_star.transform.Find("star_1").GetComponent<UISprite>().enabled = false;
		result_star.transform.Find("star_2").GetComponent<UISprite>().enabled = false;
		result_star.transform.Find("star_3").GetComponent<UISprite>().enabled = false;
		result_continue.SetActive(false);
		result_fail.SetActive(false);

		yield return new WaitForSeconds(0.7f);
		Time.timeScale = 1;
		if (Vars.classicBest < score)
		{
			Vars.classicBest = score;
			PlayerPrefs.SetInt("classicBest", Vars.classicBest);
		}
	}

	void showResultPanel()
	{
		Singleton<AdMobManager>.Instance.bannerShow_2();
		resultPanel.SetActive(true);
	}

	void replay()
	{
		Singleton<AdMobManager>.Instance.ShowInterstitialAd();
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		Invoke("gameInit", 0.5f);
	}

	/// <summary>
	/// Shows an interstitial once playTime reaches a threshold that drops as the stage rises: 4 up
	/// to stage 10, 3 up to 30, then 2. Below the threshold a banner is shown instead.
	/// </summary>
	void nextStage()
	{
		if (Vars.selectStage <= 10) {
			if (Vars.playTime >= 4) {
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else {
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else if (Vars.selectStage <= 30) {
			if (Vars.playTime >= 3) {
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else {
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else
		{
			if (Vars.playTime >= 2) {
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else {
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		Vars.selectStage += 1;
		Invoke("loadStage", 0.1f * Time.timeScale);
	}

	/// <summary>
	/// These button handlers play the click sound right away and run the real action 0.1 seconds
	/// later.
	/// </summary>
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

	/// <summary>
	/// Pausing is ignored once the game has ended or while the shop is open. Vars.pause is set
	/// alongside the local flag.
	/// </summary>
	void pause()
	{
		if (gameEnd)
			return;
		if (isShop)
			return;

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

	void home()
	{
		Singleton<AdMobManager>.Instance.ShowInterstitialAd();

		UnityEngine.SceneManagement.SceneManager.LoadScene("TITLE");
	}

	private bool isShop = false, isPuchase = false;
	/// <summary>
	/// Cycles the colour theme and wraps to 0 at ColorManager.minColor.Length. With a length of 3
	/// the sequence is 0, 1, 2, 0. The launcher and balls already in flight are recoloured.
	/// </summary>
	void changeDay()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		Vars.colorNum++;
		if (Vars.colorNum == ColorManager.minColor.Length)
			Vars.colorNum = 0;

		PlayerPrefs.SetInt("colorNum", Vars.colorNum);
		setDay();
		ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
		for (int i = 0; i < ballList.Count; i++)
			ballList[i].GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
	}

	void setDay()
	{
		dayImg.color = ColorManager.bgColor[Vars.colorNum];
	}

	/// <summary>
	/// For each item, a stored count hides the coin icon and shows "x" plus the count. A count of 0
	/// shows the coin price (100, or 50 for undo) shifted right by 15 to make room for the icon.
	/// </summary>
	void setItem()
	{
		item_hpDown.GetComponentsInChildren<UILabel>()[1].text = "全屏炸弹";
		item_addBall.GetComponentsInChildren<UILabel>()[1].text = "增加小虫";
		item_powerUp.GetComponentsInChildren<UILabel>()[1].text = "能量提升";
		undoBtn.GetComponentsInChildren<UILabel>()[1].text = "重发";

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

		if (Vars.undo > 0)
		{
			undoBtn.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
			undoBtn.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.undo;
			undoBtn.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0, -29, 0);
		}
		else
		{
			undoBtn.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
			undoBtn.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "50";
			undoBtn.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15, -29, 0);
		}
	}

	private int continueTime;
	private float continueTimer;
	public UILabel continueCostTxt;
	public UISprite continueGauge;

	bool gameEnd = false, isClear = false;
	public GameObject result_star, result_continue, result_fail;
	public UILabel gameResultTxt, bestScoreTxt, getScoreTxt;

	void shopOpen()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		shopInit();
	}

	bool isPause = false;
	public GameObject coinPanel, packPanel, shopResultPanel;

	private int shopType = 1;
	/// <summary>
	/// On Android this asks the native activity to show its message. On other platforms it does
	/// nothing.
	/// </summary>
	void shopInit()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity"))
			{
				jc.CallStatic("ShowMsg", new object[] { });
			}
		}
	}

	/// <summary>
	/// Pressing the tab that is already selected only plays the click sound.
	/// </summary>
	void setCoin()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		if (shopType == 1)
			return;

		shopType = 1;
		shopInit();
	}

	void setPack()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		if (shopType == 2)
			return;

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
	/// <summary>
	/// The product index is the single character at position 7 of the button's name, parsed as a
	/// digit. isPuchase blocks Escape and gameplay input until closeResult clears it.
	/// </summary>
	void buyCoin(GameObject obj)
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"), 1.0f);
		buyIdx = int.Parse(obj.name.Substring(7, 1));

		isPuchase = true;
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity"))
			{
				jc.CallStatic("doBuyPro", new object[] { buyIdx.ToString() + "-1" });
			}
		}
	}

	/// <summary>
	/// Maps buyIdx to a coin amount, and any index outside 1-8 adds 0. Packs 7 and 8 also grant 3
	/// or 15 of each of the three items.
	/// </summary>
	public void puchaseComplete()
	{

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
		int coin = 0;
		switch (buyIdx)
		{
			case 1:
				coin = 300;
				break;
			case 2:
				coin = 550;
				break;
			case 3:
				coin = 1150;
				break;
			case 4:
				coin = 3600;
				break;
			case 5:
				coin = 6250;
				break;
			case 6:
				coin = 15000;
				break;
			case 7:
				coin = 500;
				break;
			case 8:
				coin = 2000;
				break;
		}

		Vars.coin += coin;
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

	/// <summary>
	/// Shows the result message for 2 seconds. closeResult then clears the purchase lock and the
	/// pending index.
	/// </summary>
	void puchaseFailed()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
		shopResultPanel.SetActive(true);
		resultTxt.text = "PUCHASE\nFAILED!!\n\nTRY AGAIN";
		Invoke("closeResult", 2);
	}

	void puchaseCancel()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
		shopResultPanel.SetActive(true);
		resultTxt.text = "PUCHASE\nCANCEL!!";
		Invoke("closeResult", 2);
	}

	void closeResult()
	{
		shopResultPanel.SetActive(false);
		isPuchase = false;
		buyIdx = 0;
	}

	public UISprite coinBtn, packBtn, dayImg;
	public UILabel resultTxt, shopCoinTxt, gameOverCoinTxt;

	void checkCoin()
	{
		shopCoinTxt.text = Vars.coin.ToString();
		gameOverCoinTxt.text = Vars.coin.ToString();
	}

	void share()
	{

	}

	GameObject makeBall;

	/// <summary>
	/// Encodes each cell as type * 1000 + hp, for example an open type-22 brick with hp 5 becomes
	/// 23005. Opened 22 and 26 bricks are stored as 23 and 27 so the rebuilt brick keeps its opened
	/// state. Decoding with / 1000 and % 1000 recovers hp only when it is below 1000.
	/// </summary>
	void makeUndoData()
	{
		UNDO_DATA.ballCount = shotBallCount;
		UNDO_DATA.undoBrick = new int[gridX, gridY];
		for (int x = 0; x < gridX; x++)
		{
			for (int y = 0; y < gridY; y++)
			{
				if (Vars.bricksArr[x, y] != null)
				{
					int type = Vars.bricksArr[x, y].type;
					if (type == 22) {
						if (Vars.bricksArr[x, y].isOpen) {
							type = 23;
						}
					}

					if (type == 26) {
						if (Vars.bricksArr[x, y].isOpen) {
							type = 27;
						}
					}

					UNDO_DATA.undoBrick[x, y] = type * 1000 + Vars.bricksArr[x, y].hp;
				}
				else
				{
					UNDO_DATA.undoBrick[x, y] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Works only while a shot is in progress. It uses a stored undo first, otherwise 50 coins. If
	/// coins are short it pauses and opens the shop.
	/// </summary>
	void undo()
	{
		if (!isShot)
			return;

		if (Vars.undo > 0) {
			Vars.undo--;

			PlayerPrefs.SetInt("undo", Vars.undo);
			setItem();

			SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("UNDO_free", "CLASSIC", "1", 1);
		}
		else {
			if (Vars.coin < 50) {
				Vars.pause = true;
				isPause = true;
				pausePanel.SetActive(true);

				shopInit();
				return;
			}
			else {
				Vars.coin -= 50;
				PlayerPrefs.SetInt("coin", Vars.coin);
				SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("UNDO", "CLASSIC", "1", 1);

				Singleton<LoadVars>.Instance.useCoin();
			}
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"), 1.0f);
		if (c != null) {
			StopCoroutine(c);
			c = null;
		}
		// Removes the balls still in play, restores the launcher and buttons, destroys every child
		// of gamePanel, and rebuilds the grid from the snapshot taken at the start of the shot.
		// Score and combo are left as they are.
		for (int i = 0; i < ballList.Count; i++) {
			ballList[i].remove();
		}

		firstBall = null;

		Time.timeScale = Vars.startTimeScale;
		btnShow(item_powerUp);
		btnShow(item_hpDown);
		btnShow(item_addBall);
		btnHide(callBallBtn);
		btnHide(undoBtn);

		CancelInvoke();

		resetBallCount.enabled = false;
		ballPos.transform.localPosition = makeBallPos;
		ballCountTxt.text = "x   " + curBallCount.ToString();
		danger.SetActive(false);

		for (int i = 0; i < addBallList.Count; i++)
		{
			Destroy(addBallList[i]);
		}
		foreach (Transform child in gamePanel.transform)
			Destroy(child.gameObject);

		brickArr = new List<GameObject>();
		Vars.bricksArr = new BRICK[gridX, gridY];
		for (int i = 0; i < gridX; i++)
		{
			for (int j = 0; j < gridY; j++)
				Vars.bricksArr[i, j] = null;
		}
		for (int i = 0; i < gridX; i++)
		{
			for (int j = 0; j < gridY; j++)
			{
				if (UNDO_DATA.undoBrick[i, j] > 0)
				{
					makeType = UNDO_DATA.undoBrick[i, j] / 1000;
					makeHp = (UNDO_DATA.undoBrick[i, j] % 1000);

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

					makeBrick.transform.localPosition = new Vector2(startX + (i * 65), startY - (j * 65));
					makeBrick.name = "BRICK_" + i + "," + j;
					_makeBrick = makeBrick.GetComponent<BRICK>();
					_makeBrick.setHp(makeHp);
					_makeBrick.setItem(makeType);
					_makeBrick.x = i;
					_makeBrick.y = j;
					Vars.bricksArr[i, j] = _makeBrick;

					// Unlike makeMoreBlock, this also keeps type 16 out of brickArr.
					if (makeType != 11 && makeType != 12 && makeType != 13 && makeType != 14 && makeType != 15 && makeType != 16 && makeType != 25)
						brickArr.Add(makeBrick);

					makeBrick = null;
					_makeBrick = null;
				}
			}
		}

		checkColor();

		isShot = false;

		GC.Collect();
	}
	/// <summary>
	/// Expects "index-flag", for example "7-0", which gives index 7, isConsume false and 1200
	/// coins. Any index other than 7 or 8 adds 0 coins. Convert.ToInt32 throws on a non-numeric
	/// part, and a string without '-' leaves strs[1] out of range.
	/// </summary>
	public void puchaseCallBack(string str)
	{
		string[] strs = str.Split('-');
		int idx = Convert.ToInt32(strs[0]);
		bool isConsume = Convert.ToInt32(strs[1]) != 0;

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"), 1.0f);
		UnityEngine.Debug.Log(idx + "  puchaseComplete");
		int coin = 0;
		switch (idx)
		{
			case 7:
				coin = 1200;
				break;
			case 8:
				coin = 2800;
				break;
		}

		Vars.coin += coin;
		PlayerPrefs.SetInt("coin", Vars.coin);

		if (!isConsume)
			checkCoin();
	}
}
