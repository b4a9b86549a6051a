/*
 * Forwards each 2D trigger entry to the entering collider as "triggerTop" for type 1 or
 * "triggerSide" for type 2; other values send nothing.
 */
using UnityEngine;

public class TriggerEnter : MonoBehaviour {

	public int triggerType; // 1 top , 2 side

	void OnTriggerEnter2D(Collider2D colla) {
		if (triggerType == 1) {
			colla.SendMessage ("triggerTop");
		} else if (triggerType == 2) {
			colla.SendMessage ("triggerSide");
		}
	}
}
