/*
 * Moves the unit along a chain of PathNode objects, linked through their Next and Last fields.
 * OnStart_ picks the first node, either from initNodeUnit or from the first raycast hit that has a
 * PathNode. It then records a reset snapshot. OnFixedUpdate_IC steps toward currentNode each
 * physics tick, and on arrival UpdateCurrentNode chooses the next target. With loop on, the unit
 * bounces back and forth at the chain ends. Touch-to-run mode waits until a matching unit contacts
 * from above. Re restores the snapshot when the game restarts and nobody is standing on the unit.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 路径移动
/// </summary>
[SkillInfo(Name = "路径移动")]
public class SK_PathMove : Skill, IPointing
{
    /// <summary>移动速度</summary>
    [Info(Name = "移动速度")]
    public float speed = 1.5f;
    /// <summary>初始路径节点</summary>
    [Info(Name = "初始路径节点")]
    public Unit initNodeUnit;
    /// <summary>当前路径节点</summary>
    public PathNode currentNode;
    /// <summary>是否循环</summary>
    [Info(Name = "是否循环")]
    public bool loop = true;
    /// <summary>循环回原点停止</summary>
    [Info(Name = "循环回原点停止")]
    public bool loopEndStop = false;
    /// <summary>是否触碰运行</summary>
    [Info(Name = "是否触碰运行")]
    public bool isCollisionRun = false;
    [Info(Name = "触碰运行允许单位")]
    public string collisionTargetType = "Player";

    [Info(Name = "使用反向移动")]
    public bool useReverseMove = false;
    Vector2 initPos;
    PathNode reInitNode;//重置的节点
    bool initUseReverseMove;
    [Info(Name = "切换节点反转单位")]
    public bool unru = false;
    [Info(Name = "初始反转单位")]
    public bool iru = false;

    [Info(Name = "使用漂浮文字")]
    public bool useFT = true;
    [Info(Name = "漂浮文字位置")]
    public Vector2 ftPos = new Vector2(0, -1);
    [Info(Name = "漂浮文字偏移")]
    public Vector2 ftOffset = new Vector2(0, 0.25f);

    [Info(Name = "玩家复活后重置")]
    public bool autoRe = true;

    bool isRun = true;
    UI_FloatingText ft;
    Vector2 moveDir;//移动方向


    public void OnPointing(Unit unit)
    {
        // Called with the unit chosen as the starting node; OnStart_ only uses it if that unit
        // carries a PathNode.
        initNodeUnit = unit;
    }
    protected override void OnStart_()
    {
        if (iru) unit.SetFlipX(!unit.IsFlipX());

        initPos = unit.GetPos();
        initUseReverseMove = useReverseMove;

        // In touch-to-run mode the unit stays still until OnEnter_CollisionInfo sets isRun.
        if (isCollisionRun) isRun = false;

        if (r2d) r2d.isKinematic = true;

        if (initNodeUnit != null)
        {
            currentNode = initNodeUnit.GetComponent<PathNode>();

            if (currentNode != null)//指定了节点
            {
                SetInitNode(currentNode);
                return;
            }
        }

        // The loop reads only the i hits the call reports into this 100-slot buffer, and stops at
        // the first collider whose object or a parent has a PathNode.
        RaycastHit2D[] hit = new RaycastHit2D[100];
        int i = uc.c2d.Raycast(Vector2.zero, hit);
        for (int j = 0; j < i; j++)
        {
            currentNode = hit[j].collider.gameObject.GetComponentInParent<PathNode>();//要初始化第一个节点

            if (currentNode != null)
            {
                SetInitNode(currentNode);
                return;
            }
        }
    }
    /// <summary>
    /// Starting node example for chain A→B→C: SetInitNode(A) advances currentNode to B, so
    /// reInitNode is B. Re and loopEndStop compare against that node, not A.
    /// </summary>
    void SetInitNode(PathNode pn)
    {
        if (pn == null) return;

        currentNode = pn;
        UpdateCurrentNode();
        reInitNode = currentNode;
    }


    /// <summary>
    /// Starts movement only for contacts whose cdv equals Vector2.up and whose unit passes
    /// TargetDetection for collisionTargetType. A touching unit is added once, and at most one
    /// floating text is created.
    /// </summary>
    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        if (ci.cdv == Vector2.up && TargetDetection(ci.unit, collisionTargetType))
        {
            isRun = true;
            if (!list.Contains(ci.unit)) list.Add(ci.unit);

            if (ft == null && useFT)
            {
                ft = UI_FloatingTextManager.CreateFloatingText("", unit.transform);
                ft.SetOffset(unit.GetSize_Scale(ftPos, true) + ftOffset);
            }
        }
    }
    /// <summary>
    /// Units currently in contact; when the last one leaves, the floating text is deleted, and
    /// OnReGame only resets while this list is empty.
    /// </summary>
    List<Unit> list = new List<Unit>();
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (list.Contains(targetUnit)) list.Remove(targetUnit);
        if (list.Count <= 0 && ft) ft.Delete();
    }

    public override void OnReGame()
    {
        base.OnRevive();

        if (list.Count <= 0 && autoRe) Re();
    }
    void Re()
    {
        // An initPos equal to (0,0) is treated as never recorded, so nothing is restored.
        if (initPos == default)
        {
            return;
        }

        unit.SetPos(initPos);
        // Touch-to-run units go back to waiting, and others resume moving.
        isRun = !isCollisionRun;
        currentNode = reInitNode;
        useReverseMove = initUseReverseMove;
    }



    public override void OnFixedUpdate_IC()
    {
        if (!isRun)
        {
            if (ft) ft.Delete();
            return;
        }

        base.OnFixedUpdate_IC();

        if (currentNode)
        {
            // Snaps onto the node when the remaining distance is within one tick's step; for
            // example speed 1.5 and fixedDeltaTime 0.02 give 0.03 units.
            if (Vector2.Distance(unit.GetPos(), currentNode.GetPos()) <= speed * Time.fixedDeltaTime)//如果下一个位置会超过移动位置
            {
                unit.SetPos(currentNode.GetPos());
                UpdateCurrentNode();

                // Stops once the newly chosen target is the node that was current right after
                // start, which ends one full round.
                if (loopEndStop)
                {
                    if (currentNode == reInitNode) isRun = false;
                }
            }
            else
            {
                unit.SetPos(Vector2.MoveTowards(transform.position, currentNode.GetPos(), speed * Time.deltaTime));
                // Shows the remaining distance to the node rounded to a whole number.
                if (ft) ft.SetText(Vector2.Distance(unit.GetPos(), currentNode.GetPos()).ToString("f0"));
            }
        }
        else
        {
            // A null currentNode happens at a chain end when loop is off, and the unit then stays
            // where it is.
            if (ft) ft.Delete();
        }
    }



    /// <summary>
    /// Advances along Next, or along Last when reversing. At an end with loop on, it flips
    /// useReverseMove and takes the opposite neighbour; for example with A→B→C going forward at C,
    /// the next target is B. Without loop, currentNode becomes null.
    /// </summary>
    void UpdateCurrentNode()
    {
        if (currentNode == null) return;


        // The previous node and direction are kept so the new horizontal direction and any flip
        // can be compared against them.
        PathNode pn_ = currentNode;
        Vector2 moveDir_ = moveDir;


        if (useReverseMove)//如果开启了反向移动
        {
            PathNode pn = currentNode.Last;
            if (pn == null && loop)
            {
                useReverseMove = false;
                pn = currentNode.Next;
            }
            currentNode = pn;
        }
        else//正向移动
        {
            PathNode pn = currentNode.Next;
            if (pn == null && loop)
            {
                useReverseMove = true;
                pn = currentNode.Last;
            }
            currentNode = pn;
        }


        //设置方向
        if (pn_ != null && currentNode != null)
        {
            // Direction depends only on x. A vertical segment gives Vector2.zero, and such a
            // segment never triggers a flip.
            if (currentNode.GetPos().x < pn_.GetPos().x) moveDir = Vector2.left;
            else if (currentNode.GetPos().x > pn_.GetPos().x) moveDir = Vector2.right;
            else moveDir = Vector2.zero;
        }


        //反转
        if (unru)
        {
            // Flips only when both the old and new directions are horizontal and they differ.
            if (moveDir != Vector2.zero && moveDir_ != Vector2.zero && moveDir != moveDir_) unit.SetFlipX(!unit.IsFlipX());
        }
    }
}
