/*
 * Spawns a laser unit every cd seconds of fixed update and, on every physics step, stretches it
 * from the owner's left edge to the first blocking hit. Shoot creates the beam from laserUD,
 * parents it to the owner, schedules its deletion after duration, resets the charge progress and
 * records the beam's initial size. SetLaser then uses that size as full thickness, fades and
 * thickens the beam while it charges over laserDamageTime, and turns its collision on only when
 * charging is complete.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "激光器", AffectTargetType = "Obstacle", TargetType = SkillData.TargetType.NonPlayerUnit)]
public class SK_Laser : Skill
{
    [Info(Name = "冷却时间")]
    public float cd = 4;
    [Info(Name = "激光蓄力时间")]
    public float laserDamageTime = 1.5f;
    [Info(Name = "激光持续时间")]
    public float duration = 2.5f;

    private UnitData laserUD;
    private float cd_;
    private Unit laser;
    private UnityEngine.Vector2 initLaserSize;
    private float laserDamageTime_;
    protected override void OnInit()
    {
        base.OnInit();
        laserUD = GameData.GetInstance().uda.GetUnitData("Laser_");
    }

    private void SetLaser()
    {
        if (laser == null)
            return;
        // The ray starts at the owner's (-1, 0) pivot and runs along -transform.right, the same
        // point Shoot uses to place the beam.
        Vector2 pos = unit.GetPos_Pivot(new Vector2(-1, 0));
        RaycastHit2D[] rhs = Physics2D.RaycastAll(pos, -transform.right);
        RaycastHit2D rh = new RaycastHit2D();
        for (int i = 0; i < rhs.Length; i++)
        {
            if (uc != null)
            {
                // Hits on uc's transform or on children of this transform are skipped, so they
                // never stop the beam.
                if (rhs[i].transform == uc.transform || rhs[i].transform.IsChildOf(transform))
                {
                    continue;
                }
            }
            Unit u2 = rhs[i].transform.GetComponentInParent<Unit>();
            if (u2 != null)
            {
                // Units that fail TargetDetection are passed through; a collider with no Unit
                // parent stops the beam.
                if (!TargetDetection(u2))
                {
                    continue;
                }
            }
            rh = rhs[i];
            break;
        }
        if (laserDamageTime_ < 1 && laserDamageTime > 0)
        {
            // laserDamageTime_ is a 0..1 charge progress; with laserDamageTime 1.5 and
            // fixedDeltaTime 0.02, each step adds about 0.0133, so it reaches 1 after about 75
            // steps. The guard also avoids dividing by zero.
            laserDamageTime_ += Time.fixedDeltaTime / laserDamageTime;
        }
        float a = laserDamageTime_;
        // While charging, a is pinned to 0.25, giving alpha Lerp(0.5, 1, 0.25) = 0.625 and a
        // quarter of the initial height; the beam jumps to full alpha and height once charged.
        if (a < 1)
        {
            a = 0.25f;
        }
        laser.SetAlpha(Mathf.Lerp(0.5f, 1, a));
        // When nothing is hit, the beam is drawn 100 units long.
        if (rh == false)
        {
            rh.distance = 100;
        }
        // Pivot (1, 0) keeps the beam's right end anchored at the emitter while its width is set
        // to the hit distance.
        laser.SetSize_Pivot(new Vector2(rh.distance, Mathf.Lerp(0, initLaserSize.y,a)), new Vector2(1, 0));
        if (laserDamageTime_ >= 1)
            laser.SetCollisionEnabled(true);
        else
            laser.SetCollisionEnabled(false);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (cd > 0)
        {
            cd_ += Time.fixedDeltaTime;
            if (cd_ >= cd)
            {
                Shoot();
                cd_ = 0;
            }
        }
        SetLaser();
    }

    void Shoot()
    {
        Vector2 pos = unit.GetPos_Pivot(new Vector2(-1, 0));
        if (laserUD != null)
        {
            laser = Unit.Create(laserUD);
            laser.SetPos_Pivot(pos, new Vector2(1, 0));
            laser.SetRotate_Pivot(unit.GetRotate(),new Vector2(1,0));
            laser.SetParent(unit);
            laser.Delete_I(duration);
            laserDamageTime_ = 0;
            initLaserSize = laser.GetSize(true);
            SetLaser();
        }
    }
}
