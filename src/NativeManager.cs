/*
 * Connects the game to Android services: it reads the device country, runs the in-app billing flow
 * through AndroidInAppPurchaseManager events, and turns player progress into JSON and back. A
 * purchase starts with a static Java call. The purchase result arrives in OnProductPurchased,
 * which either consumes the SKU or messages the object passed to Puchase. A successful consume
 * leads on to gameSave. When a snapshot loads, its JSON string is parsed into Vars and
 * PlayerPrefs, and then the TITLE scene is reloaded.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

using AdmobEssentials;
using UnionAssets.FLE;

public class NativeManager : Singleton<NativeManager>
{
  /// <summary>
  /// Becomes true only after billing has connected and the product details have been retrieved.
  /// </summary>
  public bool isInited = false;
  //---------------------------------------------
  private GameObject receiveObj;
  private int saveNum;
  /// <summary>
  /// Holds the lower-case country from the Java default Locale; it stays empty on every platform
  /// except Android.
  /// </summary>
  public string countryCode = string.Empty;

  /* BILLING SERVICE */
  public void Init(){
    getCountryCode();
  }

  /* Puchase Controller */
  private string tapjoyKey = "";

  private void getCountryCode(){
    if(Application.platform == RuntimePlatform.Android){
      using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale")){
        using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault")){
          // The using blocks dispose of both Java proxies as soon as the country string has been
          // read.
          countryCode = obj_Locale.Call<String>("getCountry").ToLower();
        }
      }
    }
  }
    //--------------------------------------------------------------
  private int autoLogin;

  /// <summary>
  /// Stores the auto-login flag and pushes the star count and both scores for the signed-in player.
  /// </summary>
  private void PlayerConnected(){
    autoLogin = 1;
    PlayerPrefs.SetInt("autoLogin", autoLogin);
    sendStar(Vars.starCount);
    sendScore(Vars.multiPoint);
    sendClassicScore(Vars.classicBest);
    // PlayerPrefs.GetInt returns 0 for a missing key, so gameLoad runs only on the first
    // connection ever recorded.
    if(PlayerPrefs.GetInt("loadGame") < 1){
      PlayerPrefs.SetInt("loadGame", 1);
      gameLoad();
    }
  }

  private void PlayerDisConnected(){
    autoLogin = 0;
    PlayerPrefs.SetInt("autoLogin", autoLogin);
  }

  private void setBilling(){
    // The handlers are subscribed before Connect, so the setup result cannot arrive with nobody
    // listening.
    AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;  
    AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
    AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
    AndroidInAppPurchaseManager.Client.Connect();
  }

  private void OnBillingConnected(BillingResult result) {
    // Removing itself makes this handler run once for each Connect call.
    AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
    if(result.IsSuccess){
      AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
      AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
    }
  }

  private void OnRetrieveProductsFinished(BillingResult result) {
    AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
    if(result.IsSuccess){
      isInited = true;
    }
  }

  private void OnProductPurchased(BillingResult result) {
    if(result.IsSuccess) {
      Debug.Log(result.Purchase.OrderId);
      // A successful result is consumed only when its order id contains "GPA."; any other id is
      // reported as a failure.
      if ( result.Purchase.OrderId.Contains("GPA.")){
        consume(result.Purchase.SKU);
      }else{
          puchaseFailed();
      }
    }else {
      // For a failed result, response 7 is still consumed like a success, -1005 is reported as a
      // cancel, and every other code is reported as a failure.
      if(result.response == 7){
        consume(result.Purchase.SKU);
      }else if(result.response == -1005){
        puchaseCancel();
      }else{
        puchaseFailed();
      }
    }
  }

  private void OnProductConsumed(BillingResult result) {
    if(result.IsSuccess){
      // Only a successful consume goes on to complete the purchase and save.
      OnProcessingConsumeProduct(result.Purchase);
    }
  }

  private void OnProcessingConsumeProduct(GooglePurchaseTemplate Purchase) {
    puchaseComplete();
  }

  private void puchaseCancel(){
    // SendMessage calls the method with this name on every script of the object given to Puchase,
    // so Puchase must have run before any result arrives.
    receiveObj.SendMessage("puchaseCancel");
  }

  private void puchaseFailed(){
    receiveObj.SendMessage("puchaseFailed");
  }

  public void puchaseComplete(){
    gameSave();
  }

/*==============================*/
/*빌링구입*/
  public void Puchase(int idx, GameObject receiver){
    // The receiver is kept so that later asynchronous billing callbacks know which object to
    // notify.
    receiveObj = receiver;
    if(Application.platform == RuntimePlatform.Android){
      AndroidJavaClass jc = new AndroidJavaClass("com.misatra.jbxpg.MainActivity");
      // The Java side gets the index joined with "-4", so idx 3 sends "3-4".
      jc.CallStatic("doBuyPro", idx + "-4");
    }
  }

  public void consume(string SKU){
    AndroidInAppPurchaseManager.Client.Consume(SKU);
  }

  private bool isConnected(){
    return false;
  }
/*----------------*/
/*LeaderBoard*/
  public void openLeaderBoard(){
  }

  public void sendStar(int starCount){
  }

  public void sendScore(int point){
  }

  public void sendClassicScore(int score){
  }

  public void openAchivement(){
  }

  public void achivementComplete(int idx){
  }
