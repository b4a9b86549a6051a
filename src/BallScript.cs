using UnityEngine;

/// <summary>
/// One ball of a volley: flies along the aim, turns at bricks and walls, and stops on the launch line,
/// where it reports to the mode that runs. Codes of bounce() are BRICK's getBounce and getBounceTriangle.
/// </summary>
public class BallScript : MonoBehaviour
{
	/// <summary>
	/// 1500 units a second moves 12 units in a fixed step of 0.008s, well under half a 65-unit brick.
	/// </summary>
	float speed = 1500f;
	float bottom = -496f;
	Vector3 velocity;
	Vector3 target;
	bool isFly;
	bool isMove;
	bool isCall;

	/// <summary>
	/// The mode that runs: the first of the four managers that is set, as BRICK picks it.
	/// </summary>
	public static MonoBehaviour mode()
	{
		if (Vars.gameManager != null) return Vars.gameManager;
		if (Vars.oneShotManager != null) return Vars.oneShotManager;
		if (Vars.classicManager != null) return Vars.classicManager;
		return Vars.multiManager;
	}

	/// <summary>
	/// angle is in degrees, 0 to the right and 90 straight up.
	/// </summary>
	public void setVelocity(float angle)
	{
		float a = angle * Mathf.Deg2Rad;
		velocity = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * speed;
		isFly = true;
		isMove = false;
		GetComponent<Collider2D>().enabled = true;
	}

	void FixedUpdate()
	{
		if (isFly)
		{
			transform.localPosition += velocity * Time.fixedDeltaTime;
			if (velocity.y < 0f && transform.localPosition.y <= bottom)
			{
				transform.localPosition = new Vector3(transform.localPosition.x, bottom, 0f);
				stop();
				mode().SendMessage("removeBall", gameObject);
			}
		}
		else if (isMove)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.fixedDeltaTime);
			if (transform.localPosition == target)
			{
				isMove = false;
				if (isCall)
				{
					mode().SendMessage("removeBall", gameObject);
				}
				else
				{
					remove();
				}
			}
		}
	}

	void bounce(int code)
	{
		Singleton<AudioManager>.Instance.PlayBounce(Vars.soundSource.getSnd("snd_bounce"), 1f);
		float x = Mathf.Abs(velocity.x);
		float y = Mathf.Abs(velocity.y);
		switch (code)
		{
			case 1: velocity.y = y; break;
			case 2: velocity.x = x; break;
			case 3: velocity.y = -y; break;
			case 4: velocity.x = -x; break;
			case 11: velocity = new Vector3(-x, -y, 0f); break;
			case 12: velocity = new Vector3(-x, y, 0f); break;
			case 13: velocity = new Vector3(x, y, 0f); break;
			case 14: velocity = new Vector3(x, -y, 0f); break;
			case 21:
			case 23: velocity = new Vector3(-velocity.y, -velocity.x, 0f); break;
			case 22:
			case 24: velocity = new Vector3(velocity.y, velocity.x, 0f); break;
		}
	}

	void triggerTop()
	{
		velocity.y = -Mathf.Abs(velocity.y);
	}

	void triggerSide()
	{
		velocity.x = transform.localPosition.x < 0f ? Mathf.Abs(velocity.x) : -Mathf.Abs(velocity.x);
	}

	void bounceUP()
	{
		velocity.y = Mathf.Abs(velocity.y);
	}

	void inHole()
	{
		stop();
		mode().SendMessage("inHole", gameObject);
	}

	void stop()
	{
		isFly = false;
		GetComponent<Collider2D>().enabled = false;
	}

	/// <summary>
	/// Rolls to the first ball's spot, then goes back to the pool.
	/// </summary>
	public void move(Vector3 pos)
	{
		target = pos;
		isMove = true;
		isCall = false;
	}

	/// <summary>
	/// Travels to pos and reports removeBall on arrival, never inside this call: the managers loop
	/// over their ball list while calling it, and removeBall takes the ball out of that list.
	/// </summary>
	public void callHome(Vector3 pos)
	{
		stop();
		target = pos;
		isMove = true;
		isCall = true;
	}

	public void remove()
	{
		stop();
		isMove = false;
		Singleton<ObjectPool>.Instance.pushBall(gameObject);
	}
}
