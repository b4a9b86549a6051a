/*
 * Lays out a dotted aiming guide: setAngle steps each sprite in points 40 units further along the
 * angle and mirrors any point that passes a side boundary back inside with flipped rotation.
 * checkShow only sets the flag that lets setAngle enable sprites; checkHide clears it and disables
 * them.
 */
using UnityEngine;

public class GuideLine : MonoBehaviour
{
    public UISprite[] points;
    float posX;
    float posY;
    float r = 350;
    public bool isShow;
    int firstShowNum = 20;

    void Start()
    {
        firstShowNum = points.Length;
    }

    public void checkShow()
    {
        isShow = true;
    }

    public void checkHide()
    {
        isShow = false;
        for (int i = 0; i < firstShowNum; i++)
        {
            points[i].enabled = false;
        }
    }

    public void setAngle(float angle, float _x)
    {
        // Converts degrees to radians for Mathf.Cos and Mathf.Sin.
        float a = angle * 0.017452778f;
        float _posX = 0;
        posX = 0;
        posY = 0;
        for (int i = 0; i < firstShowNum; i++)
        {
            if (isShow)
            {
                points[i].enabled = true;
            }
            posX += 40 * Mathf.Cos(a);
            posY += 40 * Mathf.Sin(a);

            _posX = posX;
            points[i].transform.localEulerAngles = new Vector3(0, 0, angle);
            // Reflects across the right edge at r - _x; e.g. r 350, _x 0 and posX 380 gives 320.
            if (posX > r - _x)
            {
                _posX = (r - _x) - (posX - (r - _x));
                points[i].transform.localEulerAngles = new Vector3(0, 0, -angle);
            }
            if (posX < -r - _x)
            {
                _posX = (-r - _x) + ((-r - _x) - posX);
                points[i].transform.localEulerAngles = new Vector3(0, 0, -angle);
            }
            points[i].transform.localPosition = new Vector2(_posX, posY);
        }
    }
}
