/*
 * Runs one stage of a grid brick-breaking game: it builds the brick grid from level data, turns
 * touch input into a launch angle, fires a volley of pooled balls, and advances the board when
 * every ball has returned. Shot flow: shotBall starts the shot coroutine, removeBall counts
 * returns, resetShot moves bricks down and checks for loss, and moveBricks reopens input and feeds
 * in a new top row. Vars.bricksArr (an 11×14 grid) and brickArr (the bricks that count toward
 * clearing) are shared state, and every method that adds or removes a brick keeps both in step.
 * Items, undo, continue-after-loss, stage results, ads and in-app purchases all run from the same
 * component. They gate on the isShot, gameEnd, isPause, isShop and isPuchase flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SA.Common.Pattern;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// A non-zero value replaces the aimed angle in touchMove, so every shot leaves at this fixed
	/// angle in degrees.
	/// </summary>
	public float fixedShotAngle;
	int score;
	int combo;
	/// <summary>
	/// Bricks whose removal counts toward clearing the stage. Types 11–16 and 25 are placed in the
	/// grid but never added here, so the stage clears without destroying them.
	/// </summary>
	List<GameObject> brickArr = new List<GameObject>();
	/// <summary>
	/// Grid size in cells, 11 columns by 14 rows. Row 0 is the top row, and a higher row index sits
	/// lower on screen.
	/// </summary>
	int gridX = 11;
	int gridY = 14;
	/// <summary>
	/// Top-left cell centre in panel units. Cells are 65 apart, so column 10 sits at x = -325 + 650
	/// = 325 and row 3 at y = 310 - 195 = 115.
	/// </summary>
	float startX = -325f;
	float startY = 310f;
	
	public GameObject reviewPanel;
	public GameObject gamePanel;
	public GameObject framePanel;
	public GameObject uipanel;

	public GameObject ballPrefab;
	public GameObject speedUp;
	public GameObject resultPanel;
	public GameObject pausePanel;
	public GameObject shopPanel;
	public GameObject danger;

	public GameObject bg;
	public GameObject brick_rect;
	public GameObject brick_tri_1;
	public GameObject brick_tri_2;
	public GameObject brick_tri_3;
	public GameObject brick_tri_4;
	public GameObject brick_item;
	public GameObject brick_obj;

	public GameObject scoreEff;
	public GameObject addBallPrefab;
	Vector2 f = new Vector2(0f,0f);
	public UILabel ballCountTxt;
	public UILabel scoreTxt;
	public UILabel stageTxt;
	public UILabel resetBallCount;
	public StarObj starObj;
	public GameObject[] popEffect;

	public GameObject item_hpDown;
	public GameObject item_addBall;
	public GameObject item_powerUp;
	public GameObject callBallBtn;
	public GameObject undoBtn;

	public GameObject remailLine;
	/// <summary>
	/// Index of the next unused level row above the visible board. moveBricks decrements it each
	/// turn, and the stage can only clear once it is 0.
	/// </summary>
	int startLine;

	GameObject makeBrick;
	BRICK _makeBrick;
	int makeType;
	int makeHp;
	public GameObject point;
	public GameObject ballPos;

	/// <summary>
	/// Balls fired per shot. add30 raises it by 30 for one shot, and resetShot takes the 30 back
	/// off.
	/// </summary>
	int curBallCount = 50;
	public GuideLine guide;

	float shotAngle;
	float px;
	float py;

	/// <summary>
	/// True from launch until moveBricks (or undo, or a continue) reopens aiming. Items are refused
	/// and callBall/undo are allowed only while it is set.
	/// </summary>
	bool isShot = false;

	Coroutine c;

	List<BallScript> ballList = new List<BallScript>();
	/// <summary>
	/// shotBallCount is the number of balls planned for this volley, and isShotCount counts those
	/// actually spawned so far. removeBall compares returns against isShotCount.
	/// </summary>
	int shotBallCount;
	int isShotCount;

	GameObject makeBall;
	int speedUpTime;
	int removeBallCount;


	/// <summary>
	/// The first ball to return in a volley. The launch marker moves to its x and later balls
	/// gather at its position.
	/// </summary>
	GameObject firstBall;

	/// <summary>
	/// Launch position captured at the start of a shot, so undo can put the marker back there.
	/// </summary>
	Vector3 makeBallPos = new Vector3(0f,0f,0f);
	int addBallNum;

	List<GameObject> addBallList = new List<GameObject>();

	public UISprite itemEffect;
	bool isPowerUp;

	public GameObject hpDownEffect;

	bool isAdd30;


	public GameObject result_star;
	public GameObject result_continue;
	public GameObject result_fail;

	public UILabel gameResultTxt;
	/// <summary>
	/// Seconds left on the continue offer after a loss. Update counts it down only while the shop
	/// is closed. continueTime counts paid continues and sets the next price.
	/// </summary>
	float continueTimer = 0f;
	int continueTime = 0;
	public UILabel continueCostTxt;
	public UISprite continueGauge;

	bool gameEnd;
	bool isClear;
	bool isPause;

	public UISprite dayImg;

	bool isShop;
	bool isPuchase;

	public GameObject coinPanel;
	public GameObject packPanel;
	public GameObject shopResultPanel;
	public UISprite coinBtn;
	public UISprite packBtn;

	int shopType = 1;

	public UILabel resultTxt;

	public UILabel shopCoinTxt;
	public UILabel gameOverCoinTxt;

	int buyIdx;

	bool isReview = false;

	/// <summary>
	/// Stages recorded on the first and second failures since the last clear. showContinuePanel
	/// uses them to decide whether to offer the double-chance pack.
	/// </summary>
	int firstFailedStageNum;
	int secondFailedStageNum;

	public GameObject doubleChanceObj;
	public UILabel doubleChanceCostTxt;

	void Awake()
	{
		// A zero screen width means shared settings were never loaded, for example when this scene
		// is opened directly, so they are loaded here first.
		if(Vars.screenWid == 0f)
		{
			Singleton<LoadVars>.Instance.Init();
		}

		Application.targetFrameRate = 60;
		// Registers this as the active mode manager and clears the other modes' managers, so code
		// that goes through Vars reaches only this one.
		Vars.gameManager = this.GetComponent<GameManager>();
		Vars.oneShotManager = null;
		Vars.classicManager = null;
		Vars.multiManager = null;



		bg.transform.localScale = new Vector3(Vars.screenWid, 1f, 1f);

		// For screens wider than the design ratio only x is stretched. Otherwise the game and UI
		// panels are scaled evenly on both axes, and the frame panel is left unscaled.
		if(Vars.screenWid > 1f)
		{
			gamePanel.transform.localScale = new Vector3(Vars.screenWid, 1f, 1f);
			framePanel.transform.localScale = new Vector3(Vars.screenWid, 1f, 1f);
			uipanel.transform.localScale = new Vector3(Vars.screenWid, 1f, 1f);
		}
		else
		{
			gamePanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1f);
			uipanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 1f);
		}

		AndroidGoogleAnalytics.Instance.SendView("STAGE");

		reviewPanel.SetActive(false);
	}

	void Start()
	{
		// The ball pool must exist before any shot pops balls from it.
		Singleton<ObjectPool>.Instance.init();



		setDay ();
		loadStage();
		setItem();
		// These overwrite child labels and hide child sprites by their index in the component
		// lists, so changing the prefab's child order changes which element each line edits.
		result_fail.GetComponentsInChildren<UILabel>()[0].text = "失败";
		result_continue.GetComponentsInChildren<UILabel>()[1].text = "删除三行";
		result_continue.GetComponentsInChildren<UISprite>()[2].gameObject.SetActive(false);
		result_star.GetComponentsInChildren<UISprite>()[12].gameObject.SetActive(false);
		result_star.GetComponentsInChildren<UILabel>()[0].text = "过关";
	}

	void loadStage()
	{

		// A stage number of 0 means none was chosen, so the first stage is loaded.
		if(Vars.selectStage == 0)
		{
			Vars.selectStage = 1;
		}

		Singleton<Levels>.Instance.Load(Vars.selectStage);
	}

	/// <summary>
	/// Puts a stage back into its starting state. It stops any launch still running, resets flags,
	/// score, combo and item buttons, and rebuilds the board with makeStage.
	/// </summary>
	void gameInit()
	{
		remailLine.SetActive(false);
		resultPanel.SetActive(false);
		pausePanel.SetActive(false);
		shopPanel.SetActive(false);
		danger.SetActive(false);
		continueTime = 0;
		gameOverCoinTxt.text = Vars.coin.ToString();
		isPause = false;
		Vars.pause = false;
		isClear = false;

		// Stops a launch coroutine that is still running, so it cannot keep spawning balls into
		// the rebuilt stage.
		if(c != null)
		{
			StopCoroutine(c);
		}

		ballPos.transform.localPosition = new Vector2(0f,-496);
		firstBall = null;
		gameEnd = false;
		isShot = false;
		guide.checkHide();
		combo = 0;
		score = 0;
		scoreTxt.text = score.ToString();
		makeStage();
		starObj.set();

		Vars.power = 1;
		item_powerUp.GetComponent<UISprite>().color = Color.white;
		ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];

		item_addBall.GetComponent<UISprite>().color = Color.white;

		item_powerUp.transform.localPosition = new Vector3(200f,-576f,0f);
		item_hpDown.transform.localPosition = new Vector3(-200f,-576f,0f);
		item_addBall.transform.localPosition = new Vector3(0f,-576f,0f);

		callBallBtn.transform.localPosition = new Vector3(0f,-876f,0f);
		undoBtn.transform.localPosition = new Vector3(284f,-876f,0f);

		doubleChanceObj.SetActive(false);
	}

	/// <summary>
	/// Builds the visible board from the loaded level. It counts the play, clears the game panel,
	/// resets time scale and physics step, then spawns showLine rows of the level starting at level
	/// row startLine.
	/// </summary>
	void makeStage()
	{		
		Vars.playTime++;
		foreach (Transform child in gamePanel.transform) {
			Destroy(child.gameObject);
		}

		// Cancels the speed-up, reset and brick-move calls still scheduled from an earlier shot.
		CancelInvoke();
		resetBallCount.enabled = false;

		Time.timeScale = Vars.startTimeScale;
		// A fixed step of 0.008 s gives 125 physics updates per second of game time.
		Time.fixedDeltaTime = 0.008f;

		curBallCount = Singleton<Levels>.Instance.startBall;

		stageTxt.text = "关 卡   " + Vars.selectStage.ToString();

		// Both brick stores are replaced together, so no reference to a destroyed brick from the
		// last board survives.
		brickArr = new List<GameObject>();
		Vars.bricksArr = new BRICK[gridX,gridY];

		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<gridY;j++)
			{
				Vars.bricksArr[i,j] = null;
			}
		}

		ballCountTxt.text = "x   " + curBallCount.ToString();

		startLine = Singleton<Levels>.Instance.startLine;
		
		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<Singleton<Levels>.Instance.showLine;j++)
			{
				if(Singleton<Levels>.Instance.cubes[i,startLine + j] > 0)
				{
					// Level cells hold type*1000 + hp. For example 2015 gives type 2 (brick_tri_1)
					// with 15 hp, and 0 means an empty cell.
					makeType = Singleton<Levels>.Instance.cubes[i,startLine + j] / 1000;
					makeHp = Singleton<Levels>.Instance.cubes[i,startLine + j] % 1000;

					if(makeType == 1)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_rect);
					}
					else if(makeType == 2)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_1);
					}
					else if(makeType == 3)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_2);
					}
					else if(makeType == 4)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_3);
					}
					else if(makeType == 5)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_4);
					}
					else if(makeType > 10 && makeType < 20)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_item);
					}
					else if(makeType > 20 && makeType < 30)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_obj);
					}

					// Level row startLine + j is placed at screen row j, so the board shows the
					// slice of the level that begins at startLine.
					makeBrick.transform.localPosition = new Vector2(startX + i*65,startY - j * 65);
					makeBrick.name = "BRICK_"+i + "," + j;
					_makeBrick = makeBrick.GetComponent<BRICK>();
					_makeBrick.setHp(makeHp);
					_makeBrick.setItem(makeType);
					_makeBrick.x = i;
					_makeBrick.y = j;
					Vars.bricksArr[i,j] = _makeBrick;

					// Item types 11–16 and type 25 are left out of the clear count, as are bricks
					// that are not counted in brickArr.
					if(makeType != 11 && makeType != 12 && makeType != 13 && makeType != 14 && makeType !=15 && makeType != 16 && makeType != 25)
					{
						brickArr.Add(makeBrick);
					}

					makeBrick = null;
					_makeBrick = null;
				}
			}
		}
		// Forces a collection after the burst of object creation, outside the busy shot loop.
		System.GC.Collect();
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameSet"),1f);
		if(startLine == 0)
		{
			remailLine.SetActive(false);
		}
		else
		{
			remailLine.SetActive(true);
			remailLine.GetComponent<UILabel>().text = "L i n e    :  " + startLine;
		}
	}

	void startBgm()
	{
	}
	/// <summary>
	/// Feeds in the next level row after the board has moved down. The inner loop runs once, so it
	/// fills only screen row 0, reading level row startLine (already decremented), and only in
	/// columns where row 0 is empty.
	/// </summary>
	void makeMoreBlock()
	{
		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<1;j++)
			{
				if(Singleton<Levels>.Instance.cubes[i,startLine] > 0 && Vars.bricksArr[i,0] == null)
				{
					makeType = Singleton<Levels>.Instance.cubes[i,startLine + j] / 1000;
					makeHp = Singleton<Levels>.Instance.cubes[i,startLine + j] % 1000;

					if(makeType == 1)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_rect);
					}
					else if(makeType == 2)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_1);
					}
					else if(makeType == 3)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_2);
					}
					else if(makeType == 4)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_3);
					}
					else if(makeType == 5)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_4);
					}
					else if(makeType > 10 && makeType < 20)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_item);
					}
					else if(makeType > 20 && makeType < 30)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_obj);
					}

					makeBrick.transform.localPosition = new Vector2(startX + i*65,startY - j * 65);
					makeBrick.name = "BRICK_"+i + "," + j;
					_makeBrick = makeBrick.GetComponent<BRICK>();
					_makeBrick.setHp(makeHp);
					_makeBrick.setItem(makeType);
					_makeBrick.x = i;
					_makeBrick.y = j;
					Vars.bricksArr[i,j] = _makeBrick;

					if(makeType != 11 && makeType != 12 && makeType != 13 && makeType != 14 && makeType !=15 && makeType != 16 && makeType != 25)
					{
						brickArr.Add(makeBrick);
					}

					// New bricks play an entry animation here, which makeStage and undo leave out.
					_makeBrick.brickAnim.Play("BRICK_IN");

					makeBrick = null;
					_makeBrick = null;
				}
			}
		}

		checkColor();

		if(startLine == 0)
		{
			remailLine.SetActive(false);
		}
		else
		{
			remailLine.SetActive(true);
			remailLine.GetComponent<UILabel>().text = "L i n e    :  " + startLine;
		}
	}
	
	void checkColor()
	{
		ColorManager.startNum = 0;
		ColorManager.endNum = 0;
	}
	/// <summary>
	/// Escape is handled before the input gates, in priority order: no-op during a purchase, close
	/// shop, close the continue offer or go home after the game ends, close review, resume, else
	/// pause.
	/// </summary>
	void Update()
	{
		if(continueTimer >0f && !isShop)
		{
			continueTimer-=Time.deltaTime;
			checkContinueGuage();
		}
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(isPuchase)
			{
				return;
			}
			if(isShop)
			{
				closeShop();
			}
			else if(gameEnd)
			{
				if(continueTimer > 0f)
				{
					continueClose();
				}
				else
				{
					home();
				}
			}
			else if(isReview)
			{
				isReview = false;
				reviewPanel.SetActive(false);
			}
			else if(isPause)
			{
				resume();
			}
			else
			{
				pause();
			}
		}
		if(gameEnd)
		{
			return;
		}
		if(isShop)
		{
			return;
		}
		if(isPuchase)
		{
			return;
		}
		if(isPause)
		{
			return;
		}
		if(isReview)
		{
			return;
		}
		// On release the aim is updated from the release point before touchEnd decides whether to
		// fire, so the shot uses the final finger position.
		if(Input.GetMouseButtonUp(0))
		{
			f.x = Input.mousePosition.x;
			f.y = Input.mousePosition.y;
			touchMove(f);
			touchEnd(f);
		}
		if(Input.GetMouseButton(0))
		{
			f.x = Input.mousePosition.x;
			f.y = Input.mousePosition.y;
			touchMove(f);
		}
	}
	
	/// <summary>
	/// Converts screen pixels to the 720×1280 design space around the screen centre. For example,
	/// width 1080 and x 810 give (810 - 540) × 720/1080 = 180.
	/// </summary>
	void touchMove(Vector2 f)
	{
		if(Vars.screenWid > 1f)
		{
			px = (f.x - Screen.width/2) * (720f/Screen.width);
		}
		else
		{
			// On narrow screens the panel is scaled by screenWid, so the horizontal factor
			// includes it to keep the point under the finger.
			px = (f.x - Screen.width/2) * (720f*Vars.screenWid/Screen.width);
		}
		py = (f.y - Screen.height/2) * (1280f/Screen.height);
		point.transform.localPosition = new Vector2(px,py);

		// Aiming is only updated before a shot and only when the point is above the launch marker
		// and below y 370.
		if (!isShot && point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)
		{
			// Angle from the marker to the point in degrees. It is clamped to 7–173 so a shot can
			// never travel flat along the floor.
			shotAngle = (180f / Mathf.PI) * Mathf.Atan2((py - ballPos.transform.localPosition.y),(px - ballPos.transform.localPosition.x));
			shotAngle = Mathf.Clamp (shotAngle, 7f, 173f);
			if(fixedShotAngle!= 0f)
			{
				shotAngle = fixedShotAngle;
			}
			guide.checkShow();
			guide.setAngle(shotAngle, ballPos.transform.localPosition.x);
		}
	}

	void touchEnd(Vector2 f)
	{
		py = (f.y - Screen.height/2) * (1280f/Screen.height);
		// Fires only when the release point is in the same band that aiming accepts, so a release
		// below the marker or near the top cancels the shot.
		if (point.transform.localPosition.y > ballPos.transform.localPosition.y && point.transform.localPosition.y < 370)
		{
			shotBall ();
		}
	}

	

	void shotBall()
	{
		// Guards against a second volley while one is still in flight.
		if(isShot)
		{
			return;
		}

		isShot = true;
		guide.checkHide();
		c = StartCoroutine(shot());
	}
	/// <summary>
	/// Launches the volley one ball per Vars.timeStep, waiting while paused. It snapshots the board
	/// for undo before the first ball, and when it finishes it clears the coroutine handle, which
	/// removeBall needs before it will end the shot.
	/// </summary>
	IEnumerator shot()
	{
		btnHide(item_powerUp);
		btnHide(item_hpDown);
		btnHide(item_addBall);
		btnShow(callBallBtn);
		btnShow(undoBtn);
		combo = 0;
		isShotCount = 0;
		// The count is copied before any ball spawns, so later changes to curBallCount do not
		// change this volley.
		shotBallCount = curBallCount;

		makeUndoData();
		removeBallCount = 0;
		ballList = new List<BallScript>();
		addBallList = new List<GameObject>();

		firstBall = null;
		makeBallPos = ballPos.transform.localPosition;

		for(int i=0;i<shotBallCount;i++)
		{
			while(isPause)
			{
				yield return new WaitForSeconds(0.01f);
			}

			makeBall = Singleton<ObjectPool>.Instance.popBall();
			makeBall.name = "BALL_" + i;
			makeBall.transform.localPosition = makeBallPos;
			makeBall.GetComponent<BallScript>().setVelocity(shotAngle);
			ballList.Add(makeBall.GetComponent<BallScript>());
			// The counter falls as balls leave. For example, with 50 balls it reads 49 after the
			// first ball.
			ballCountTxt.text = "x   " + (curBallCount - (i+1)).ToString();
			if(Vars.power == 2)
			{
				makeBall.GetComponent<UISprite>().color = Color.red;
			}
			else
			{
				makeBall.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
			}

			isShotCount++;

			yield return new WaitForSeconds(Vars.timeStep);
		}

		// Moves the launch marker off screen until resetShot puts it back at the first returned
		// ball.
		ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x,2000f);
		speedUpTime = 0;
		// Invoke runs on scaled time, so multiplying by timeScale keeps the real delay at 3 s.
		// With timeScale 2, 6 scaled seconds is 3 real seconds.
		Invoke("showSpeedUp",3f*Time.timeScale);
		c = null;
		makeBall = null;
	}

	/// <summary>
	/// Raises the game speed in two stages while a volley is in flight: the first call sets the
	/// first speed-up scale and reschedules itself 4 real seconds later, and the second sets the
	/// second scale. speedUpTime stops any further step.
	/// </summary>
	void showSpeedUp()
	{
		if(speedUpTime == 2)
		{
			return;
		}
		speedUp.GetComponent<UISprite>().enabled = true;
		speedUp.GetComponent<Animation>().Play("SpeedUp");
		speedUpTime++;
		if(speedUpTime == 1)
		{
			Time.timeScale = Vars.firstSpeedUpTimeScale;

			Invoke("showSpeedUp",4f*Time.timeScale);
		}
		else if(speedUpTime == 2)
		{
			Time.timeScale = Vars.secondSpeedUpTimeScale;
		}
	}

	/// <summary>
	/// Ends a volley once every ball is back. It restores speed, buttons and one-shot items, moves
	/// the marker to the first returned ball, then shifts every movable brick down one row and
	/// checks for clear or loss.
	/// </summary>
	void resetShot()
	{
		Time.timeScale = Vars.startTimeScale;

		// After a clear the item buttons stay hidden, because stageClear takes over the screen.
		if(!isClear)
		{
			btnShow(item_powerUp);
			btnShow(item_hpDown);
			btnShow(item_addBall);
		}
		btnHide(callBallBtn);
		btnHide(undoBtn);
		if(isPowerUp)
		{
			isPowerUp = false;
			Vars.power = 1;
			item_powerUp.GetComponent<UISprite>().color = Color.white;
			ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];
		}

		if(isAdd30)
		{
			isAdd30 = false;
			// Added balls last for one shot only. For example, 50 + 30 balls fired returns the
			// count to 50.
			curBallCount = curBallCount - 30;
			item_addBall.GetComponent<UISprite>().color = Color.white;
		}

		Vars.power = 1;
		CancelInvoke();
		resetBallCount.enabled = false;
		// The next shot starts from where the first ball landed, on the fixed floor line y = -496.
		ballPos.transform.localPosition = new Vector2(firstBall.transform.localPosition.x ,-496);
		ballCountTxt.text = "x   " + curBallCount.ToString();
		bool checkLine= false;
		danger.SetActive(false);
		firstBall.SendMessage("remove");
		if(isClear)
		{
			StartCoroutine(stageClear());
		}
		else
		{
			// Rows are scanned from the bottom (13) to the top, so the cell below each brick has
			// already been vacated before that brick moves into it.
			for(int i=0;i<gridX;i++)
			{
				for(int j=13;j>=0;j--)
				{
					if(Vars.bricksArr[i,j] != null)
					{
						// Types 22 and 26 switch to their open state after every shot.
						if(Vars.bricksArr[i,j].type == 22 || Vars.bricksArr[i,j].type == 26)
						{
							Vars.bricksArr[i,j].setOpen();
						}
						// Bricks marked used are removed and skip the move.
						if(Vars.bricksArr[i,j].isUsed)
						{
							removeItem(Vars.bricksArr[i,j].gameObject);
							Vars.bricksArr[i,j] = null;
							continue;
						}
						// A brick moves only into an empty cell below it. Types 24, 25 and 26
						// never move.
						if(Vars.bricksArr[i,j+1] == null && Vars.bricksArr[i,j].type != 24 && Vars.bricksArr[i,j].type != 25 && Vars.bricksArr[i,j].type != 26)
						{
							// A brick leaving row 10 reaches row 11, one row above the losing row,
							// so the danger warning is shown.
							if(Vars.bricksArr[i,j].y == 10) checkLine = true;
							Vars.bricksArr[i,j].move();
							Vars.bricksArr[i,j+1] = Vars.bricksArr[i,j];
							Vars.bricksArr[i,j+1].y++;
							Vars.bricksArr[i,j] = null;

							// Reaching row 12 ends the game, except for item bricks (types 11–19),
							// which are discarded instead.
							if(Vars.bricksArr[i,j+1].y == 12)
							{
								if(Vars.bricksArr[i,j+1].type > 10 && Vars.bricksArr[i,j+1].type < 20)
								{
									Destroy(Vars.bricksArr[i,j+1].gameObject);
									Vars.bricksArr[i,j+1] = null;
									continue;
								}
								gameOver();
							}
						}
					}
				}
			}
		}
		if(checkLine)
		{
			danger.SetActive(true);
		}
		
		for (int i = 0; i < addBallList.Count; i++)//나머지 공 이동
		{
			if(!isClear)
			{
				Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shotSet"),0.2f);
				// Collected add-ball pickups fly to the new launch position.
				addBallList[i].SendMessage("getMove", ballPos.transform.localPosition);
			}
		}
		// Brick moves are delayed 0.5 real seconds so the slide-down can play before the next row
		// is added.
		Invoke("moveBricks",0.5f*Time.timeScale);
		System.GC.Collect();
	}


	/// <summary>
	/// Reopens aiming and, while level rows remain, spends one to fill the top row.
	/// </summary>
	void moveBricks()
	{
		isShot = false;

		
		if(startLine > 0)
		{
			startLine--;
			makeMoreBlock();
		}
	}

	/// <summary>
	/// Called once for each ball that comes back. The first one becomes the gathering point and the
	/// others move to it. When returns equal balls spawned and launching has finished, the shot
	/// reset is scheduled.
	/// </summary>
	public void removeBall(GameObject ballObj)
	{
		removeBallCount++;
		ballList.Remove(ballObj.GetComponent<BallScript>());
		if(firstBall == null)
		{
			resetBallCount.enabled = true;
			resetBallCount.transform.localPosition = new Vector3(ballObj.transform.localPosition.x, resetBallCount.transform.localPosition.y, 0f);
			firstBall = ballObj;
		}
		else
		{
			ballObj.GetComponent<BallScript>().move(firstBall.transform.localPosition);
		}

		resetBallCount.text = "x   " + removeBallCount;
		// Both conditions are needed: during a slow launch, returns can catch up with the balls
		// spawned so far before the coroutine has ended.
		if(removeBallCount == isShotCount && c == null)
		{
			// Cancels the pending speed-up calls so they cannot change the speed after the volley
			// ends.
			CancelInvoke();
			Invoke("resetShot",0.3f*Time.timeScale);
		}
	}

	/// <summary>
	/// Snaps a ball that fell into the floor to the gathering point, or to the launch marker if
	/// none has returned yet, then counts it like any other return.
	/// </summary>
	public void inHole(GameObject ballObj)//공이 바닥에 들어갔을때
	{
		if(firstBall == null)
		{
			ballObj.transform.localPosition = ballPos.transform.localPosition;

		}
		else
		{
			ballObj.transform.localPosition = firstBall.transform.localPosition;
		}
		removeBall(ballObj);
	}

	/// <summary>
	/// Destroys a counted brick and scores it. The score step grows by 10 for each brick broken in
	/// the same shot, so three bricks in one shot give 10 + 20 + 30 = 60.
	/// </summary>
	public void removeBrick(GameObject obj)
	{
		BRICK bd = obj.GetComponent<BRICK>();
		Vars.bricksArr[bd.x,bd.y] = null;
		GameObject status = NGUITools.AddChild(gamePanel,popEffect[Vars.colorNum]);
		status.transform.localPosition = obj.transform.localPosition;

		brickArr.Remove(obj);
		
		// The clear is only flagged here and is acted on when the volley ends in resetShot.
		if(brickArr.Count == 0 && startLine == 0)
		{
			isClear = true;
		}
		combo = combo + 10;
		score = score + combo;
		scoreTxt.text = score.ToString();
		starObj.getScore(score);
		
		GameObject scoreEffObj = NGUITools.AddChild(gamePanel,scoreEff);
		scoreEffObj.transform.localPosition = obj.transform.localPosition;
		scoreEffObj.SendMessage("setScore",combo);

		Destroy(obj);
	}

	public void removeItem(GameObject obj)
	{
		Destroy(obj);	
	}

	/// <summary>
	/// Stops further launching and sends every ball in flight home, to the first returned ball or,
	/// if none has returned, to the floor below the marker.
	/// </summary>
	public void callBall()
	{
		if(!isShot)
		{
			return;
		}

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"),1f);
		if(c != null)
		{
			StopCoroutine(c);
			c = null;
		}
		for(int i=0;i<ballList.Count;i++)
		{
			if(firstBall != null)
			{
				ballList[i].callHome(firstBall.transform.localPosition);
			}
			else
			{
				ballList[i].callHome(new Vector3(ballPos.transform.localPosition.x, -496f,0f));
			}
		}
	}
	/// <summary>
	/// Spawns a pickup where an add-ball brick was hit. resetShot later sends it to the launch
	/// position, and undo destroys it.
	/// </summary>
	public void addBall(GameObject obj)
	{
		GameObject makeObj = NGUITools.AddChild(gamePanel,addBallPrefab);
		makeObj.transform.localPosition = obj.transform.localPosition;
		addBallList.Add(makeObj);
		addBallNum ++;
	}

	public void ballAdd()
	{
		curBallCount ++;
		ballCountTxt.text = "x   " + curBallCount.ToString();
	}

	/// <summary>
	/// Hits every brick in row y for 1 damage.
	/// </summary>
	public void Lazer_V(int y)
	{
		for(int i=0;i<gridX;i ++)
		{
			if(Vars.bricksArr[i,y] != null)
			{
				Vars.bricksArr[i,y].remove(1);
			}
		}
	}

	/// <summary>
	/// Hits every brick in column x for 1 damage.
	/// </summary>
	public void Lazer_H(int x)
	{
		for(int i=0;i<gridY;i ++)
		{
			if(Vars.bricksArr[x,i] != null)
			{
				Vars.bricksArr[x,i].remove(1);
			}
		}
	}

	/// <summary>
	/// Damages the bricks around (x, y), with separate branches for the left edge, right edge and
	/// top row so no index falls outside the grid.
	/// </summary>
	public void bomb(int x, int y)
	{
		List<BRICK> bombBrick = new List<BRICK>();
		if(x == 0)
		{
			if(y == 0)
			{
				// A grid cell tests true only when it holds a live brick, by Unity's
				// object-to-bool rule.
				if(Vars.bricksArr[x,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x,y+1]);
				}
				if(Vars.bricksArr[x+1,y])
				{
					bombBrick.Add(Vars.bricksArr[x+1,y]);
				}
				if(Vars.bricksArr[x+1,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x+1,y+1]);
				}
			}
			else
			{
				if(Vars.bricksArr[x,y-1])
				{
					bombBrick.Add(Vars.bricksArr[x,y-1]);
				}
				if(Vars.bricksArr[x,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x,y+1]);
				}
				if(Vars.bricksArr[x+1,y-1])
				{
					bombBrick.Add(Vars.bricksArr[x+1,y-1]);
				}
				if(Vars.bricksArr[x+1,y])
				{
					bombBrick.Add(Vars.bricksArr[x+1,y]);
				}
				if(Vars.bricksArr[x+1,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x+1,y+1]);
				}
			}
		}
		else if(x == 10)
		{
			if(y == 0)
			{
				if(Vars.bricksArr[x,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x,y+1]);
				}
				if(Vars.bricksArr[x-1,y])
				{
					bombBrick.Add(Vars.bricksArr[x-1,y]);
				}
				if(Vars.bricksArr[x-1,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x-1,y+1]);
				}
			}
			else
			{
				if(Vars.bricksArr[x,y-1])
				{
					bombBrick.Add(Vars.bricksArr[x,y-1]);
				}
				if(Vars.bricksArr[x,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x,y+1]);
				}
				if(Vars.bricksArr[x-1,y-1])
				{
					bombBrick.Add(Vars.bricksArr[x-1,y-1]);
				}
				if(Vars.bricksArr[x-1,y])
				{
					bombBrick.Add(Vars.bricksArr[x-1,y]);
				}
				if(Vars.bricksArr[x-1,y+1])
				{
					bombBrick.Add(Vars.bricksArr[x-1,y+1]);
				}
			}
		}
		else if(y == 0)
		{
			if(Vars.bricksArr[x-1,y])
			{
				bombBrick.Add(Vars.bricksArr[x-1,y]);
			}
			if(Vars.bricksArr[x-1,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x-1,y+1]);
			}
			if(Vars.bricksArr[x,y])
			{
				bombBrick.Add(Vars.bricksArr[x,y]);
			}
			if(Vars.bricksArr[x,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x,y+1]);
			}
			if(Vars.bricksArr[x+1,y])
			{
				bombBrick.Add(Vars.bricksArr[x+1,y]);
			}
			if(Vars.bricksArr[x+1,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x+1,y+1]);
			}
		}
		else
		{
			if(Vars.bricksArr[x-1,y-1])
			{
				bombBrick.Add(Vars.bricksArr[x-1,y-1]);
			}
			if(Vars.bricksArr[x-1,y])
			{
				bombBrick.Add(Vars.bricksArr[x-1,y]);
			}
			if(Vars.bricksArr[x-1,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x-1,y+1]);
			}
			if(Vars.bricksArr[x,y-1])
			{
				bombBrick.Add(Vars.bricksArr[x,y-1]);
			}
			if(Vars.bricksArr[x,y])
			{
				bombBrick.Add(Vars.bricksArr[x,y]);
			}
			if(Vars.bricksArr[x,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x,y+1]);
			}
			if(Vars.bricksArr[x+1,y-1])
			{
				bombBrick.Add(Vars.bricksArr[x+1,y-1]);
			}
			if(Vars.bricksArr[x+1,y])
			{
				bombBrick.Add(Vars.bricksArr[x+1,y]);
			}
			if(Vars.bricksArr[x+1,y+1])
			{
				bombBrick.Add(Vars.bricksArr[x+1,y+1]);
			}
		}

		// Hits are applied only after all neighbours are collected, so bricks destroyed by earlier
		// hits cannot change which cells are affected.
		for(int i=0;i<bombBrick.Count;i++)
		{
			bombBrick[i].remove(1);
		}
	}
	#region item
	/// <summary>
	/// Makes the next shot's balls stronger. The item is refused during a shot or if already
	/// active. It spends an owned item first, else 100 coins, else opens the shop and gives
	/// nothing.
	/// </summary>
	void powerUp(GameObject obj)
	{
		if(isShot)
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		if(isPowerUp)
		{
			return;
		}

		if(Vars.powerUp > 0)
		{
			Vars.powerUp--;
			PlayerPrefs.SetInt("powerUp",Vars.powerUp);
			setItem();
		}
		else
		{
			if(Vars.coin >= 100)
			{
				Vars.coin = Vars.coin - 100;
				PlayerPrefs.SetInt("coin",Vars.coin);
				Singleton<LoadVars>.Instance.useCoin();
			}
			else
			{
				shopInit();
				return;
			}
		}
		isPowerUp = true;
		// Vars.power 2 lasts one shot: resetShot sets it back to 1 and restores the colours.
		Vars.power = 2;
		obj.GetComponent<UISprite>().color = Color.gray;
		ballPos.GetComponent<UISprite>().color = Color.red;
		itemEffect.color = Color.red;
		itemEffect.GetComponent<Animation>().Play("addBall");

		AndroidGoogleAnalytics.Instance.SendEvent("USE ITEM " ,"STAGE","POWER UP", 1);
	}

	/// <summary>
	/// Instantly lowers every counted brick's hp by a third, at least 3. For example, hp 20 loses 6
	/// and becomes 14, and hp 5 loses 3 and becomes 2. It pays the same way as powerUp.
	/// </summary>
	void hpDown()
	{
		if(isShot)
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		if(Vars.hpDown > 0)
		{
			Vars.hpDown--;
			PlayerPrefs.SetInt("hpDown",Vars.hpDown);
			setItem();
		}
		else
		{
			if(Vars.coin >= 100)
			{
				Vars.coin = Vars.coin - 100;
				PlayerPrefs.SetInt("coin",Vars.coin);
				
				Singleton<LoadVars>.Instance.useCoin();
			}
			else
			{
				shopInit();
				return;
			}
		}
		NGUITools.AddChild(framePanel,hpDownEffect);
		int brickNum = brickArr.Count;
		// Bricks that reach zero are gathered first and removed afterwards, because removeBrick
		// shrinks brickArr and would upset the loop index.
		List<GameObject> removeBrickArr = new List<GameObject>();

		for(int i=0;i<brickNum;i++)
		{
			int decreaseBrick = (brickArr[i].GetComponent<BRICK>().hp) / 3;

			if(decreaseBrick < 3)
			{
				decreaseBrick = 3;
			}

			brickArr[i].GetComponent<BRICK>().hp = 
				brickArr[i].GetComponent<BRICK>().hp - decreaseBrick;
			
			brickArr[i].GetComponent<BRICK>().hpTxt.text = brickArr[i].GetComponent<BRICK>().hp.ToString();
			brickArr[i].GetComponent<BRICK>().setColor();
			if(brickArr[i].GetComponent<BRICK>().hp <= 0)
			{
				removeBrickArr.Add(brickArr[i]);
			}
		}

		foreach (GameObject brick in removeBrickArr) 
		{
			removeBrick(brick);
		}
		// No shot is in flight here, so a clear starts the result screen directly instead of
		// waiting for resetShot.
		if(brickArr.Count == 0 && startLine == 0)
		{
			isClear = true;
			StartCoroutine(stageClear());
		}
		gamePanel.GetComponent<Animation>().Play("hpDown");

		AndroidGoogleAnalytics.Instance.SendEvent("USE ITEM " ,"STAGE","HP DOWN", 1);
	}
	/// <summary>
	/// Adds 30 balls to the next shot only, with the same payment order as the other items.
	/// resetShot subtracts them again.
	/// </summary>
	void add30(GameObject obj)
	{
		if(isShot)
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		if(isAdd30)
		{
			return;
		}

		if(Vars.addBall > 0)
		{
			Vars.addBall--;
			PlayerPrefs.SetInt("addBall",Vars.addBall);
			setItem();
		}
		else
		{
			if(Vars.coin >= 100)
			{
				Vars.coin = Vars.coin - 100;
				PlayerPrefs.SetInt("coin",Vars.coin);
				
				Singleton<LoadVars>.Instance.useCoin();
			}
			else
			{
				shopInit();
				return;

			}
		}
		isAdd30 = true;
		curBallCount = curBallCount + 30;

		ballCountTxt.text = "x   " + curBallCount.ToString();

		obj.GetComponent<UISprite>().color = Color.gray;

		itemEffect.color = Color.white;
		itemEffect.GetComponent<Animation>().Play("addBall");
		AndroidGoogleAnalytics.Instance.SendEvent("USE ITEM " ,"STAGE","PLUS BALL", 1);
	}

	/// <summary>
	/// Snapshots the board before a volley in the level's own type*1000 + hp code. For example, an
	/// open type-26 brick with 4 hp becomes 27004.
	/// </summary>
	void makeUndoData()
	{
		UNDO_DATA.ballCount = shotBallCount;
		UNDO_DATA.undoBrick = new int[gridX, gridY];

		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<gridY;j++)
			{
				if(Vars.bricksArr[i,j] != null)
				{
					int type = Vars.bricksArr[i,j].type;
					// Open bricks are saved as the next type number so that rebuilding through
					// setItem restores the open state.
					if(type == 22 && Vars.bricksArr[i,j].isOpen)
					{
						type = 23;
					}
					if(type == 26 && Vars.bricksArr[i,j].isOpen)
					{
						type = 27;
					}
					UNDO_DATA.undoBrick[i,j] = type * 1000 + Vars.bricksArr[i,j].hp;
				}
				else
				{
					UNDO_DATA.undoBrick[i,j] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Cancels a volley in progress and restores the board from the snapshot. It is paid by an
	/// owned undo, else 50 coins; otherwise the game pauses and the shop opens.
	/// </summary>
	void undo()
	{
		if(!isShot)
		{
			return;
		}
		
		if(Vars.undo > 0)
		{
			Vars.undo --;
			PlayerPrefs.SetInt("undo",Vars.undo);
			setItem();
			AndroidGoogleAnalytics.Instance.SendEvent("UNDO_free",Vars.selectStage.ToString(),"1",1);
		}
		else
		{
			if(Vars.coin >= 50)
			{
				Vars.coin = Vars.coin - 50;
				PlayerPrefs.SetInt("coin",Vars.coin);
				AndroidGoogleAnalytics.Instance.SendEvent("UNDO",Vars.selectStage.ToString(),"1",1);
				Singleton<LoadVars>.Instance.useCoin();
			}
			else
			{
				Vars.pause = true;
				isPause = true;
				pausePanel.SetActive(true);
				shopInit();
				return;
			}
		}

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_call"),1f);

		if(c != null)
		{
			StopCoroutine(c);
			c = null;
		}

		// Every ball still in the volley is removed, so removeBall cannot later trigger a reset
		// for this shot.
		for(int i=0;i<ballList.Count;i++)
		{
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

		for(int j=0;j<addBallList.Count;j++)
		{
			Destroy(addBallList[j]);
		}
		// The whole game panel is cleared, including effects and pickups, before the snapshot is
		// rebuilt.
		foreach (Transform child in gamePanel.transform) {
			Destroy(child.gameObject);
		}

		brickArr = new List<GameObject>();
		Vars.bricksArr = new BRICK[gridX,gridY];
		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<gridY;j++)
			{
				Vars.bricksArr[i,j] = null;
			}
		}

		for(int i=0;i<gridX;i++)
		{
			for(int j=0;j<gridY;j++)
			{
				if(UNDO_DATA.undoBrick[i,j] > 0)
				{
					makeType = UNDO_DATA.undoBrick[i,j] / 1000;
					makeHp = (UNDO_DATA.undoBrick[i,j] % 1000);

					if(makeType == 1)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_rect);
					}
					else if(makeType == 2)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_1);
					}
					else if(makeType == 3)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_2);
					}
					else if(makeType == 4)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_3);
					}
					else if(makeType == 5)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_tri_4);
					}
					else if(makeType > 10 && makeType < 20)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_item);
					}
					else if(makeType > 20 && makeType < 30)
					{
						makeBrick = NGUITools.AddChild(gamePanel,brick_obj);
					}
				
					makeBrick.transform.localPosition = new Vector2(startX + i*65,startY - j * 65);

					makeBrick.name = "BRICK_"+i + "," + j;
					_makeBrick = makeBrick.GetComponent<BRICK>();
					
					_makeBrick.setHp(makeHp);
					_makeBrick.setItem(makeType);
					_makeBrick.x = i;
					_makeBrick.y = j;
					Vars.bricksArr[i,j] = _makeBrick;

					if(makeType != 11 && makeType != 12 && makeType != 13 && makeType != 14 && makeType !=15 && makeType != 16 && makeType != 25)
					{
						brickArr.Add(makeBrick);
					}
					makeBrick = null;
					_makeBrick = null;
				}
			}
		}

		checkColor();

		isShot = false;

		System.GC.Collect();

	}

	/// <summary>
	/// Moves a button from the visible line (-576) down 300 units to -876 over 0.3 s. Any old tween
	/// is removed first so two tweens never fight over the position.
	/// </summary>
	void btnHide(GameObject btn)
	{
		btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -576f, 0f);
		if(btn.GetComponent<TweenPosition>())
		{
			Destroy(btn.GetComponent<TweenPosition>());
		}
		TweenPosition tw = btn.AddComponent<TweenPosition>();
		tw.from = btn.transform.localPosition;
		tw.to = btn.transform.localPosition + (new Vector3(0,-300,0));
		tw.duration = 0.3f;
		tw.enabled = true;
	}
	/// <summary>
	/// Brings a button up from -876 to the visible line at -576 over 0.3 s.
	/// </summary>
	void btnShow(GameObject btn)
	{
		btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, -876f, 0f);
		if(btn.GetComponent<TweenPosition>())
		{
			Destroy(btn.GetComponent<TweenPosition>());
		}
		TweenPosition tw = btn.AddComponent<TweenPosition>();
		tw.from = btn.transform.localPosition;
		tw.to = btn.transform.localPosition + (new Vector3(0,300,0));
		tw.duration = 0.3f;
		tw.enabled = true;
	}
	#endregion
	/// <summary>
	/// Enters the game-over state and opens the continue offer. The gameEnd check stops repeat
	/// calls when several columns reach the losing row in the same pass.
	/// </summary>
	void gameOver()//constinue
	{
		if(gameEnd)
		{
			return;
		}
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jo = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
			jo.CallStatic("SceneNum", "S_FAIL_GAME");
		}

		Time.timeScale = Vars.startTimeScale;
		gameEnd = true;
		gameResultTxt.text = "结\t果";
		Invoke("showContinuePanel",1f*Time.timeScale);
		result_star.SetActive(false);
		result_fail.SetActive(false);
		result_continue.SetActive(true);

		continueGauge.fillAmount = 1f;

		int cost;
		// The price rises by 50 for each continue already bought: 50, then 100, then 150.
		cost = 50 + continueTime * 50;
		continueCostTxt.text = cost.ToString();
		// Starts the 10 s countdown that Update turns into the gauge.
		continueTimer = 10f;
	}

	void showContinuePanel()
	{
		Singleton<AdMobManager>.Instance.bannerShow_1();
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_continue"),0.2f);
		resultPanel.SetActive(true);

		// The double-chance offer appears only when an earlier failure was already recorded for
		// this same stage and no second one has been.
		if(firstFailedStageNum == Vars.selectStage && secondFailedStageNum == 0)
		{
			viewDoubleChance();
		}
	}

	/// <summary>
	/// Charges the current continue price and starts the row-clearing continue. Without enough
	/// coins it opens the shop instead.
	/// </summary>
	void continueGame()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		int cost;
		cost = 50 + continueTime * 50;

		if(Vars.coin >= cost)
		{
			Vars.coin -= cost;
			PlayerPrefs.SetInt("coin",Vars.coin);
			checkCoin();
			continueTime ++;
			StartCoroutine(gameContinue());
			AndroidGoogleAnalytics.Instance.SendEvent("CONTINUE","STAGE",Vars.selectStage.ToString() +"_"+ cost.ToString(),1);

			Singleton<LoadVars>.Instance.useCoin();
		}
		
		else
		{
			shopInit();
		}
	}

	void checkContinueGuage()
	{
		// The gauge shows the share of the 10 s left. For example, 2.5 s left fills it to 0.25.
		continueGauge.fillAmount = (continueTimer) / 10f;

		if(continueTimer <= 0f)
		{
			continueClose();
		}
	}

	void closeContinuePanel()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		continueClose();
	}

	/// <summary>
	/// Ends the offer and shows the failure result. The stage is stored in the first empty failure
	/// slot.
	/// </summary>
	void continueClose()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_gameOver"),1f);
		continueTimer = 0f;
		gameResultTxt.text = "关 卡      " + Vars.selectStage.ToString();
		result_star.SetActive(false);
		result_fail.SetActive(true);
		result_continue.SetActive(false);
		Singleton<AdMobManager>.Instance.bannerShow_2();
		AndroidGoogleAnalytics.Instance.SendEvent("STAGE RESULT",Vars.selectStage.ToString(),"FAILED ",1);

		if(firstFailedStageNum == 0)
		{
			firstFailedStageNum = Vars.selectStage;
		}
		else if(secondFailedStageNum == 0)
		{
			secondFailedStageNum = Vars.selectStage;
		}
	}
	/// <summary>
	/// Clears rows 10–13, the four bottom rows, after a paid continue. Counted bricks get pop
	/// effects and leave brickArr, other bricks in those rows are destroyed directly, and input
	/// reopens 1 s later unless this cleared the stage.
	/// </summary>
	IEnumerator gameContinue()
	{
		Singleton<AdMobManager>.Instance.bannerShow_1();
		continueTimer = 0f;
		resultPanel.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		List<GameObject> removeBricks = new List<GameObject>();
		for(int i=0;i<brickArr.Count;i++)
		{
			// Counted bricks are matched by their own row value and their grid cells are cleared,
			// so the next loop only catches bricks not in brickArr.
			if(brickArr[i].GetComponent<BRICK>().y >= 10)
			{
				removeBricks.Add(brickArr[i]);
				BRICK bd = brickArr[i].GetComponent<BRICK>();
				Vars.bricksArr[bd.x,bd.y] = null;
			}
		}

		for(int i=0;i<gridX;i++)
		{
			for(int j=10;j<gridY;j++)
			{
				if(Vars.bricksArr[i,j] != null)
				{
					Destroy(Vars.bricksArr[i,j].gameObject);
					Vars.bricksArr[i,j] = null;
				}
			}
		}

		for(int i=0;i<removeBricks.Count;i++)
		{
			GameObject status = NGUITools.AddChild(gamePanel,popEffect[Vars.colorNum]);
			status.transform.localPosition = removeBricks[i].transform.localPosition;

			brickArr.Remove(removeBricks[i]);

			Destroy(removeBricks[i]);
			if(brickArr.Count == 0 && startLine == 0)
			{
				isClear = true;
				StartCoroutine(stageClear());
			}
		}
		danger.SetActive(false);
		yield return new WaitForSeconds(1f);
		if(!isClear)
		{
			gameEnd = false;
			isShot = false;
		}
	}

	/// <summary>
	/// Shows the win screen. It resets failure tracking, reports milestone achievements, blocks
	/// shooting, then saves and reveals the earned stars one at a time, 0.3 s apart.
	/// </summary>
	IEnumerator stageClear()
	{
		firstFailedStageNum = 0;
		secondFailedStageNum = 0;
		if(Vars.selectStage == 10)
		{
			Singleton<NativeManager>.Instance.achivementComplete(0);
		}
		else if(Vars.selectStage == 30)
		{
			Singleton<NativeManager>.Instance.achivementComplete(1);
		}
		else if(Vars.selectStage == 100)
		{
			Singleton<NativeManager>.Instance.achivementComplete(2);
		}
		else if(Vars.selectStage == 150)
		{
			Singleton<NativeManager>.Instance.achivementComplete(3);
		}
		else if(Vars.selectStage == 200)
		{
			Singleton<NativeManager>.Instance.achivementComplete(4);
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_win"),1f);
		gameResultTxt.text = "关 卡      " + Vars.selectStage.ToString();

		Time.timeScale = Vars.startTimeScale;
		gameEnd = true;
		ballPos.transform.localPosition = new Vector2(ballPos.transform.localPosition.x,2000f);
		// isShot stays true so no aiming or item use can happen behind the result panel.
		isShot = true;

		yield return new WaitForSeconds(0.1f*Time.timeScale);
		

		if(Vars.selectStage == 10 ||
		   Vars.selectStage == 30 ||
		   Vars.selectStage == 100 ||
		   Vars.selectStage == 150 ||
		   Vars.selectStage == 200)
		{
			// On a milestone stage that had no stars yet, the result opens without the banner ad.
			if(Vars.starArr[Vars.selectStage-1] == 0)
			{
				showResultPanelWithoutAds();
			}
			else
			{
				showResultPanel();
			}
		}
		else
		{
			showResultPanel();
		}
		
		result_star.SetActive(true);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jo = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
			jo.CallStatic("SceneNum", "S_SUCCESS");
		}
		result_star.transform.Find("star_1").GetComponent<UISprite>().enabled = false;
		result_star.transform.Find("star_2").GetComponent<UISprite>().enabled = false;
		result_star.transform.Find("star_3").GetComponent<UISprite>().enabled = false;

		// On the highest unlocked stage the next button is dimmed and its collider turned off.
		if(Vars.maxStage == Vars.selectStage)
		{
			result_star.transform.Find("next").GetComponent<UISprite>().alpha = 0.5f;
			result_star.transform.Find("next").GetComponent<BoxCollider>().enabled = false;
		}

		result_continue.SetActive(false);
		result_fail.SetActive(false);

		AndroidGoogleAnalytics.Instance.SendEvent("STAGE RESULT",Vars.selectStage.ToString(),"CLEAR ",1);

		yield return new WaitForSeconds(0.3f);
		Singleton<LoadVars>.Instance.saveStar(starObj.getStar(score));
		if(starObj.getStar(score) > 0)
		{
			result_star.transform.Find("star_1").GetComponent<UISprite>().enabled = true;
			result_star.transform.Find("star_1").GetComponent<Animation>().Play("StarEff");
			yield return new WaitForSeconds(0.3f);
		}
		if(starObj.getStar(score) > 1)
		{
			result_star.transform.Find("star_2").GetComponent<UISprite>().enabled = true;
			result_star.transform.Find("star_2").GetComponent<Animation>().Play("StarEff");
			yield return new WaitForSeconds(0.3f);
		}
		if(starObj.getStar(score) > 2)
		{
			result_star.transform.Find("star_3").GetComponent<UISprite>().enabled = true;
			result_star.transform.Find("star_3").GetComponent<Animation>().Play("StarEff");
			yield return new WaitForSeconds(0.3f);
		}
	}

	void showResultPanel()
	{
		Singleton<AdMobManager>.Instance.bannerShow_2();
		resultPanel.SetActive(true);
	}

	void showResultPanelWithoutAds()
	{
		resultPanel.SetActive(true);
	}

	/// <summary>
	/// Picks an interstitial or a banner by stage band and Vars.playTime. For example, stage 25
	/// with playTime 3 shows the interstitial. Then it restarts the stage half a real second later.
	/// </summary>
	void replay()
	{
		if(Vars.selectStage <= 10)
		{
			if(Vars.playTime >= 4)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else if(Vars.selectStage <= 30)
		{
			if(Vars.playTime >= 3)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else if(Vars.selectStage <= 150)
		{
			if(Vars.playTime >= 2)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else
		{
			if(Vars.playTime >= 1)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Invoke("gameInit",0.5f);
	}
	/// <summary>
	/// Uses the same ad rule as replay, then advances the stage number and reloads level data after
	/// the delay.
	/// </summary>
	void nextStage()
	{
		if(Vars.selectStage <= 10)
		{
			if(Vars.playTime >= 4)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else if(Vars.selectStage <= 30)
		{
			if(Vars.playTime >= 3)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else if(Vars.selectStage <= 150)
		{
			if(Vars.playTime >= 2)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		else
		{
			if(Vars.playTime >= 1)
			{
				Singleton<AdMobManager>.Instance.ShowInterstitialAd();
			}
			else
			{
				Singleton<AdMobManager>.Instance.bannerShow_1();
			}
		}
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Vars.selectStage ++;
		Invoke("loadStage",0.5f*Time.timeScale);
		Vars.checkPlay ++;
	}

	void pauseGame()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Invoke("pause",0.1f*Time.timeScale);
	}

	void resumeGame()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Invoke("resume",0.1f*Time.timeScale);
	}
	void goHome()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Invoke("home",0.1f*Time.timeScale);
	}
	/// <summary>
	/// Pause is ignored after the game ends or while the shop is open. Vars.pause also holds back
	/// the launch coroutine.
	/// </summary>
	void pause()
	{
		if(gameEnd)
		{
			return;
		}
		if(isShop)
		{
			return;
		}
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
		SceneManager.LoadScene("STAGE");
	}
	#region day
	/// <summary>
	/// Cycles the colour theme and wraps to 0 after the last one. It saves the choice and recolours
	/// the marker and every ball in flight.
	/// </summary>
	void changeDay()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		Vars.colorNum ++;
		if(Vars.colorNum == ColorManager.minColor.Length)
		{
			Vars.colorNum = 0;
		}

		PlayerPrefs.SetInt("colorNum",Vars.colorNum);
		setDay();

		ballPos.GetComponent<UISprite>().color = ColorManager.ballColor[Vars.colorNum];

		for(int i=0;i<ballList.Count;i++)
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
	/// Sets item labels and shows either the owned count (for example "x3") or the coin price with
	/// its coin icon, shifting the text to make room for the icon.
	/// </summary>
	void setItem()
	{
		item_hpDown.GetComponentsInChildren<UILabel>()[1].text = "全屏炸弹";
		item_addBall.GetComponentsInChildren<UILabel>()[1].text = "增加小虫";
		item_powerUp.GetComponentsInChildren<UILabel>()[1].text = "能量提升";
		undoBtn.GetComponentsInChildren<UILabel>()[1].text = "重发";
		if(Vars.hpDown > 0)
		{
			item_hpDown.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
			item_hpDown.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.hpDown;
			item_hpDown.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0f,-29f,0f);
		}
		else
		{
			item_hpDown.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
			item_hpDown.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
			item_hpDown.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15f,-29f,0f);
		}

		if(Vars.addBall > 0)
		{
			item_addBall.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
			item_addBall.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.addBall;
			item_addBall.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0f,-29f,0f);
		}
		else
		{
			item_addBall.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
			item_addBall.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
			item_addBall.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15f,-29f,0f);
		}

		if(Vars.powerUp > 0)
		{
			item_powerUp.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
			item_powerUp.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.powerUp;
			item_powerUp.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0f,-29f,0f);
		}
		else
		{
			item_powerUp.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
			item_powerUp.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "100";
			item_powerUp.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15f,-29f,0f);
		}

		if(Vars.undo > 0)
		{
			undoBtn.transform.Find("coinImg").GetComponent<UISprite>().enabled = false;
			undoBtn.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "x" + Vars.undo;
			undoBtn.transform.Find("itemCountTxt").transform.localPosition = new Vector3(0f,-29f,0f);
		}
		else
		{
			undoBtn.transform.Find("coinImg").GetComponent<UISprite>().enabled = true;
			undoBtn.transform.Find("itemCountTxt").GetComponent<UILabel>().text = "50";
			undoBtn.transform.Find("itemCountTxt").transform.localPosition = new Vector3(15f,-29f,0f);
		}
	}

	void shopOpen()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		shopInit();
	}

	/// <summary>
	/// Opens the purchase screen through a native Android call; on other platforms it does nothing.
	/// </summary>
	void shopInit()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jo = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
			jo.CallStatic("ShowMsg");
		}
	}

	void setCoin()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		if(shopType == 1)
		{
			return;
		}
		else
		{
			shopType = 1;
			shopInit();
		}
	}

	void setPack()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		if(shopType == 2)
		{
			return;
		}
		else
		{
			shopType = 2;
			shopInit();
		}
	}

	/// <summary>
	/// If the game was paused when the shop opened, pauseGame runs again after closing so the pause
	/// panel stays up.
	/// </summary>
	void closeShop()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);
		isShop = false;
		shopPanel.SetActive(false);
		if(Vars.pause)
		{
			pauseGame();
		}
	}

	void buyCoin(GameObject obj)
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);

		// The product index is the single digit at position 7 of the button's name, and is sent to
		// native code as, for example, "3-3".
		buyIdx = int.Parse(obj.name.Substring(7,1));
		isPuchase = true;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jo = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
			jo.CallStatic("doBuyPro", buyIdx + "-3");
		}
	}

	/// <summary>
	/// Credits the product stored in buyIdx. Indexes 1–9 map to coin amounts, 7 and 8 also add 3 or
	/// 15 of each item, and 9 sets the flag that stops the double-chance offer.
	/// </summary>
	public void puchaseComplete()
	{
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"),1f);
		int  giveCoin = 0;
		switch(buyIdx)
		{
		case 1:
			giveCoin = 300;
			break;
		case 2:
			giveCoin = 550;
			break;
		case 3:
			giveCoin = 1150;
			break;
		case 4:
			giveCoin = 3600;
			break;
		case 5:
			giveCoin = 6250;
			break;
		case 6:
			giveCoin = 15000;
			break;
		case 7:
			giveCoin = 500;
			break;
		case 8:
			giveCoin = 2000;
			break;
		case 9:
			giveCoin = 2300;
			PlayerPrefs.SetInt("buyDouble",1);
			break;
		}

		Vars.coin = Vars.coin + giveCoin;
		PlayerPrefs.SetInt("coin",Vars.coin);
		checkCoin();

		if(buyIdx == 7)
		{
			Vars.addBall = Vars.addBall + 3;
			Vars.hpDown = Vars.hpDown + 3;
			Vars.powerUp = Vars.powerUp + 3;
			PlayerPrefs.SetInt("hpDown",Vars.hpDown);
			PlayerPrefs.SetInt("powerUp",Vars.powerUp);
			PlayerPrefs.SetInt("addBall",Vars.addBall);
			setItem();
		}
		else if(buyIdx == 8)
		{
			Vars.addBall = Vars.addBall + 15;
			Vars.hpDown = Vars.hpDown + 15;
			Vars.powerUp = Vars.powerUp + 15;
			PlayerPrefs.SetInt("hpDown",Vars.hpDown);
			PlayerPrefs.SetInt("powerUp",Vars.powerUp);
			PlayerPrefs.SetInt("addBall",Vars.addBall);
			setItem();
		}

		doubleChanceObj.SetActive(false);
	}

	/// <summary>
	/// Failure and cancel both show a message for 2 s and then clear the purchase lock in
	/// closeResult.
	/// </summary>
	void puchaseFailed()
	{
		doubleChanceObj.SetActive(false);
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"),1f);
		shopResultPanel.SetActive(true);
		resultTxt.text = "PUCHASE\nFAILED!!" + "\n\n" + "TRY AGAIN";
		Invoke("closeResult",2f);
	}

	void puchaseCancel()
	{
		doubleChanceObj.SetActive(false);
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"),1f);
		shopResultPanel.SetActive(true);
		resultTxt.text = "PUCHASE\nCANCEL!!";
		Invoke("closeResult",2f);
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
		gameOverCoinTxt.text = Vars.coin.ToString();
	}

	/// <summary>
	/// Shows the review prompt once ever, using the stored review flag.
	/// </summary>
	void showReview()
	{
		if(PlayerPrefs.GetInt("review") > 0)
		{
			return;
		}
		PlayerPrefs.SetInt("review",1);
		isReview = true;
		reviewPanel.SetActive(true);
	}

	void closeReview()
	{
		reviewPanel.SetActive(false);
		isReview = false;
	}

	void reviewYes()
	{
		PlayerPrefs.SetInt("review",1);
		Invoke("closeReview",0.3f);
	}

	void reviewNo()
	{
		Invoke("closeReview",0.3f);
	}

	/// <summary>
	/// Shows the double-chance pack only if it was not bought, the stage is at least 20, and it has
	/// been shown fewer than 5 times across sessions. Each showing is counted.
	/// </summary>
	void viewDoubleChance()
	{
		int viewDoubleCount = PlayerPrefs.GetInt("viewDoubleCount");
		if(PlayerPrefs.GetInt("buyDouble")>0)
		{
			return;
		}
		if(Vars.selectStage < 20)
		{
			return;
		}
		if(viewDoubleCount >= 5)
		{
			return;
		}
		viewDoubleCount++;
		PlayerPrefs.SetInt("viewDoubleCount",viewDoubleCount);
		doubleChanceObj.SetActive(true);
		
		doubleChanceCostTxt.text = Vars.iapCost[8];

		doubleChanceObj.transform.localScale = new Vector3(0f,0f,1f);
		doubleChanceObj.GetComponent<Animation>().Play("doubleChance");

	}

	void buyDoubleChance()
	{
		shopInit();
		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_btn"),1f);

		buyIdx = 9;
		isPuchase = true;
		Singleton<NativeManager>.Instance.Puchase(buyIdx,this.gameObject);

	}
	void share()
	{
	}

	//결제시도 받기
	public void puchaseCallBack(string str)
	{
		string[] temp = str.Split('-');

		int shopCount = Convert.ToInt32(temp[0]);
		bool cancel = Convert.ToInt32(temp[1]) != 0;

		Singleton<AudioManager>.Instance.Play(Vars.soundSource.getSnd("snd_shopResult"),1f);
		
		Debug.Log(shopCount + "  puchaseComplete");

		int  giveCoin = 0;
		if(shopCount == 7)
		{
			giveCoin = 1200;
		}
		else if(shopCount == 8)
		{
			giveCoin = 2800;
		}
		
		Vars.coin = Vars.coin + giveCoin;
		PlayerPrefs.SetInt("coin",Vars.coin);

		if(!cancel)
		{
			checkCoin();
		}
	}
}
