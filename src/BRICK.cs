/*
 * Drives one brick on the play grid: its hit points and colour, item and lock variants chosen by a
 * numeric type, open/close sprite animations, and its reaction to a ball. OnTriggerEnter2D copies
 * ball and brick positions into the shared TRIGGER_VARS fields. It then picks a bounce code from
 * them according to triggerType, sends the code to the ball and applies damage through remove.
 * Removal, extra balls, lasers and bombs are delegated to whichever of gameManager,
 * oneShotManager, classicManager or multiManager in Vars is non-null, checked in that order.
 */
using System;
using UnityEngine;

public class BRICK : MonoBehaviour
{
    public UISprite img;

    public UISprite lockImg;

    public UISprite lazer;

    public UISprite bomb;

    public UISprite holl;

    public UISprite hit;

    public UILabel hpTxt;

    /// <summary>
    /// Remaining hit points; remove clamps this at 0 and stops applying damage once it is 0.
    /// </summary>
    public int hp;

    /// <summary>
    /// Type code: 11 to 19 are items that take no damage and keep their own colours, 22 and 26 are
    /// the two toggling lock kinds, and 25 takes no damage at all.
    /// </summary>
    public int type;

    /// <summary>
    /// Grid coordinates passed to the managers: Lazer_V takes y, Lazer_H takes x and bomb takes
    /// both.
    /// </summary>
    public int x;

    public int y;

    private Animation anim;

    public Animation brickAnim;

    /// <summary>
    /// Closed bricks ignore damage in remove; setOpen toggles this flag, and setItem starts types
    /// 22 and 26 closed.
    /// </summary>
    public bool isOpen = true;

    public bool isUsed;

    private int maxcolor;

    private Color hitColor = new Color(0f, 0f, 0f, 1f);

    private bool isBoom;

    /// <summary>
    /// Selects the collision behaviour in OnTriggerEnter2D. setItem sets -14 and -16 for types 14
    /// and 16; the other types leave it unchanged.
    /// </summary>
    public int triggerType;

    /// <summary>
    /// Scratch result shared by getBounce and getBounceTriangle; each call resets it to 0, which is
    /// returned when no rule matches.
    /// </summary>
    private int bounceNum;

    /// <summary>
    /// Frame counter for the lock animations; setOpen resets it to 1 and each animation step
    /// increments it until it reaches 5.
    /// </summary>
    private int animNum = 1;

    private float edgeAngle = 1.5f;

    /// <summary>
    /// Also hides the hit sprite, so a brick given new hp starts without it showing.
    /// </summary>
    public void setHp(int _hp)
    {
        this.hp = _hp;
        this.hpTxt.text = this.hp.ToString();
        this.hit.enabled = false;
    }

    /// <summary>
    /// Colour grows linearly with hp from the palette chosen by Vars.colorNum, so hp 3 gives
    /// minColor + 3 × stepColor. Item types 11 to 19 return early and keep the colours setItem gave
    /// them.
    /// </summary>
    public void setColor()
    {
        if (this.type > 10 && this.type < 20)
        {
            return;
        }
        this.img.color = ColorManager.minColor[Vars.colorNum] + ColorManager.stepColor * this.hp;
    }

    /// <summary>
    /// Skips damage for type 25, closed bricks, items 11 to 19 and bricks already at 0, so a brick
    /// at 0 is not reported again. Example: hp 2 hit with p 5 gives -3, clamped to 0. The label,
    /// colour and HIT animation then update and the brick is handed to the active manager's
    /// removeBrick.
    /// </summary>
    public void remove(int p)
    {
        if (this.type == 25 || !this.isOpen)
        {
            return;
        }
        if (this.type >= 11 && this.type < 20)
        {
            return;
        }
        if (this.hp == 0)
        {
            return;
        }
        this.hp -= p;
        if (this.hp < 0)
        {
            this.hp = 0;
        }
        this.hpTxt.text = this.hp.ToString();
        this.setColor();
        this.brickAnim.Play("HIT");
        if (this.hp <= 0)
        {
            if (Vars.gameManager != null)
            {
                Vars.gameManager.removeBrick(base.gameObject);
            }
            else if (Vars.oneShotManager != null)
            {
                Vars.oneShotManager.removeBrick(base.gameObject);
            }
            else if (Vars.classicManager != null)
            {
                Vars.classicManager.removeBrick(base.gameObject);
            }
            else if (Vars.multiManager != null)
            {
                Vars.multiManager.removeBrick(base.gameObject);
            }
        }
    }

