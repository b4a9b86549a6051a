using UnityEngine;

/// <summary>
/// The extra ball left where an item-11 brick was hit: at the end of the turn it moves to the new
/// launch point and adds one ball to the running mode's count.
/// </summary>
public class AddBall : MonoBehaviour
{
	Vector3 target;
	bool isMove;

	void getMove(Vector3 pos)
	{
		target = pos;
		isMove = true;
	}

	void Update()
	{
		if (!isMove)
		{
			return;
		}
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, 1500f * Time.deltaTime);
		if (transform.localPosition == target)
		{
			isMove = false;
			BallScript.mode().SendMessage("ballAdd");
			Destroy(gameObject);
		}
	}
}
