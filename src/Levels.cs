/*
 * Holds the currently loaded stage as a persistent singleton: Load resets the fields, then fills
 * them from a downloaded text file in test mode or from a bundled Resources text asset otherwise.
 * Both parsers read the same format: a JSON header with size and visible rows, a JSON line of star
 * thresholds, then comma-separated brick rows. When parsing ends, gameInit is sent to whichever
 * mode manager objects exist, and these then read w, h, cubes and the star values from here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class Levels : Singleton<Levels>
{
    public TextAsset data;
    StreamReader dataStream;
    FileStream file;
    public int w;
    public int h;
    public int star_1;
    public int star_2;
    public int star_3;
    public int showLine;
    public int startLine;
    /// <summary>
    /// Indexed [column, row]; both loaders allocate 11 columns regardless of w.
    /// </summary>
    public int[,] cubes = new int[1, 1];
    /// <summary>
    /// Used when the header has no startBall key.
    /// </summary>
    public int startBall = 50;
    string dataURL = "http://levels.example/BRICK_BREAKE2/";

    void Start()
    {
        // Keeps this object, and so the loaded stage data, across scene loads.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Mirrors rows top to bottom using the current w and h; e.g. with h 5, row 0 takes row 4 and
    /// row 4 takes row 0. It must run after a load has set w and h.
    /// </summary>
    public void cubesInverse()
    {
        int[,] flipped = new int[w, h];
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                flipped[i, j] = cubes[i, (h - 1) - j];
            }
        }
        cubes = flipped;
    }

    public void Load(int stage)
    {
        // Clears the previous stage first, so a failed or missing load leaves an empty stage
        // rather than stale data.
        showLine = 0;
        startLine = 0;
        star_1 = 0;
        star_2 = 0;
        star_3 = 0;
        cubes = new int[1, 1];
        w = 0;
        h = 0;

        // The test path is asynchronous: its fields are filled and gameInit is sent only once the
        // download finishes. The local path completes before Load returns.
        if (Vars.isTest)
        {
            dataURL = "http://levels.example/BRICK_BREAKE2/";
            string fileName = dataURL + stage.ToString() + ".txt";
            StartCoroutine(GetData(fileName));
        }
        else
        {
            LoadLocal(stage);
        }
    }

    IEnumerator GetData(string filename)
    {
        WWW www = new WWW(filename);

        yield return www;

        // On a failed download only a log line is written, and no manager receives gameInit.
        if (www.error != null)
        {
            Debug.Log("ERROR -----------------------------------------------------");
        }
        else
        {
            using (var sr = new FastStringReader(www.text))
            {
                bool isFinish = false;
                int cnt = 0;
                while (!isFinish)
                {
                    string line = sr.ReadLine();
                    // A missing line, or one under three characters, ends the file, so a blank
                    // line stops parsing.
                    if (line == null || line.Length < 3)
                    {
                        isFinish = true;
                        sr.Close();

                        if (GameObject.Find("GameManager"))
                        {
                            GameObject.Find("GameManager").SendMessage("gameInit");
                        }

                        if (GameObject.Find("OneShotManager"))
                        {
                            GameObject.Find("OneShotManager").SendMessage("gameInit");
                        }

                        if (GameObject.Find("ClassicManager"))
                        {
                            GameObject.Find("ClassicManager").SendMessage("gameInit");
                        }

                        if (GameObject.Find("MultiManager"))
                        {
                            GameObject.Find("MultiManager").SendMessage("gameInit");
                        }

                        break;
                    }

                    if (cnt == 0)
                    {
                        var readTextData = JsonMapper.ToObject(line);
                        w = int.Parse(readTextData["w"].ToString());
                        h = int.Parse(readTextData["h"].ToString());
                        showLine = int.Parse(readTextData["show"].ToString());
                        // Clamps the visible row count; e.g. h 30 with show 40 gives showLine 30
                        // and startLine 0, while h 30 with show 10 gives startLine 20.
                        if (showLine > h)
                        {
                            showLine = h;
                        }
                        cubes = new int[11, h];
                        startLine = h - showLine;
                        // Looks for the key in the raw line because the header may omit it;
                        // without it the default of 50 applies.
                        if (line.Contains("startBall"))
                        {
                            startBall = int.Parse(readTextData["startBall"].ToString());
                        }
                        else
                        {
                            startBall = 50;
                        }
                    }
                    else if (cnt == 1)
                    {
                        var readStar = JsonMapper.ToObject(line);
                        star_1 = int.Parse(readStar["star_1"].ToString());
                        star_2 = int.Parse(readStar["star_2"].ToString());
                        star_3 = int.Parse(readStar["star_3"].ToString());
                    }
                    else
                    {
                        // Rows end with a trailing comma, so the last, empty token is skipped.
                        // Brick rows begin on the file's third line, hence cnt - 2.
                        string[] token = line.Split(","[0]);
                        for (int j = 0; j < token.Length - 1; j++)
                        {
                            cubes[j, cnt - 2] = int.Parse(token[j]);
                        }
                    }

                    cnt++;
                }
            }
        }
    }

    /// <summary>
    /// Synchronous loader for bundled map assets named by stage number. It resets only w and h and
    /// relies on Load for the other fields.
    /// </summary>
    public void LoadLocal(int stage)
    {
        w = 0;
        h = 0;

        data = Resources.Load("map/" + stage, typeof(TextAsset)) as TextAsset;

        // A missing map resource returns with w and h at 0 and sends no gameInit.
        if (data == null)
        {
            return;
        }

        using (var sr = new FastStringReader(data.text))
        {
            bool isFinish = false;
            int cnt = 0;
            while (!isFinish)
            {
                string line = sr.ReadLine();
                if (line == null || line.Length < 3)
                {
                    isFinish = true;
                    sr.Close();

                    if (GameObject.Find("GameManager"))
                    {
                        GameObject.Find("GameManager").SendMessage("gameInit");
                    }

                    if (GameObject.Find("OneShotManager"))
                    {
                        GameObject.Find("OneShotManager").SendMessage("gameInit");
                    }

                    if (GameObject.Find("ClassicManager"))
                    {
                        GameObject.Find("ClassicManager").SendMessage("gameInit");
                    }

                    if (GameObject.Find("MultiManager"))
                    {
                        GameObject.Find("MultiManager").SendMessage("gameInit");
                    }

                    break;
                }

                if (cnt == 0)
                {
                    var readTextData = JsonMapper.ToObject(line);
                    w = int.Parse(readTextData["w"].ToString());
                    h = int.Parse(readTextData["h"].ToString());
                    showLine = int.Parse(readTextData["show"].ToString());
                    if (showLine > h)
                    {
                        showLine = h;
                    }
                    cubes = new int[11, h];
                    startLine = h - showLine;
                    if (line.Contains("startBall"))
                    {
                        startBall = int.Parse(readTextData["startBall"].ToString());
                    }
                    else
                    {
                        startBall = 50;
                    }
                }
                else if (cnt == 1)
                {
                    var readStar = JsonMapper.ToObject(line);
                    star_1 = int.Parse(readStar["star_1"].ToString());
                    star_2 = int.Parse(readStar["star_2"].ToString());
                    star_3 = int.Parse(readStar["star_3"].ToString());
                }
                else
                {
                    string[] token = line.Split(","[0]);
                    for (int j = 0; j < token.Length - 1; j++)
                    {
                        cubes[j, cnt - 2] = int.Parse(token[j]);
                    }
                }

                cnt++;
            }
        }
    }
}
