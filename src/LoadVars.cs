using UnityEngine;

public class LoadVars : Singleton<LoadVars>
{
    /// <summary>
    /// Restores settings and progress from PlayerPrefs; run once at startup before any stage loads.
    /// </summary>
    public void Init()
    {
        Time.timeScale = 1;

        // Screen width relative to a 9:16 portrait layout; e.g. 1080x1920 gives 1, a taller
        // 1080x2160 gives about 0.89.
        float offsetX = 16.0f / 9.0f;
        float global_ratio = (float)Screen.height / Screen.width;

        Vars.screenWid = offsetX / global_ratio;
        Debug.Log("Vars.screenWid : " + Vars.screenWid);

        Vars.bgm = PlayerPrefs.GetInt("bgm");
        Vars.snd = PlayerPrefs.GetInt("snd");
        Vars.colorNum = PlayerPrefs.GetInt("colorNum");

        Vars.starArr = new int[Vars.maxStage];
        for (int i = 0; i < Vars.starArr.Length; i++)
        {
            Vars.starArr[i] = 0;
        }

        string starString = PlayerPrefs.GetString("star");
        // Stars are saved as "a,b,c," so the final empty token is excluded by Length - 1; an empty
        // string gives no entries.
        string[] token = starString.Split(","[0]);
        Vars.starCount = 0;
        int starN = token.Length - 1;
        // Caps parsing at maxStage so a longer saved list cannot overrun starArr.
        if (starN > Vars.maxStage)
        {
            starN = Vars.maxStage;
        }
        for (int i = 0; i < starN; i++)
        {
            Vars.starArr[i] = int.Parse(token[i]);
            Vars.starCount += int.Parse(token[i]);
        }

        AdMobManager.Instance.Init();
        NativeManager.Instance.Init();

        Vars.coin = PlayerPrefs.GetInt("coin");
        Vars.addBall = PlayerPrefs.GetInt("addBall");
        Vars.powerUp = PlayerPrefs.GetInt("powerUp");
        Vars.hpDown = PlayerPrefs.GetInt("hpDown");
        Vars.undo = PlayerPrefs.GetInt("undo");

        int firstUndo = PlayerPrefs.GetInt("firstUndo");
        // First launch only: grants 3 undos and sets the flag so it is not granted again.
        if (firstUndo < 1)
        {
            PlayerPrefs.SetInt("firstUndo", 1);
            Vars.undo = 3;
            PlayerPrefs.SetInt("undo", Vars.undo);
        }

        Vars.oneShotBest = PlayerPrefs.GetInt("oneShotBest");
        Vars.classicBest = PlayerPrefs.GetInt("classicBest");
        Vars.multiPoint = PlayerPrefs.GetInt("multiPoint");

        Vars.checkPlay = 1;

        GameObject pool = Instantiate(Resources.Load("ObjectPool", typeof(GameObject))) as GameObject;
        pool.name = "ObjectPool";
    }

    /// <summary>
    /// Keeps the best star count for the selected stage; selectStage is 1-based and must be at
    /// least 1.
    /// </summary>
    public void saveStar(int getStar)
    {
        if (getStar > Vars.starArr[Vars.selectStage - 1])
        {
            Vars.starArr[Vars.selectStage - 1] = getStar;
            NativeManager.Instance.gameSave();
        }
        string saveString = string.Empty;
        Vars.starCount = 0;
        // Rewrites the whole list with a trailing comma, the format Init expects.
        for (int i = 0; i < Vars.starArr.Length; i++)
        {
            saveString += Vars.starArr[i] + ",";
            Vars.starCount += Vars.starArr[i];
        }
        PlayerPrefs.SetString("star", saveString);

        NativeManager.Instance.sendStar(Vars.starCount);
    }

    public void useCoin()
    {
        NativeManager.Instance.gameSave();
    }

    void Update()
    {
#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            Debug.Log("remove data");
            PlayerPrefs.DeleteAll();
        }
#endif
    }

    /// <summary>
    /// Only pause (state true) is forwarded; MultiManager is not notified.
    /// </summary>
    void OnApplicationPause(bool state)
    {
        if (state)
        {
            if (GameObject.Find("GameManager"))
            {
                GameObject.Find("GameManager").SendMessage("pause");
            }

            if (GameObject.Find("OneShotManager"))
            {
                GameObject.Find("OneShotManager").SendMessage("pause");
            }

            if (GameObject.Find("ClassicManager"))
            {
                GameObject.Find("ClassicManager").SendMessage("pause");
            }
        }
    }
}
