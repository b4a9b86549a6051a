/*
 * Shows a score in a label tinted with ColorManager.minColor at the current Vars.colorNum.
 */
using UnityEngine;

public class scoreEffect : MonoBehaviour
{

	public UILabel txt;
	
	public void setScore(int score) {
		txt.text = score.ToString ();
		txt.color = ColorManager.minColor [Vars.colorNum];
	}
}