    /// <summary>
    /// Configures visuals for a type code. Types 23 and 27 show an open lock sprite and are then
    /// stored as 22 and 26, so setOpen treats them as the open state of those kinds. Types 22 and
    /// 26 start closed with the hp label hidden.
    /// </summary>
    public void setItem(int _type)
    {
        this.type = _type;
        switch (_type)
        {
            case 11:
                this.img.spriteName = "brick_item_add";
                this.img.alpha = 1f;
                this.hpTxt.enabled = false;
                break;
            case 12:
                this.anim = this.lazer.GetComponent<Animation>();
                this.img.spriteName = "brick_item_h";
                this.img.color = Color.gray;
                this.hpTxt.enabled = false;
                // The laser's x offset is the brick's x negated, so a brick at x 130 places it at
                // -130, cancelling the brick's own offset. A y scale of 0 keeps the laser
                // invisible until its animation plays.
                this.lazer.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x * -1f, 0f, 0f);
                this.lazer.transform.localScale = new Vector3(1f, 0f, 1f);
                break;
            case 13:
                this.anim = this.lazer.GetComponent<Animation>();
                this.img.spriteName = "brick_item_v";
                this.img.color = Color.gray;
                this.hpTxt.enabled = false;
                this.lazer.width = 930;
                this.lazer.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
                // Rotated upright and widened to 930. The y offset is the brick's y negated minus
                // 45, so a brick at y 200 gives -245; move keeps this relation as the brick
                // descends.
                this.lazer.transform.localPosition = new Vector3(0f, base.gameObject.transform.localPosition.y * -1f - 45f, 0f);
                this.lazer.transform.localScale = new Vector3(1f, 0f, 1f);
                break;
            case 14:
                this.img.spriteName = "brick_item_up";
                this.img.color = Color.gray;
                this.hpTxt.enabled = false;
                this.triggerType = -this.type;
                break;
            case 15:
                this.anim = this.bomb.GetComponent<Animation>();
                this.img.spriteName = "brick_bomb";
                this.img.color = Color.gray;
                // Type 15 shrinks the laser sprite to zero in both axes and animates the bomb
                // sprite instead.
                this.lazer.transform.localScale = new Vector3(0f, 0f, 1f);
                this.hpTxt.enabled = false;
                break;
            case 16:
                this.anim = this.holl.GetComponent<Animation>();
                // The hole hides the brick sprite and shows the hole sprite in its place.
                this.img.enabled = false;
                this.holl.color = Color.gray;
                this.holl.transform.localScale = new Vector3(1f, 1f, 1f);
                this.hpTxt.enabled = false;
                this.triggerType = -this.type;
                break;
            case 22:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_close";
                this.isOpen = false;
                this.hpTxt.enabled = false;
                break;
            case 23:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_open";
                this.type = 22;
                break;
            case 24:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_block";
                break;
            case 25:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_lock";
                this.hpTxt.enabled = false;
                break;
            case 26:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_block_close";
                this.isOpen = false;
                this.hpTxt.enabled = false;
                break;
            case 27:
                this.lockImg.enabled = true;
                this.lockImg.spriteName = "brick_block_open";
                this.type = 26;
                break;
        }
    }

    /// <summary>
    /// Toggles between open and closed. Only types 22 and 26 animate: the first frame comes 0.2 s
    /// later, then one every 0.3 s.
    /// </summary>
    public void setOpen()
    {
        this.animNum = 1;
        if (this.isOpen)
        {
            this.isOpen = false;
            this.hpTxt.enabled = false;
            if (this.type == 22)
            {
                base.Invoke("CloseAnim", 0.2f);
            }
            else if (this.type == 26)
            {
                base.Invoke("lockCloseAnim", 0.2f);
            }
        }
        else
        {
            this.isOpen = true;
            this.hpTxt.enabled = true;
            if (this.type == 22)
            {
                base.Invoke("OpenAnim", 0.2f);
            }
            else if (this.type == 26)
            {
                base.Invoke("lockOpenAnim", 0.2f);
            }
        }
    }

    /// <summary>
    /// Runs four times in all. animNum 2, 3 and 4 show brick_close2, brick_close3 and brick_close4,
    /// and at 5 the final brick_open sprite is set with no further call, about 1.1 s after setOpen.
    /// </summary>
    private void OpenAnim()
    {
        this.animNum++;
        if (this.animNum == 5)
        {
            this.lockImg.spriteName = "brick_open";
        }
        else
        {
            this.lockImg.spriteName = "brick_close" + this.animNum;
            base.Invoke("OpenAnim", 0.3f);
        }
    }

    /// <summary>
    /// Same timing in reverse: 6 - animNum gives brick_close4, brick_close3 and brick_close2, then
    /// brick_close at 5.
    /// </summary>
    private void CloseAnim()
    {
        this.animNum++;
        if (this.animNum == 5)
        {
            this.lockImg.spriteName = "brick_close";
        }
        else
        {
            this.lockImg.spriteName = "brick_close" + (6 - this.animNum);
            base.Invoke("CloseAnim", 0.3f);
        }
    }

    /// <summary>
    /// Same timing as OpenAnim with the brick_block_close frame set, ending on brick_block_open.
    /// </summary>
    private void lockOpenAnim()
    {
        this.animNum++;
        if (this.animNum == 5)
        {
            this.lockImg.spriteName = "brick_block_open";
        }
        else
        {
            this.lockImg.spriteName = "brick_block_close" + this.animNum;
            base.Invoke("lockOpenAnim", 0.3f);
        }
    }

    /// <summary>
    /// Reverse of lockOpenAnim, ending on brick_block_close.
    /// </summary>
    private void lockCloseAnim()
    {
        this.animNum++;
        if (this.animNum == 5)
        {
            this.lockImg.spriteName = "brick_block_close";
        }
        else
        {
            this.lockImg.spriteName = "brick_block_close" + (6 - this.animNum);
            base.Invoke("lockCloseAnim", 0.3f);
        }
    }

    /// <summary>
    /// Slides the brick down 65 units over 0.5 s from its current local position. Any earlier tween
    /// component is destroyed first so that a fresh one replaces it.
    /// </summary>
    public void move()
    {
        if (base.gameObject.GetComponent<TweenPosition>())
        {
            UnityEngine.Object.Destroy(base.gameObject.GetComponent<TweenPosition>());
        }
        TweenPosition tweenPosition = base.gameObject.AddComponent<TweenPosition>();
        tweenPosition.from = base.gameObject.transform.localPosition;
        tweenPosition.to = base.gameObject.transform.localPosition + new Vector3(0f, -65f, 0f);
        tweenPosition.duration = 0.5f;
        tweenPosition.enabled = true;
        // The type 13 laser is shifted up by the same 65. Its offset then stays at the brick's y
        // negated minus 45: a brick moving from 200 to 135 takes the laser from -245 to -180.
        if (this.type == 13)
        {
            this.lazer.transform.localPosition += new Vector3(0f, 65f, 0f);
        }
    }

    /// <summary>
    /// Type 11 deactivates the brick and hands it to the manager as an extra ball. Type 12 fires
    /// Lazer_V with y, 13 fires Lazer_H with x, and 15 calls bomb with both. Their sounds go
    /// through PlayLazer, so a third overlapping one is skipped without sound. Other types do
    /// nothing here.
    /// </summary>
    public void useItem()
    {
        if (this.type == 11)
        {
            this.isUsed = true;
            base.gameObject.SetActive(false);
            if (Vars.gameManager != null)
            {
                Vars.gameManager.addBall(base.gameObject);
            }
            else if (Vars.oneShotManager != null)
            {
                Vars.oneShotManager.addBall(base.gameObject);
            }
            else if (Vars.classicManager != null)
            {
                Vars.classicManager.addBall(base.gameObject);
            }
            else if (Vars.multiManager != null)
            {
                Vars.multiManager.addBall(base.gameObject);
            }
        }
        if (this.type == 12)
        {
            AudioManager.Instance.PlayLazer(Vars.soundSource.getSnd("snd_lazer"), 0.05f);
            this.isUsed = true;
            this.img.color = Color.white;
            this.anim.Play("RAZER");
            if (Vars.gameManager != null)
            {
                Vars.gameManager.Lazer_V(this.y);
            }
            else if (Vars.oneShotManager != null)
            {
                Vars.oneShotManager.Lazer_V(this.y);
            }
            else if (Vars.classicManager != null)
            {
                Vars.classicManager.Lazer_V(this.y);
            }
            else if (Vars.multiManager != null)
            {
                Vars.multiManager.Lazer_V(this.y);
            }
        }
        if (this.type == 13)
        {
            AudioManager.Instance.PlayLazer(Vars.soundSource.getSnd("snd_lazer"), 0.05f);
            this.isUsed = true;
            this.img.color = Color.white;
            this.anim.Play("RAZER");
            if (Vars.gameManager != null)
            {
                Vars.gameManager.Lazer_H(this.x);
            }
            else if (Vars.oneShotManager != null)
            {
                Vars.oneShotManager.Lazer_H(this.x);
            }
            else if (Vars.classicManager != null)
            {
                Vars.classicManager.Lazer_H(this.x);
            }
            else if (Vars.multiManager != null)
            {
                Vars.multiManager.Lazer_H(this.x);
            }
        }
        if (this.type == 15)
        {
            AudioManager.Instance.PlayLazer(Vars.soundSource.getSnd("snd_lazer"), 0.05f);
            this.isUsed = true;
            this.img.color = Color.white;
            this.anim.Play("BOMB");
            if (Vars.gameManager != null)
            {
                Vars.gameManager.bomb(this.x, this.y);
            }
            else if (Vars.oneShotManager != null)
            {
                Vars.oneShotManager.bomb(this.x, this.y);
            }
            else if (Vars.classicManager != null)
            {
                Vars.classicManager.bomb(this.x, this.y);
            }
            else if (Vars.multiManager != null)
            {
                Vars.multiManager.bomb(this.x, this.y);
            }
        }
    }

    public void useBounceUp()
    {
        this.isUsed = true;
        this.img.color = Color.white;
    }

    /// <summary>
    /// Plays the hole sound and animation; OnTriggerEnter2D has already sent inHole to the ball
    /// before this runs.
    /// </summary>
    public void useInhole()
    {
        AudioManager.Instance.Play(Vars.soundSource.getSnd("snd_hole"), 0.01f);
        this.isUsed = true;
        this.holl.color = Color.white;
        this.anim.Play("HOLL");
    }

    private void OnTriggerEnter2D(Collider2D colla)
    {
        // Only objects tagged BALL react. The helpers that follow compare these local positions
        // directly against each other.
        if (colla.CompareTag("BALL"))
        {
            TRIGGER_VARS.ballx = colla.transform.localPosition.x;
            TRIGGER_VARS.bally = colla.transform.localPosition.y;
            TRIGGER_VARS.brickx = base.transform.localPosition.x;
            TRIGGER_VARS.bricky = base.transform.localPosition.y;
            int bounce = 0;
            // -1 and -20 use the square-brick rules and -2 to -5 the four triangle orientations;
            // each sends its bounce code and then applies Vars.power damage. -14 and -16 act on
            // the ball without damage, and -10 only calls useItem with no bounce. Any other value,
            // including the default 0, does nothing.
            switch (this.triggerType)
            {
                case -1:
                    bounce = this.getBounce();
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -2:
                    bounce = this.getBounceTriangle(1);
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -3:
                    bounce = this.getBounceTriangle(2);
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -4:
                    bounce = this.getBounceTriangle(3);
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -5:
                    bounce = this.getBounceTriangle(4);
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -16:
                    colla.SendMessage("inHole");
                    this.useInhole();
                    break;
                case -14:
                    colla.SendMessage("bounceUP");
                    this.useBounceUp();
                    break;
                case -20:
                    bounce = this.getBounce();
                    colla.SendMessage("bounce", bounce);
                    this.remove(Vars.power);
                    break;
                case -10:
                    this.useItem();
                    break;
            }
        }
    }

    /// <summary>
    /// Classifies the side that was hit. A ball within gap of the brick's x gives 1 when above and
    /// 3 when below; failing that, a ball within gap of its y gives 2 when to the right and 4 when
    /// to the left. Example: a ball exactly over the centre and higher returns 1.
    /// </summary>
    private int getBounce()
    {
        this.bounceNum = 0;
        if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx - TRIGGER_VARS.gap && TRIGGER_VARS.ballx < TRIGGER_VARS.brickx + TRIGGER_VARS.gap)
        {
            if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky)
            {
                this.bounceNum = 1;
            }
            else
            {
                this.bounceNum = 3;
            }
        }
        else if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky - TRIGGER_VARS.gap && TRIGGER_VARS.bally < TRIGGER_VARS.bricky + TRIGGER_VARS.gap)
        {
            if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx)
            {
                this.bounceNum = 2;
            }
            else
            {
                this.bounceNum = 4;
            }
        }
        else if (TRIGGER_VARS.ballx < -350f || TRIGGER_VARS.ballx > 350f)
        {
            if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx - TRIGGER_VARS.gap - 5f && TRIGGER_VARS.ballx < TRIGGER_VARS.brickx + TRIGGER_VARS.gap + 5f)
            {
                if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky)
                {
                    this.bounceNum = 1;
                }
                else
                {
                    this.bounceNum = 3;
                }
            }
            else if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky - TRIGGER_VARS.gap - 5f && TRIGGER_VARS.bally < TRIGGER_VARS.bricky + TRIGGER_VARS.gap + 5f)
            {
                if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx)
                {
                    this.bounceNum = 2;
                }
                else
                {
                    this.bounceNum = 4;
                }
            }
        }
        else if (TRIGGER_VARS.brickx > TRIGGER_VARS.ballx)
        {
            if (TRIGGER_VARS.bricky > TRIGGER_VARS.bally)
            {
                this.bounceNum = 11;
            }
            else
            {
                this.bounceNum = 12;
            }
        }
        else if (TRIGGER_VARS.bricky > TRIGGER_VARS.bally)
        {
            this.bounceNum = 14;
        }
        else
        {
            this.bounceNum = 13;
        }
        return this.bounceNum;
    }

    /// <summary>
    /// Same layout as getBounce, but the first two tests use gap_tri bands. type picks the two
    /// straight sides: 1 top and right, 2 bottom and right, 3 bottom and left, 4 top and left. A
    /// ball beyond a straight side by more than gap_tri gets that side's code; anything else in the
    /// band gets the slanted code 20 + type. Example: type 2, ball in the x band and below by more
    /// than gap_tri, returns 3; otherwise 22.
    /// </summary>
    private int getBounceTriangle(int type)
    {
        this.bounceNum = 0;
        if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx - TRIGGER_VARS.gap_tri && TRIGGER_VARS.ballx < TRIGGER_VARS.brickx + TRIGGER_VARS.gap_tri)
        {
            if (type == 1)
            {
                if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky + TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 1;
                }
                else
                {
                    this.bounceNum = 21;
                }
            }
            else if (type == 2)
            {
                if (TRIGGER_VARS.bally < TRIGGER_VARS.bricky - TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 3;
                }
                else
                {
                    this.bounceNum = 22;
                }
            }
            else if (type == 3)
            {
                if (TRIGGER_VARS.bally < TRIGGER_VARS.bricky - TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 3;
                }
                else
                {
                    this.bounceNum = 23;
                }
            }
            else if (type == 4)
            {
                if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky + TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 1;
                }
                else
                {
                    this.bounceNum = 24;
                }
            }
        }
        else if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky - TRIGGER_VARS.gap_tri && TRIGGER_VARS.bally < TRIGGER_VARS.bricky + TRIGGER_VARS.gap_tri)
        {
            if (type == 1)
            {
                if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx + TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 2;
                }
                else
                {
                    this.bounceNum = 21;
                }
            }
            else if (type == 2)
            {
                if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx + TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 2;
                }
                else
                {
                    this.bounceNum = 22;
                }
            }
            else if (type == 3)
            {
                if (TRIGGER_VARS.ballx < TRIGGER_VARS.brickx - TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 4;
                }
                else
                {
                    this.bounceNum = 23;
                }
            }
            else if (type == 4)
            {
                if (TRIGGER_VARS.ballx < TRIGGER_VARS.brickx - TRIGGER_VARS.gap_tri)
                {
                    this.bounceNum = 4;
                }
                else
                {
                    this.bounceNum = 24;
                }
            }
        }
        else if (TRIGGER_VARS.ballx < -350f || TRIGGER_VARS.ballx > 350f)
        {
            if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx - TRIGGER_VARS.gap - 5f && TRIGGER_VARS.ballx < TRIGGER_VARS.brickx + TRIGGER_VARS.gap + 5f)
            {
                if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky)
                {
                    this.bounceNum = 1;
                }
                else
                {
                    this.bounceNum = 3;
                }
            }
            else if (TRIGGER_VARS.bally > TRIGGER_VARS.bricky - TRIGGER_VARS.gap - 5f && TRIGGER_VARS.bally < TRIGGER_VARS.bricky + TRIGGER_VARS.gap + 5f)
            {
                if (TRIGGER_VARS.ballx > TRIGGER_VARS.brickx)
                {
                    this.bounceNum = 2;
                }
                else
                {
                    this.bounceNum = 4;
                }
            }
        }
        else if (TRIGGER_VARS.brickx > TRIGGER_VARS.ballx)
        {
            if (TRIGGER_VARS.bricky > TRIGGER_VARS.bally)
            {
                this.bounceNum = 11;
            }
            else
            {
                this.bounceNum = 12;
            }
        }
        else if (TRIGGER_VARS.bricky > TRIGGER_VARS.bally)
        {
            this.bounceNum = 14;
        }
        else
        {
            this.bounceNum = 13;
        }
        return this.bounceNum;
    }
}
