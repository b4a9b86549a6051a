/*
 * Shows progress toward the three score thresholds of the Levels singleton. set greys the stars,
 * empties the gauge and places stars 1 and 2 in proportion along a bar from -117 to 117. getScore
 * lights each star whose threshold the new score reaches and fills the gauge. getStar turns a
 * score into 0–3 stars.
 */
using UnityEngine;

public class StarObj : MonoBehaviour
{

	public UISprite starImg_1;
	public UISprite starImg_2;
	public UISprite starImg_3;
	public UISprite fillGuage;
	private int score;
		
		
	public void set ()
	{
		score = 0;
		fillGuage.fillAmount = 0f;
		starImg_1.color = Color.gray;
		starImg_2.color = Color.gray;
		starImg_3.color = Color.gray;

		// The cast avoids integer division. For example, star_1 300 and star_3 1000 give
		// 0.3*234-117 = -46.8.
		float x = (float)Singleton<Levels>.Instance.star_1 / Singleton<Levels>.Instance.star_3 * 234f - 117f;
		starImg_1.transform.localPosition = new Vector3 (x, 32f, 0f);

		float y = (float)Singleton<Levels>.Instance.star_2 / Singleton<Levels>.Instance.star_3 * 234f - 117f;
		starImg_2.transform.localPosition = new Vector3 (y, 32f, 0f);
		
		starImg_3.transform.localPosition = new Vector3 (117f, 32f, 0f);
	}
	
	public void getScore (int _score)
	{
		if (score < Singleton<Levels>.Instance.star_1 && _score >= Singleton<Levels>.Instance.star_1) {
			starImg_1.color = Color.white;
		}
		if (score < Singleton<Levels>.Instance.star_2 && _score >= Singleton<Levels>.Instance.star_2) {
			starImg_2.color = Color.white;
		}
		if (score < Singleton<Levels>.Instance.star_3 && _score >= Singleton<Levels>.Instance.star_3) {
			starImg_3.color = Color.white;
		}
		// For example, 500 of a 1000 star_3 gives 0.5.
		fillGuage.fillAmount = (float)_score / Singleton<Levels>.Instance.star_3;
	}

	/// <summary>
	/// Thresholds are tested from highest down, so the first match is the largest star count
	/// earned.
	/// </summary>
	public int getStar(int score) {
		if (score >= Singleton<Levels>.Instance.star_3) {
			return 3;
		} else if (score >= Singleton<Levels>.Instance.star_2) {
			return 2;
		} else if (score >= Singleton<Levels>.Instance.star_1) {
			return 1;
		} else {
			return 0;
		}
		
	}

}
