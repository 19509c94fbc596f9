/*
 * An obstacle that waits at its start position and box-casts along its local up axis each frame.
 * When it finds a valid target, it moves along that axis with growing speed until it makes a
 * contact whose tcdv is up with an Obstacle unit. It then moves back to its start position.
 * KeyInputStart and KeyInputEnd switch between the isFalling and isReturn states.
 */
using UnityEngine;

public class SK_Sprint_X : Skill
{
    //下落速度
    public float fallingSpeed = 3;
    //加速下落速度
    public float fallingAcceleratedSpeed = 10;
    //回归速度
    public float returnSpeed = 1.5f;

    private float fallingAcceleratedSpeed_ = 0;
    private Vector2 initPos;


    //是否下落
    private bool isFalling = false;

    //是否正在回归
    private bool isReturn = false;

    protected override void OnInit()
    {
        base.OnInit();

        if (r2d)
        {
            // Frozen, kinematic and free of gravity: all movement is done by writing
            // transform.position directly.
            r2d.gravityScale = 0;
            r2d.isKinematic = true;
            r2d.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
        }

        initPos = transform.position;
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        //继续下落逻辑
        if (isFalling && r2d)
        {
            Vector2 v2;
            // The constant part of each step. For example, fallingSpeed 3 with a fixedDeltaTime of
            // 0.02 gives 0.06.
            v2 = transform.TransformDirection(new Vector3(0, fallingSpeed * Time.fixedDeltaTime, 0));


            // The added speed grows by fallingAcceleratedSpeed × dt each tick. After 1 s it is 10,
            // so a 0.02 tick moves 0.06 + 0.2 = 0.26.
            fallingAcceleratedSpeed_ += fallingAcceleratedSpeed * Time.fixedDeltaTime;
            Vector2 v22 = transform.TransformDirection(new Vector3(0, fallingAcceleratedSpeed_ * Time.fixedDeltaTime, 0));

            transform.position = (Vector2)transform.position + v2 + v22;
        }
        else
        if (isReturn && r2d)//返回逻辑
        {
            Vector2 v2 = Vector2.MoveTowards(transform.position, initPos, returnSpeed * Time.fixedDeltaTime);
            transform.position = v2;

            // MoveTowards lands exactly on initPos, so this equality ends the return.
            if (v2 == initPos)
                isReturn = false;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!r2d)
            return;

        // No casting while moving or returning.
        if (isFalling || isReturn)
            return;

        if (uc)
        {
            // A box the size of the collider, cast 100 units along local up.
            RaycastHit2D[] h2d = Physics2D.BoxCastAll(transform.position, uc.GetSize(), 0, transform.up, 100);
            RaycastHit2D rh2d = new RaycastHit2D();
            for (int i = 0; i < h2d.Length; i++)
            {
                if (uc)
                {
                    // Hits on its own collider and child objects are skipped.
                    if (h2d[i].transform == uc.transform || h2d[i].transform.IsChildOf(transform))
                    {
                        continue;
                    }
                }

                Unit unit = h2d[i].transform.GetComponentInParent<Unit>();
                // Hits without a Unit count as valid; hits on a Unit must pass TargetDetection.
                if (unit)
                {
                    if (!TargetDetection(unit))
                    {
                        continue;
                    }
                }

                rh2d = h2d[i];
                break;
            }

            if (rh2d)
            {
                KeyInputStart();
            }
        }
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);

        if (ci.tcdv != Vector2.up)
        {
            return;
        }

        // Only a contact whose tcdv is up, with an Obstacle unit, while falling, ends the fall.
        if (isFalling && TargetTypeManager.Detection(ci.unit.UD.targetType, "Obstacle"))
        {
            KeyInputEnd();
        }
    }

    public override void KeyInputStart()
    {
        base.KeyInputStart();

        // Turned non-kinematic while falling, and the accelerated speed starts again from 0.
        r2d.isKinematic = false;
        isFalling = true;
        isReturn = false;

        fallingAcceleratedSpeed_ = 0;
    }

    public override void KeyInputEnd()
    {
        base.KeyInputEnd();

        r2d.isKinematic = true;
        isFalling = false;
        isReturn = true;
    }

}
