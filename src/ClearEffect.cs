using UnityEngine;

/// <summary>
/// Short-lived effect object that removes itself one second after it starts.
/// </summary>
public class ClearEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Invoke ("remove", 1);
	}
	void remove(){
		Destroy (this.gameObject);
	}
}
