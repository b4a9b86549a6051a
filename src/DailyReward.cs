/*
 * Grants one reward per call from a seven-day cycle whose position is kept under the PlayerPrefs
 * key "daily". It saves the raised counts in Vars and PlayerPrefs and lights up the days claimed
 * so far.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {

	public GameObject check;
	public GameObject[] objs = new GameObject[7];

	public void showReward(){
	
		for (int i = 0 ; i < objs.Length ;i++) {
			objs[i].GetComponent<UISprite>().alpha = 0.6f;
		}

		// A missing key reads as 0, so the first claim gives the first day's reward.
		int num = PlayerPrefs.GetInt("daily");

		if (num == 0) {
			Vars.hpDown++;
			PlayerPrefs.SetInt("hpDown",Vars.hpDown);
		} else if (num == 1) {
			Vars.addBall++;
			PlayerPrefs.SetInt("addBall",Vars.addBall);
		} else if (num == 2) {
			Vars.powerUp++;
			PlayerPrefs.SetInt("powerUp",Vars.powerUp);
		} else if (num == 3) {
			Vars.coin += 100;
			PlayerPrefs.SetInt("coin",Vars.coin);
		} else if (num == 4) {
			Vars.hpDown++;
			Vars.hpDown++;
			PlayerPrefs.SetInt("hpDown",Vars.hpDown);
		} else if (num == 5) {
			Vars.powerUp++;
			PlayerPrefs.SetInt("powerUp",Vars.powerUp);
			Vars.addBall++;
			PlayerPrefs.SetInt("addBall",Vars.addBall);
		} else if (num == 6) {
			Vars.coin += 300;
			PlayerPrefs.SetInt("coin",Vars.coin);
		}

		check.transform.localPosition = objs[num].transform.localPosition;

		// Days up to and including today are lit; with num 2 the first three become opaque cyan.
		for (int i = 0 ; i <= num ; i++) {
			objs[i].GetComponent<UISprite>().alpha = 1;
			objs[i].GetComponent<UISprite>().color = new Color(0,1,1,1);
		}

		// Wrapping at 7 keeps num a valid index into the seven objs entries, restarting the cycle
		// after day seven.
		num++;
		if (num == 7) {
			num = 0;
		}
		PlayerPrefs.SetInt("daily",num);
	}


}