/*------------------*/
/*SnapShot*/
  private string[] achivementIds = {"", "", "", "", ""};

  public void gameSave(){
    if(isConnected()){
      StartCoroutine(MakeScreenshotAndSaveGameData());
    }
  }
  private Texture2D Screenshot;

  IEnumerator MakeScreenshotAndSaveGameData(){
    // ReadPixels reads the current frame buffer, so it has to wait until rendering for this frame
    // has finished.
    yield return new WaitForEndOfFrame();
    var width = 2;
    var height = 2;
    Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
    // Copies a 2x2 block from the screen's bottom-left corner into the texture; Apply then uploads
    // it.
    Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    Screenshot.Apply();
    getSaveData();
  }

  void ActionGameSaveResult(GP_SpanshotLoadResult result) {
  }

  private string getSaveData(){
    // Builds the JSON by hand and quotes every value as a string, for example coin 150 becomes
    // "coin":"150", which setLoadData parses back with int.Parse.
    string saveJson = "{";
    saveJson = saveJson + "\"snd\":\""+Vars.snd+"\",";
    saveJson = saveJson + "\"colorNum\":\""+Vars.colorNum+"\",";

    int day = PlayerPrefs.GetInt("day");
    saveJson = saveJson + "\"day\":\""+day+"\",";

    saveJson = saveJson + "\"coin\":\""+Vars.coin+"\",";
    saveJson = saveJson + "\"addBall\":\""+Vars.addBall+"\",";
    saveJson = saveJson + "\"powerUp\":\""+Vars.powerUp+"\",";
    saveJson = saveJson + "\"hpDown\":\""+Vars.hpDown+"\",";
    saveJson = saveJson + "\"undo\":\""+Vars.undo+"\",";
    saveJson = saveJson + "\"oneShotBest\":\""+Vars.oneShotBest+"\",";
    saveJson = saveJson + "\"classicBest\":\""+Vars.classicBest+"\",";
    saveJson = saveJson + "\"multiPoint\":\""+Vars.multiPoint+"\",";
    int firstUndo = PlayerPrefs.GetInt("firstUndo");
    saveJson = saveJson + "\"firstUndo\":\""+firstUndo+"\",";
    string star = PlayerPrefs.GetString("star");
    saveJson = saveJson + "\"star\":\""+star+"\"";
    saveJson = saveJson + "}";
    Debug.Log("save:"+saveJson);
    return saveJson;
  }
  
  private string loadData = string.Empty;

  public void gameLoad(){
  }

  void ActionAvailableGameSavesLoaded(GooglePlayResult res) {
    Debug.Log("ActionAvailableGameSavesLoaded:"+res.IsSucceeded);
  }

  void ActionGameSaveLoaded(GP_SpanshotLoadResult res) {
    Debug.Log("ActionGameSaveLoaded:"+res.IsSucceeded);
    if (res.IsSucceeded) {
        // The snapshot's string data is expected to be JSON in the format getSaveData writes.
        loadData = res.Snapshot.stringData;
        setLoadData();
    }
  }

  void setLoadData(){
    Debug.Log("loadData:"+loadData);
    // Every key that getSaveData writes must be present, and the numeric ones must parse as ints,
    // or the restore stops partway with an exception.
    JsonData obj = JsonMapper.ToObject(loadData);
    Vars.snd = int.Parse(obj["snd"].ToString());
    PlayerPrefs.SetInt("snd", Vars.snd);
    Vars.colorNum = int.Parse(obj["colorNum"].ToString());
    PlayerPrefs.SetInt("colorNum", Vars.colorNum);

    Vars.coin = int.Parse(obj["coin"].ToString());
    PlayerPrefs.SetInt("coin", Vars.coin);
    Vars.addBall = int.Parse(obj["addBall"].ToString());
    PlayerPrefs.SetInt("addBall", Vars.addBall);
    Vars.powerUp = int.Parse(obj["powerUp"].ToString());
    PlayerPrefs.SetInt("powerUp", Vars.powerUp);
    Vars.hpDown = int.Parse(obj["hpDown"].ToString());
    PlayerPrefs.SetInt("hpDown", Vars.hpDown);
    Vars.undo = int.Parse(obj["undo"].ToString());
    PlayerPrefs.SetInt("undo", Vars.undo);
    Vars.oneShotBest = int.Parse(obj["oneShotBest"].ToString());
    PlayerPrefs.SetInt("oneShotBest", Vars.oneShotBest);
    Vars.classicBest = int.Parse(obj["classicBest"].ToString());
    PlayerPrefs.SetInt("classicBest", Vars.classicBest);
    Vars.multiPoint = int.Parse(obj["multiPoint"].ToString());
    PlayerPrefs.SetInt("multiPoint", Vars.multiPoint);
    
    int day = int.Parse(obj["day"].ToString());
    PlayerPrefs.SetInt("day", day);
    int firstUndo = int.Parse(obj["firstUndo"].ToString());
    PlayerPrefs.SetInt("firstUndo", firstUndo);
    string star = obj["star"].ToString();
    PlayerPrefs.SetString("star", star);
    // Vars and PlayerPrefs are written first so that LoadVars and the reloaded TITLE scene see the
    // restored values.
    Singleton<LoadVars>.Instance.Init();
    UnityEngine.SceneManagement.SceneManager.LoadScene("TITLE");
  }
}
