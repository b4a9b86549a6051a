/*
 * Holds game-wide static state shared across scenes and managers: saved settings and inventory,
 * stage progress, speed-up time scales, references to the active mode managers, and scratch values
 * for collisions and undo.
 */
using LitJson;

class Vars
{
    public static float screenWid = 0;
    public static SoundSource soundSource = null;

    public static bool offerwallReady = false;
    public static int getCurrency = 0;

    public static int snd = 0;
    public static int bgm = 0;
    public static int colorNum = 0;
    public static bool pause = false;
    public static int coin = 0;
    public static int addBall = 0;
    public static int powerUp = 0;
    public static int hpDown = 0;
    public static int undo = 0;
    /// <summary>
    /// A 1-based stage number; star saving indexes starArr with selectStage - 1.
    /// </summary>
    public static int selectStage = 0;
    /// <summary>
    /// The length starArr is resized to at startup, which caps how many stages keep their stars.
    /// </summary>
    public static int maxStage = 660;
    public static int oneShotBest = 0;
    public static int classicBest = 0;
    public static int multiPoint = 0;
    /// <summary>
    /// A placeholder until startup replaces it with an array of maxStage entries.
    /// </summary>
    public static int[] starArr = new int[1];
    public static int starCount = 0;
    public static int power = 1;
    public static float startTimeScale = 1.0f;
    public static float firstSpeedUpTimeScale = 1.6f;
    public static float secondSpeedUpTimeScale = 2.2f;
    public static GameManager gameManager = null;
    public static OneShotManager oneShotManager = null;
    public static ClassicManager classicManager = null;
    public static MultiManager multiManager = null;
    public static string[] iapCost = {"￥2.00", "￥3.00", "￥5.00", "￥12.00", "￥20.00", "￥30.00", "￥10.00", "￥20.00", "￥10.00"};
    public static int playTime = 0;
    public static int checkPlay = 0;
    public static float timeStep = 0.06f;
    public static BRICK[,] bricksArr = new BRICK[1, 1];

    /// <summary>
    /// When true, Levels.Load downloads stage files instead of reading bundled ones.
    /// </summary>
    public static bool isTest = false;
    public static int testStage = 1000;
}

class TRIGGER_VARS
{
    public static float gap = 30;
    public static float gap_tri = 30;
    public static float ballx;
    public static float bally;
    public static float brickx;
    public static float bricky;
}

class UNDO_DATA
{
    public static int ballCount = 0;
    public static int[,] undoBrick = new int[1, 1];
}
