/*
 * Renders one stage button: stageSet picks its sprite and label style from the lock and current
 * flags and shows a star sprite named by the star count. btnClick sends stageNum to the object
 * named "SelectStagePanel".
 */
using UnityEngine;

public class StageBtn : MonoBehaviour {

	public UISprite img;
	public UISprite star;
	public UILabel stageTxt;
	
	public int stageNum;


	public void stageSet(int num, bool isLock, bool cur) {
		stageTxt.text = stageNum.ToString ();

		// The lock flag outranks cur. Outside test mode, a locked button also loses its
		// BoxCollider.
		if (isLock) {
			img.spriteName = "stage_03";
			if (!Vars.isTest) {
				Destroy (this.GetComponent<BoxCollider> ());
			}
		} else {
			if (cur) {
				img.spriteName = "stage_02";
				stageTxt.color = Color.white;
				stageTxt.fontSize = 47;
				stageTxt.transform.localPosition = new Vector3 (0f, -14f, 0f);
				stageTxt.effectStyle = UILabel.Effect.Outline8;
				stageTxt.effectColor = Color.black;
				stageTxt.effectDistance = new Vector2 (3f, 3f);
			} else {
				img.spriteName = "stage_01";
			}
		}

		// For example, num 2 shows sprite "star_2"; zero or below hides the star sprite.
		if (num > 0) {
			star.enabled = true;
			star.spriteName = "star_" + num.ToString ();
			star.MakePixelPerfect ();
		} else {
			star.enabled = false;
		}

	}

	void btnClick () {
		GameObject.Find ("SelectStagePanel").SendMessage ("setStage", stageNum);
	}
}
