/*
 * Builds the stage-select grid. On Start it clears the children of btns, spawns one StageBtn per
 * stage up to Vars.maxStage, sets each button's lock, current or star state from Vars.starArr, and
 * lays the buttons out four per row. It then aims the spring panel at the row of the first
 * unstarred stage. Awake loads the shared variables first if the screen width is still zero. Stage
 * buttons reach setStage by message, which stores the stage and loads GAME; Escape loads TITLE.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SelectStagePanel : MonoBehaviour {
	
	public GameObject btns;
	public GameObject btnPrefab;
	public GameObject bg;
	public SpringPanel spring;
	public UISprite dragBg;
	
	/// <summary>
	/// This one-slot array is a placeholder; Start replaces it with an array of maxStage slots.
	/// </summary>
	StageBtn[] stagebtns = new StageBtn[1];
	
	
	void Awake() {
		if (Vars.screenWid == 0f) {
			Singleton<LoadVars>.Instance.Init ();
		}

		bg.transform.localScale = new Vector3 (Vars.screenWid, 1f, 1f);
	}
	void Start () {
		foreach (Transform tf in btns.transform) {
			Destroy (tf.gameObject);
		}

		if (Vars.isTest) {
			Vars.maxStage = Vars.testStage;
		}

		stagebtns = new StageBtn[Vars.maxStage];

		float startX = -240;
		float startY = 320;
		float ofsetX = 160;

		// The first zero-star stage after a starred one becomes current and sets isLock; every
		// later zero-star stage is locked until a starred stage clears the flag.
		bool isLock = false;
		int curStage = 0;

		for (int i = 0; i < Vars.maxStage; i++) {
			GameObject Obj = NGUITools.AddChild(btns, btnPrefab);
			Obj.name = "STAGE "+(i+1).ToString();
			StageBtn stageBtn = Obj.GetComponent<StageBtn>();
			stageBtn.stageNum = i+1;
			stagebtns[i] = stageBtn;

			int star = 0;
			if (i < Vars.starArr.Length) {
				star = Vars.starArr[i];
			}

			if (star > 0) {
				isLock = false;
				stageBtn.stageSet(star, isLock, false);
			} else {
				if (isLock == false) {
					isLock = true;
					curStage = i+1;
					stageBtn.stageSet(star, false, true);
				} else {
					stageBtn.stageSet(star, true, false); //lock
				}
			}

			// For example, i=4 starts row two and moves y from 320 to 150. The column is i%4, so x
			// runs -240, -80, 80, 240.
			if (i > 0 && i % 4 == 0) {
				startY -= 170;
			}

			stageBtn.transform.localPosition = new Vector3 (startX + ((i%4) * ofsetX), startY, 0f);
		}

		// This uses integer division: 10 stages give 10/4*170 = 340, so a partial last row adds no
		// height.
		dragBg.height = Vars.maxStage / 4 * 170;

		if (Vars.isTest) {
			curStage = 500;
		}

		Debug.Log ("totalY " + (Vars.maxStage / 4 * 170));
		// For example, curStage 9 gives 8/4*170 = 340, then 320 after the offset. A curStage of 0,
		// when no stage is current, gives -1/4 = 0 because C# truncates toward zero.
		int y = (curStage-1)/4*170;
		if (curStage > 4) {
			y -= 20;
		}
		// The target is clamped to the total height minus 1020. With 40 stages that is 1700-1020 =
		// 680.
		if (y > (Vars.maxStage / 4 * 170) - 1020) {
			y = (Vars.maxStage / 4 * 170) - 1020;
		}
		spring.target.y = y;
		spring.enabled = true;

	}


	void setStage(int stageNum) {
		Singleton<AudioManager>.Instance.PlayBounce (Vars.soundSource.getSnd("snd_btn"), 1f);
		Vars.selectStage = stageNum;
		SceneManager.LoadScene ("GAME");
	}
	
	void backMenu() {
		Singleton<AudioManager>.Instance.PlayBounce (Vars.soundSource.getSnd("snd_btn"), 1f);
		SceneManager.LoadScene ("TITLE");
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			backMenu ();
		}
	}

	/// <summary>
	/// The argument is expected as "index-flag". For example, "8-0" adds 2800 coins, saves them and
	/// plays the shop sound. Indices other than 7 and 8 add nothing.
	/// </summary>
	public void puchaseCallBack(string str) {
		string[] strs = str.Split ('-');
		int idx = System.Convert.ToInt32(strs[0]);
		int retx = System.Convert.ToInt32(strs[1]);
		Debug.Log (idx + "  puchaseComplete");

		int getCoin = 0;

		switch (idx) {
		case   7: getCoin = 1200;  break;  //1200
		case   8: getCoin = 2800;  break;  //2800
		}

		Vars.coin += getCoin;
		PlayerPrefs.SetInt ("coin", Vars.coin);

		if (retx == 0) {
			Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_shopResult"), 1f);
		}
	}
}
