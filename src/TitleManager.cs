using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleManager : MonoBehaviour {

	public GameObject btnPanel;
	public GameObject shopPanel;
	public GameObject dailyPanel;
	public GameObject exitPanel;
	public GameObject optionPanel;
	public GameObject bg;
	public GameObject tapjoyBtn;

	public UILabel shopCoinTxt;
	public UILabel starCountTxt;
	public UILabel multiPointTxt;
	public UILabel coinCountTxt;
	public UILabel classicScoreTxt;
	
	public UISprite sndImg;
	bool isOption = false;



	//SubGames
	public GameObject coinPanel;
	public GameObject packPanel;
	public GameObject resultPanel;
	public UISprite coinBtn;
	public UISprite packBtn;
	public UILabel resultTxt;

	int shopType = 1;
	bool isShop = false;
	int buyIdx = 0;
	bool isPuchase = false;

	bool isDaily = false;
	bool isExit = false;




	void Awake() {
		if (Vars.screenWid == 0f) {
			Singleton<LoadVars>.Instance.Init ();
		}

		bg.transform.localScale = new Vector3 (Vars.screenWid, 1f, 1f);
	}

	
	
	void Start() {
		btnPanel.SetActive (true);
		shopPanel.SetActive (false);
		dailyPanel.SetActive (false);
		exitPanel.SetActive (false);
		optionPanel.SetActive (false);

		checkCoin ();
		checkDaily ();
		setSnd ();

		starCountTxt.text = "";
		multiPointTxt.text = "";
		coinCountTxt.text = Vars.coin.ToString();
		classicScoreTxt.text = "";

		btnPanel.GetComponentsInChildren<UILabel>()[3].text = "";
		btnPanel.GetComponentsInChildren<UISprite>()[2].width = 0;
		btnPanel.GetComponentsInChildren<UISprite>()[2].height = 0;
		
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_MAIN");
		}
		#endif
	}
	
	void Update() {
		
		if (isPuchase) return;

		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (isDaily) {
				closeDaily();
			} else if (isShop) {
				closeShop();
			} else if (isOption) {
				closeOption();
			} else {
				gameExit();
			}
		}


		if (Vars.getCurrency > 0) {
			Vars.coin += Vars.getCurrency;
			PlayerPrefs.SetInt ("coin", Vars.coin);
			Vars.getCurrency = 0;
			checkCoin();
		}
	}
	

	void checkCoin() {
		shopCoinTxt.text = Vars.coin.ToString ();
		coinCountTxt.text = Vars.coin.ToString ();
	}
	

	void goStage() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		SceneManager.LoadScene ("STAGE");
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_STAGE");
		}
		#endif
	}
	
	void goAcade() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		SceneManager.LoadScene ("CLASSIC");
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_CLASSIC");
		}
		#endif
	}
	
	void goBattle() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		SceneManager.LoadScene ("ONESHOT");
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_ONESHOT");
		}
		#endif
	}

	void oneShotGame() {
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("ShowDHM");
		}
		#endif
	}

	void setSnd() {

		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("Snd", "" + Vars.snd);
		}
		#endif

		if (Vars.snd == 0) {
			sndImg.spriteName = "buttonicon_sound_01";
		} else {
			sndImg.spriteName = "buttonicon_sound_02";
		}
	}
	
	void setSound() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		if (Vars.snd == 0) {
			Vars.snd = 1;
		} else {
			Vars.snd = 0;
		}
		PlayerPrefs.SetInt ("snd", Vars.snd);
		setSnd ();
	}
	
	void showRank() {
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("doExit");
		}
		#endif
	}
	
	void showAchive() {
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("ShowPac10");
		}
		#endif
	}


	void openShop() {
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("ShowPac20");
		}
		#endif
	}


	
	
	void openOption() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		optionPanel.SetActive (true);
		isOption = true;
	}
	
	void closeOption() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		optionPanel.SetActive (false);
		isOption = false;
	}

	void shopInit() {
		isShop = true;
		if (shopType == 1) {
			coinBtn.color = Color.white;
			packBtn.color = Color.gray;
			coinPanel.SetActive (true);
			packPanel.SetActive (false);
			GameObject.Find("buyBtn_1_cost").GetComponent<UILabel>().text = Vars.iapCost[0];
			GameObject.Find("buyBtn_2_cost").GetComponent<UILabel>().text = Vars.iapCost[1];
			GameObject.Find("buyBtn_3_cost").GetComponent<UILabel>().text = Vars.iapCost[2];
			GameObject.Find("buyBtn_4_cost").GetComponent<UILabel>().text = Vars.iapCost[3];
			GameObject.Find("buyBtn_5_cost").GetComponent<UILabel>().text = Vars.iapCost[4];
			GameObject.Find("buyBtn_6_cost").GetComponent<UILabel>().text = Vars.iapCost[5];
		} else if (shopType == 2) {
			coinBtn.color = Color.gray;
			packBtn.color = Color.white;
			coinPanel.SetActive (false);
			packPanel.SetActive (true);
			GameObject.Find("buyBtn_7_cost").GetComponent<UILabel>().text = Vars.iapCost[6];
			GameObject.Find("buyBtn_8_cost").GetComponent<UILabel>().text = Vars.iapCost[7];
		}
		resultPanel.SetActive (false);
	}
	void setCoin() {
		if (shopType == 1) return;
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		shopType = 1;
		shopInit ();
	}
	void setPack() {
		if (shopType == 2) return;
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		shopType = 2;
		shopInit ();
	}

	void closeShop() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		isShop = false;
		btnPanel.SetActive (true);
		shopPanel.SetActive (false);

		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_SHOP_CLOSE");
		}
		#endif
	}

	void buyCoin(GameObject obj) {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		
		buyIdx = int.Parse (obj.name.Substring (7, 1));
		
		isPuchase = true;
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("doBuyPro", buyIdx+"-0"); //0 not exit message
		}
		#endif
	}
	
	public void puchaseComplete() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_shopResult"), 1f);
		
		Debug.Log (buyIdx + "  puchaseComplete");
		
		int getCoin = 0;
		
		switch (buyIdx) {
		case 1: getCoin = 300;  break;
		case 2: getCoin = 550;  break;
		case 3: getCoin = 1150;  break;
		case 4: getCoin = 3600;  break;
		case 5: getCoin = 6250;  break;
		case 6: getCoin = 15000;  break;
		case 7: getCoin = 500;  break;
		case 8: getCoin = 2000;  break;
		}
		
		Vars.coin += getCoin;
		PlayerPrefs.SetInt ("coin", Vars.coin);

		checkCoin ();

		if (buyIdx == 7) {
			Vars.addBall += 3;
			Vars.hpDown += 3;
			Vars.powerUp += 3;
			PlayerPrefs.SetInt ("hpDown", Vars.hpDown);
			PlayerPrefs.SetInt ("powerUp", Vars.powerUp);
			PlayerPrefs.SetInt ("addBall", Vars.addBall);
		} else if (buyIdx == 8) {
			Vars.addBall += 15;
			Vars.hpDown += 15;
			Vars.powerUp += 15;
			PlayerPrefs.SetInt ("hpDown", Vars.hpDown);
			PlayerPrefs.SetInt ("powerUp", Vars.powerUp);
			PlayerPrefs.SetInt ("addBall", Vars.addBall);
		}
	}

	void puchaseFailed() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_shopResult"), 1f);
		Debug.Log (buyIdx + "  puchaseFailed");
		resultPanel.SetActive (true);
		resultTxt.text = "PUCHASE\nFAILED!!\n\nTRY AGAIN";
		Invoke ("closeResult", 2f);
	}
	
	void puchaseCancel() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_shopResult"), 1f);
		Debug.Log (buyIdx + "  puchaseCancel");
		resultPanel.SetActive (true);
		resultTxt.text = "PUCHASE\nCANCEL!!";
		Invoke ("closeResult", 2f);
	}

	void closeResult() {
		resultPanel.SetActive (false);
		isPuchase = false;
		buyIdx = 0;
	}

	void checkDaily() {
		int today = System.DateTime.Now.Year * 10000 + System.DateTime.Now.Month * 100 + System.DateTime.Now.Day;
		if (PlayerPrefs.GetInt ("day") == today) return;
		PlayerPrefs.SetInt ("day", today);
		dailyPanel.SetActive (true);
		isDaily = true;
		dailyPanel.GetComponent<DailyReward> ().showReward ();
	}

	void closeDaily() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		dailyPanel.SetActive (false);
		isDaily = false;
	}

	void gameExit() {
		if(isExit) {
			exitCancel();
		}else {
			exit ();
		}
	}

	void exit() {
		#if GPGS
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject unityClass = new AndroidJavaClass ("com.misatra.jbxpg.MainActivity");
			unityClass.CallStatic ("SceneNum", "S_EXIT");
		}
		#endif
	}

	void exitCancel() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		isExit = false;
		exitPanel.SetActive (false);
		Singleton<AdMobManager>.Instance.bannerShow_1 ();
	}

	void exitYes() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		isExit = false;
		Application.Quit ();
	}
	void exitNo() {
		exitCancel ();
	}
	void moreGame() {
	}
	

	void gameSave() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		Singleton<NativeManager>.Instance.gameSave ();
	}

	void gameLoad() {
		Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_btn"), 1f);
		Singleton<NativeManager>.Instance.gameLoad ();
	}


	public void puchaseCallBack(string str) {
		string[] strs = str.Split ('-');
		int idx = System.Convert.ToInt32(strs[0]);
		int retx = System.Convert.ToInt32(strs[1]);
		Debug.Log (idx + "  puchaseComplete");
		
		int getCoin = 0;

		switch (idx) {
		case   1: getCoin = 300;  break;
		case   2: getCoin = 550;  break;
		case   3: getCoin = 1150;  break;
		case   4: getCoin = 3600;  break;
		case   5: getCoin = 6250;  break;
		case   6: getCoin = 15000;  break;
		case   7: getCoin = 1200;  break; //1200
		case   8: getCoin = 2800;  break; //2800
		}

		Vars.coin += getCoin;
		PlayerPrefs.SetInt ("coin", Vars.coin);

		if (retx == 0) {
			Singleton<AudioManager>.Instance.Play (Vars.soundSource.getSnd("snd_shopResult"), 1f);
			coinCountTxt.text = Vars.coin.ToString();
		}
	}
}
