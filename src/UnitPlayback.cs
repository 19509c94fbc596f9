/*
 * Replays a recorded unit as a ghost object that its owner steps once per fixed update. Creation
 * loads the animation and colour. Each Run then either interpolates toward the current target
 * position or consumes the next recorded action, applying level, animation, position target,
 * rotation, scale and hide state. A real unit can be attached so it rides along invisibly, with
 * its level and the camera following the ghost. When the actions run out the object deletes
 * itself, unless autoDelete is off, in which case idle time is counted instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPlayback : MonoBehaviour
{

    public UnitRECInfo uri;

    UnitRECAction[] uraArray;
    string levelID;
    string ani;
    Vector2 targetPos;
    Vector2 pos;
    public bool autoDelete = true;
    UI_FloatingText ft;

    UnitAnimation ua;
    bool isHide;
    public const float defScale = 1.75f;
    SpriteRenderer sr;

    public float noUraWaitTime = 0;
    public bool syncLevel;

    Level level;
    Color defColor;
    /// <summary>
    /// Returns false until a played action has set an animation name.
    /// </summary>
    public bool AnimationNameComparison(string name)
    {
        if (ani == null)
        {
            return false;
        }
        return ani.Equals(name);
    }

    public Level GetLevel()
    {
        return level;
    }
    public void SetLevel(Level level)
    {
        // A null level leaves the current level and parent unchanged.
        if (level == null)
        {
            return;
        }

        this.level = level;
        
        transform.SetParent(level.transform);

        if (ft != null)
        {
            ft.SetLevel(level);
        }
        UpdateAssUnitLevel();
    }
    public void UpdateAssUnitLevel()
    {
        // Only a mismatch moves the attached unit, and the level and camera selection are then
        // deferred by one frame through the timer.
        if (assUnit != null && assUnit.Level!=level)
        {
            assUnit.Level = level;
            Timer.Create_DelayFrame(SetGameCamera, 1);
        }
    }

    public void Delete()
    {
        Destroy(gameObject);
    }


    public void AddUnitRECAction(UnitRECAction[] uras)
    {
        if (uras == null) return;
        if (uraArray == null) uraArray = new UnitRECAction[0];

        // Actions already played are dropped. With 10 stored actions and playbackIndex 7, the 3
        // unplayed ones are kept at the front, the new ones follow, and playback restarts at index
        // 0 of the new array.
        int f = uraArray.Length - playbackIndex;
        for (int i = 0; i < uras.Length; i++)
        {
            // Each new action's countdown starts from its recorded wait time.
            uras[i].waitTime_ = uras[i].waitTime;
        }

        UnitRECAction[] uras_ = new UnitRECAction[f + uras.Length];
        if (f > 0)
        {
            System.Array.Copy(uraArray, playbackIndex, uras_, 0, f);
        }
        uras.CopyTo(uras_, f);
        uraArray = uras_;
        playbackIndex = 0;
    }

    public static UnitPlayback Create(UnitRECInfo uri)
    {
        UnitPlayback up = Create(uri.uras, uri.ani, uri.color);

        up.waitFrame = uri.waitFrame;
        if (uri.playerName != null)
        {
            string str = uri.playerName;
            // Names longer than six characters are cut, so "abcdefgh" becomes "abcdef...".
            if (str != null && str.Length > 6)
            {
                str = str.Substring(0, 6) + "...";
            }
            up.ft = UI_FloatingTextManager.CreateFloatingText(str, up.transform);
            up.ft.SetOffset(new Vector2(0, 0.25f));
            up.ft.SetColor(new Color(1, 1, 1, up.defColor.a));
        }
        // Outside playback mode the live player unit is remembered, so SetColor can fade the ghost
        // as it comes near that unit.
        if (Game.gli.gameMode != GameMode.Playback)
        {
            up.mainPlayerUnit = Unit.GetPlayerUnit();
        }
        return up;
    }
    static UnitPlayback Create(UnitRECAction[] uraArray,string ani,ColorData c)
    {
        if (ani == null) ani = "Player";
        UnitPlayback up = OBJ.Create("Tool/UnitPlayback", null).GetComponent<UnitPlayback>();
        
        up.sr = up.GetComponent<SpriteRenderer>();
        up.ua = up.GetComponent<UnitAnimation>();
        up.ua.SetAnimationData(GameData.GetInstance().ada.GetAnimationData(ani));

        // Without a recorded colour, the prefab's sprite colour becomes the default.
        if (c != null)
        {
            up.defColor = c.ToColor();
        }
        else
        {
            up.defColor = up.sr.color;
        }

        if (uraArray != null && uraArray.Length > 0)
        {
            for (int i = 0; i < uraArray.Length; i++)
            {
                uraArray[i].waitTime_ = uraArray[i].waitTime;
            }
        }
        up.uraArray = uraArray;
        return up;
    }

    public void SetAlpha(float a)
    {
        if (sr != null)
        {
            Color c = sr.color;
            c.a = a;
            SetColor(c);
            // defColor also takes the new alpha, since Run repaints from defColor on each action
            // step.
            defColor.a = a;
        }
    }
    UnitRECAction GetURA()
    {
        if (uraArray == null || uraArray.Length <= 0) return null;
        if (playbackIndex >= uraArray.Length) return null;
        return uraArray[playbackIndex];
    }
    public void SetFrame(int frame)
    {
        // Fast-forwards by running frame-1 silent steps, which advance timing and actions without
        // moving or recolouring, then one normal step. Frame 3 gives two silent runs and one
        // visible one, and frame 0 or less does nothing.
        if (frame > 0)
        {
            for (int i = 0; i < frame - 1; i++)
            {
                Run(true);
            }
            Run();
        }
    }
    public void SetPos(Vector2 v)
    {
        transform.position = new Vector3(v.x, v.y, -0.01f);
    }
    bool isPause;
    public void Pause()
    {
        isPause = true;
    }
    public void UnPause()
    {
        isPause = false;
    }


    Unit assUnit;
    public void SetAssUnit(Unit unit)
    {
        assUnit = unit;
        if (unit == null)
        {
            SetFTColor(new Color(1, 1, 1, defColor.a));
            return;
        }

        // The attached unit is hidden, loses gravity and sits at the ghost's origin as its child,
        // so it follows the replayed motion; its floating text turns yellow to mark the
        // attachment.
        unit.SetAlpha(0, false);
        unit.uc.Box.edgeRadius = 0.1f;
        unit.cu.r2d.gravityScale = 0;
        unit.transform.SetParent(gameObject.transform);
        unit.transform.localPosition = Vector2.zero;
        UpdateAssUnitLevel();

        SetFTColor(new Color(1,1, 0, defColor.a));
        
    }

    bool isEnd;
    public void Run(bool isSetFrame = false)
    {
        if (isEnd)
        {
            return;
        }
        if (isPause)
        {
            // While paused, the ghost is moved to Data.NullVector2 on every step and nothing
            // advances.
            SetPos(Data.NullVector2);
            return;
        }
        // Position interpolates over waitFrame steps before the next action is read. With
        // waitFrame 3, the steps after an action place it 1/3, 2/3 and all of the way from pos to
        // targetPos, and the fourth step snaps to targetPos and reads the next action. With
        // waitFrame 0, every step reads an action and the division is never reached.
        if (waitFrame_ > 0)
        {
            waitFrame_--;
            if (!isSetFrame)
            {
                SetPos(Vector2.Lerp(pos, targetPos, 1 - waitFrame_ / (float)waitFrame));
            }
            return;
        }
        else
        {
            if (!isSetFrame)
            {
                SetPos(targetPos);
            }
        }
        pos = targetPos;
        waitFrame_ = waitFrame;

        if (!isSetFrame)
        {
            // The attached unit is re-centred and re-hidden on every action step, undoing any
            // movement or visibility change it picked up in between.
            if (assUnit != null)
            {
                assUnit.transform.localPosition = Vector2.zero;
                assUnit.SetAlpha(0, false);
                UpdateAssUnitLevel();
            }

            if (isHide)
            {
                SetColor(new Color(1, 0, 0, defColor.a));
                ua.Pause();
            }
            else
            {
                SetColor(defColor);
                ua.UnPause();
            }
        }
        ura = GetURA();

        // Past the last action the ghost deletes itself, or, with autoDelete off, adds unscaled
        // fixed time to noUraWaitTime.
        if (ura == null)
        {
            if (autoDelete)
            {
                Delete();
            }
            else
            {
                noUraWaitTime += Time.fixedUnscaledDeltaTime;
            }
            return;
        }
        // Level and animation changes apply as soon as an action becomes current, even while its
        // wait time is still counting down.
        if (ura.levelID != null)
        {
            levelID = ura.levelID;
            Level level = LevelManager.GetLevel(levelID);
            if (level != null)
            {
                SetLevel(level);
            }
        }
        if (ura.ani != null && ura.ani != ani)
        {
            ani = ura.ani;
            ua.Play(ura.ani, false);
        }

        // An action is held until its countdown reaches zero, losing one unscaled fixed step per
        // call; only then are its transform values applied and playbackIndex advanced. Null fields
        // mean unchanged, and a world scale in nScale takes precedence over scale, which is
        // multiplied by defScale.
        if (ura.waitTime_ <= 0)
        {
            if (ura.pos != null)
            {
                pos = transform.position;
                targetPos = ura.pos.ToVector2();
            }
            if (ura.rotate != null)
            {
                transform.eulerAngles = ura.rotate.ToVector3();
            }
            if (ura.nScale != null)
            {
                transform.localScale = ura.nScale.ToVector3();
            }
            else if (ura.scale != null)
            {
                transform.localScale = ura.scale.ToVector3() * defScale;
            }
            isHide = ura.isHide;
            playbackIndex++;
        }
        else
        {
            ura.waitTime_ -= Time.fixedUnscaledDeltaTime;
        }
    }

    Unit mainPlayerUnit;
    public void SetColor(Color c)
    {
        if (mainPlayerUnit != null)
        {
            // Alpha fades with distance from the player unit. Lerp clamps its factor, so at
            // distance 0 the alpha is 20% of the requested value, at 2.5 it is 60%, and from 5 on
            // it is unchanged; the floating text takes the same alpha.
            float d = Vector2.Distance(mainPlayerUnit.GetPos(0), transform.position);
            c.a = Mathf.Lerp(c.a*0.2f, c.a, d / 5f);
            if (ft != null)
            {
                Color c2 = ft.GetColor();
                c2.a = c.a;
                ft.SetColor(c2);
            }
        }
        sr.color = c;
    }
    public void SetFTColor(Color c)
    {
        if (ft != null)
        {
            ft.SetColor(c);
        }
    }
    int playbackIndex = 0;

    UnitRECAction ura = null;
    int waitFrame = 0, waitFrame_ = 0;
    void SetGameCamera()
    {
        // Runs one frame after the attached unit changes level, selecting the ghost's current
        // level.
        LevelManager.SelectLevel(level);
        GameCamera.GetInstance().clt.Set(false);
    }
}
