/*
 * Tracks what a unit's 2D collider touches and gives it collision queries and sizing helpers.
 * Unity's trigger and collision callbacks fill one dictionary of touching units, keyed by the
 * other GameObject. Solid collisions also get a CollisionInfo, kept in both a dictionary and a
 * list. Before each callback's unit event runs, Unit.targetUnit is set to the other unit, then the
 * matching C# events fire. The up/down/left/right flags are worked out from the collider's
 * contacts at most once per physics step, and FixedUpdate clears that cache. The sizing methods
 * may divide incoming sizes by the sprite's initial scale before writing them to the collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCollider : MonoBehaviour {
    /// <summary>
    /// Snapshot of one solid collision, seen from this collider. Setting C2d fills every derived
    /// field, and it reads transform, so transform must be assigned first.
    /// </summary>
    [FunctionClassInfo( Name = "碰撞信息" )]
    public class CollisionInfo {
        /// <summary>
        /// Static, so every UnitCollider writes the same slot; OnCollisionEnter2D sets it just
        /// before running the CollisionStart unit event.
        /// </summary>
        [FunctionInfo(Name = "最后创建的碰撞信息")]
        static public CollisionInfo lastCreatedCollisionInfo;

        /// <summary>
        /// Backing storage for GetContactsBoundsPos, overwritten on each call.
        /// </summary>
        private Vector2 contactsBoundsPos;
        public Transform transform;
        [FunctionInfo( Name = "碰撞单位", Text = "·的碰撞单位", Type = "R" )]
        public Unit unit;
        /// <summary>
        /// Direction taken from the dominant axis of the last contact's normal, in world space.
        /// </summary>
        public CollisionDirection cd;
        /// <summary>
        /// Same direction after cdv is rotated into the local space of transform; with no rotation
        /// it equals cd.
        /// </summary>
        public CollisionDirection tcd;
        [FunctionInfo( Name = "碰撞的向量", Text = "·的碰撞向量", Type = "R" )]
        public Vector2 cdv;
        [FunctionInfo( Name = "碰撞的向量(计算旋转)", Text = "·的碰撞向量(计算旋转)", Type = "R" )]
        public Vector2 tcdv;
        [FunctionInfo( Name = "碰撞点", Text = "·的碰撞点", Type = "R" )]
        public ContactPoint2D contacts;
        [FunctionInfo( Name = "法线", Text = "·的法线", Type = "R" )]
        public Vector2 normal;
        public enum CollisionDirection {
            None,
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// Latest Collision2D handed to the C2d setter; OnCollisionStay2D replaces it every step.
        /// </summary>
        private Collision2D c2d;

        public CollisionInfo( ) {
            
        }

        /// <summary>
        /// With useThisDir false this compares against world-space cd; with true it compares
        /// against rotated tcd.
        /// </summary>
        public bool Comparison( CollisionDirection cd, bool useThisDir = false ) {
            if (cd == this.cd && useThisDir == false ||
                cd == this.tcd && useThisDir == true) {
                return true;
            }
            return false;
        }
        [FunctionInfo( Name = "碰撞方向比较", Text = "·的碰撞方向··", Type = "R" )]
        public bool CollisionDirectionComparison( ComparisonOperator2 co, CollisionDirection cd ) {
            // The equality result goes through co.Get, so the operator decides whether a match or
            // a mismatch returns true.
            if (co.Get( this.cd == cd )) {
                return true;
            }
            return false;
        }

        public Collision2D C2d {
            get {
                return c2d;
            }
            set {
                c2d = value;

                // The last contact is used. With no contacts, cd becomes None, while contacts and
                // normal keep whatever the previous assignment left.
                if (c2d.contacts.Length > 0) {
                    int index = c2d.contacts.Length - 1;
                    contacts = c2d.contacts[index];
                    // The stored normal is the contact normal flipped, but cd below is computed
                    // from the unflipped normal.
                    normal = contacts.normal * -1.0f;
                    cd = GetCollisionDirection( c2d.contacts[index].normal );
                } else {
                    cd = CollisionDirection.None;
                }

                // Turns the direction into a unit axis vector. For example, Left gives (-1,0) and
                // None gives zero.
                if (cd == CollisionDirection.Left) {
                    cdv = new Vector2( -1, 0 );
                } else if (cd == CollisionDirection.Right) {
                    cdv = new Vector2( 1, 0 );
                } else if (cd == CollisionDirection.Up) {
                    cdv = new Vector2( 0, 1 );
                } else if (cd == CollisionDirection.Down) {
                    cdv = new Vector2( 0, -1 );
                } else {
                    cdv = Vector2.zero;
                }
                
                if (transform) {
                    // InverseTransformDirection applies only rotation. Take a transform rotated 90
                    // degrees about z: a Down hit's (0,-1) becomes (-1,0), which is negated to
                    // (1,0), so tcd is Left.
                    tcdv = transform.InverseTransformDirection( cdv );
                    tcd = GetCollisionDirection( tcdv * -1.0f );
                } else {
                    tcdv = Vector2.zero;
                    tcd = CollisionDirection.None;
                }
            }
        }
        public bool IsEntity() {
            // Collision2D.collider is the incoming collider, so this reports whether the other
            // body is solid: not a trigger and not used by an effector.
            if (C2d != null && C2d.collider != null &&
                C2d.collider.isTrigger == false && C2d.collider.usedByEffector == false) {
                return true;
            }
            return false;
        }
        public bool IsUsedByEffector( ) {
            if (C2d != null && C2d.collider.usedByEffector) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps the contact point into the other collider's bounds with shifted ranges. A point on
        /// the left edge gives x -1 and on the right edge 0; the bottom edge gives y 0 and the top
        /// 1. For example, a point at the bounds center gives (-0.5, 0.5).
        /// </summary>
        public Vector2 GetContactsBoundsPos( ) {
            contactsBoundsPos = Vector2.zero;
            if (contacts.collider != null) {
                contactsBoundsPos.x = (contacts.point.x - contacts.collider.bounds.center.x) / contacts.collider.bounds.size.x - 0.5f;
                contactsBoundsPos.y = (contacts.point.y - contacts.collider.bounds.center.y) / contacts.collider.bounds.size.y + 0.5f;
            }
            return contactsBoundsPos;
        }
        /// <summary>
        /// Vertical distance from the contact point down from the top of the other collider's
        /// bounds; 0 when no contact was stored.
        /// </summary>
        public float GetContactsBoundsTopPosOffset( ) {
            if (contacts.collider != null) {
                return contacts.collider.bounds.max.y - contacts.point.y;
            }
            return 0;
        }

        /// <summary>
        /// Picks the larger axis; equal magnitudes, including zero, give None. The sign mapping is
        /// inverted: a positive y gives Down and a positive x gives Left. For example, (0.3,-0.9)
        /// gives Up.
        /// </summary>
        private CollisionDirection GetCollisionDirection( Vector2 v ) {
            if (Mathf.Abs( v.y ) > Mathf.Abs( v.x )) {            // up   down
                if (v.y > 0) {
                    return CollisionDirection.Down;
                } else if (v.y < 0) {
                    return CollisionDirection.Up;
                }
            } else if (Mathf.Abs( v.x ) > Mathf.Abs( v.y )) {       // left  right
                if (v.x > 0) {
                    return CollisionDirection.Left;
                } else if (v.x < 0) {
                    return CollisionDirection.Right;
                }
            }
            return CollisionDirection.None;
        }
    }

    /// <summary>
    /// Owner unit. It gets the CollisionStart/Stay/End unit events, and its sprite drives the size
    /// scaling.
    /// </summary>
    public Unit unit;

    /// <summary>
    /// Raw Collision2D and Collider2D events fire at the start of each callback, before any Unit
    /// filtering. The CollisionInfo and Unit events fire only for tracked objects.
    /// </summary>
    public delegate void D_OnCollision( Collision2D c2d );
    public event D_OnCollision E_OnEnter_Collision;
    public event D_OnCollision E_OnStay_Collision;
    public event D_OnCollision E_OnExit_Collision;

    public delegate void D_OnTrigger( Collider2D c2d );
    public event D_OnTrigger E_OnEnter_Trigger;
    public event D_OnTrigger E_OnStay_Trigger;
    public event D_OnTrigger E_OnExit_Trigger;

    public delegate void D_Callback_CollisionInfo( CollisionInfo ci );
    public event D_Callback_CollisionInfo E_OnEnter_CollisionInfo;
    public event D_Callback_CollisionInfo E_OnStay_CollisionInfo;
    public event D_Callback_CollisionInfo E_OnExit_CollisionInfo;

    public delegate void D_Callback_Unit( Unit unit );
    public event D_Callback_Unit E_OnEnter_CUnit;
    public event D_Callback_Unit E_OnStay_CUnit;
    public event D_Callback_Unit E_OnExit_CUnit;
    public event D_Callback_Unit E_OnEnter_TUnit;
    public event D_Callback_Unit E_OnStay_TUnit;
    public event D_Callback_Unit E_OnExit_TUnit;
    public event D_Callback_Unit E_OnEnter_Unit;
    public event D_Callback_Unit E_OnStay_Unit;
    public event D_Callback_Unit E_OnExit_Unit;

    /// <summary>
    /// The collider this component reports on and resizes. Awake fills it from the same GameObject,
    /// and SetCollider can replace it.
    /// </summary>
    public Collider2D c2d;
    /// <summary>
    /// Created on first use and set back to null in OnDestroy, so reads after destruction create an
    /// empty one again.
    /// </summary>
    private Dictionary<GameObject, CollisionInfo> collisionInfoDic_;
    private Dictionary<GameObject, CollisionInfo> collisionInfoDic {
        get {
            if (collisionInfoDic_ == null) {
                collisionInfoDic_ = new Dictionary<GameObject, CollisionInfo>();
            }
            return collisionInfoDic_;
        }
    }
    private List<CollisionInfo> collisionInfoList_;
    private List<CollisionInfo> collisionInfoList {
        get {
            if (collisionInfoList_ == null) {
                collisionInfoList_ = new List<CollisionInfo>();
            }
            return collisionInfoList_;
        }
    }

    /// <summary>
    /// Releases the per-object collections. The static buffers shared by every instance are left
    /// alone.
    /// </summary>
    private void OnDestroy( ) {
        if (collisionInfoDic_ != null) {
            collisionInfoDic_.Clear();
            collisionInfoDic_ = null;
        }
        if (unitDic_ != null) {
            unitDic_.Clear();
            unitDic_ = null;
        }
        if (collisionInfoList_ != null) {
            collisionInfoList_.Clear();
            collisionInfoList_ = null;
        }
    }

    /// <summary>
    /// Each direction getter first brings the cached flags up to date for the current physics step.
    /// </summary>
    public bool IsCollisionUp {
        get {
            UpdateCollisionDirection();
            return isCollisionUp;
        }
    }
    public bool IsCollisionDown {
        get {
            UpdateCollisionDirection();
            return isCollisionDown;
        }
    }
    public bool IsCollisionLeft {
        get {
            UpdateCollisionDirection();
            return isCollisionLeft;
        }
    }
    public bool IsCollisionRight {
        get {
            UpdateCollisionDirection();
            return isCollisionRight;
        }
    }
    private bool isCollisionUp;
    private bool isCollisionDown;
    private bool isCollisionLeft;
    private bool isCollisionRight;
    /// <summary>
    /// Runs at most once between FixedUpdate calls. The first call after the flag is cleared
    /// rebuilds all four flags, and later calls return the cached result. It needs c2d to be set.
    /// </summary>
    private void UpdateCollisionDirection( ) {
        if (isUpdateCollisionDirectionEnd) {
            return;
        }
        isCollisionUp = false;
        isCollisionDown = false;
        isCollisionLeft = false;
        isCollisionRight = false;
        // Reads at most 20 contacts into the reusable array; any extra contacts are ignored.
        cp2dCount = c2d.GetContacts( cp2d );
        for (int i = 0; i < cp2dCount; i++) {
            if (cp2d[i].collider.isTrigger || cp2d[i].collider.usedByEffector) {
                continue;
            }
            // Thresholds of 0.5 let a single diagonal contact set two flags. For example, a normal
            // of (0.7,-0.7) sets both up and left, unlike the dominant-axis rule CollisionInfo
            // uses.
            if (cp2d[i].normal.y < -0.5f) {    // up
                isCollisionUp = true;
            } else if (cp2d[i].normal.y > 0.5f) {  // down
                isCollisionDown = true;
            }
            if (cp2d[i].normal.x > 0.5f) {    // left
                isCollisionLeft = true;
            } else if (cp2d[i].normal.x < -0.5f) {    // right
                isCollisionRight = true;
            }
        }
        isUpdateCollisionDirectionEnd = true;
    }
    private ContactPoint2D[] cp2d = new ContactPoint2D[20];
    private int cp2dCount;
    /// <summary>
    /// These static buffers are shared by every UnitCollider, so results from CheckAllCollisionUnit
    /// are copied out before the next call reuses them.
    /// </summary>
    static private ContactFilter2D cf2d = new ContactFilter2D( );
    static private Collider2D[] c2ds = new Collider2D[100];
    static private List<Unit> cacuList = new List<Unit>( );
    private bool isUpdateCollisionDirectionEnd;
    /// <summary>
    /// Clears the once-per-step cache so the next direction query or collision callback computes
    /// fresh flags.
    /// </summary>
    private void FixedUpdate( ) {
        if (isUpdateCollisionDirectionEnd) {
            isUpdateCollisionDirectionEnd = false;
        }
    }
    /// <summary>
    /// Units touching this collider, keyed by the other GameObject. Trigger and collision callbacks
    /// share it, so an object that enters both ways is counted once, and an exit from either
    /// removes it.
    /// </summary>
    private Dictionary<GameObject, Unit> unitDic_;
    private Dictionary<GameObject, Unit> unitDic {
        get {
            if (unitDic_ == null) {
                unitDic_ = new Dictionary<GameObject, Unit>();
            }
            return unitDic_;
        }
    }
    /// <summary>
    /// Typed views of c2d. Each returns null unless c2d is that collider type, so the sizing
    /// methods below branch on which one is non-null.
    /// </summary>
    public BoxCollider2D Box {
        get {
            if (c2d is BoxCollider2D) {
                return (BoxCollider2D)c2d;
            }
            return null;
        }
    }
    public PolygonCollider2D Polygon {
        get {
            if (c2d is PolygonCollider2D) {
                return (PolygonCollider2D)c2d;
            }
            return null;
        }
    }
    public CircleCollider2D Circle {
        get {
            if (c2d is CircleCollider2D) {
                return (CircleCollider2D)c2d;
            }
            return null;
        }
    }
    public CapsuleCollider2D Capsule {
        get {
            if (c2d is CapsuleCollider2D) {
                return (CapsuleCollider2D)c2d;
            }
            return null;
        }
    }

    private void Awake( ) {
        SetCollider( gameObject.GetComponent<Collider2D>() );
    }
    public void SetColliderEnabled( bool be ) {
        if (c2d) {
            c2d.enabled = be;
        }
    }
    /// <summary>
    /// Counts tracked entries, so it only reflects enter and exit callbacks that have already run.
    /// </summary>
    public int GetCollisionUnitCount( ) {
        return unitDic.Values.Count;
    }
    public bool IsEntity( ) {
        if (c2d != null && c2d.isTrigger == false && c2d.usedByEffector == false) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Counts tracked units whose own UnitCollider is solid (not a trigger, not an effector). Units
    /// without a UnitCollider are skipped.
    /// </summary>
    public int GetCollisionUnitCount_Entity( ) {
        int count = 0;
        foreach (Unit it in unitDic.Values) {
            if (it != null && it.uc != null && it.uc.IsEntity()) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Linear search over the tracked units; the count check only skips the enumeration when
    /// nothing is tracked.
    /// </summary>
    public bool ContainsCollisionUnit( Unit unit ) {
        if (unitDic.Count <= 0) {
            return false;
        }
        foreach (Unit it in unitDic.Values) {
            if (it == unit) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first unit in dictionary enumeration order, after copying all of them into an
    /// array.
    /// </summary>
    public Unit GetCollisionUnit( ) {
        if (unitDic.Count <= 0) {
            return null;
        }
        return GetAllCollisionUnit()[0];
    }
    public Unit[] GetAllCollisionUnit( ) {
        Unit[] unit = new Unit[unitDic.Values.Count];
        int i = 0;
        foreach (Unit u in unitDic.Values) {
            unit[i] = u;
            i++;
        }
        return unit;
    }
    /// <summary>
    /// Queries current overlaps directly, with triggers included and no other filter set here,
    /// instead of using the tracked dictionary. At most 100 colliders are read. A unit with several
    /// overlapping colliders appears once per collider.
    /// </summary>
    public Unit[] CheckAllCollisionUnit( ) {
        cf2d.useTriggers = true;
        cacuList.Clear();
        int a = c2d.OverlapCollider( cf2d, c2ds ); 
        for (int i = 0; i < a; i++) {
            if (c2ds[i]) {
                // Looks for the unit on the collider's own object first, then on its parents.
                Unit unit = c2ds[i].GetComponent<Unit>();
                if (!unit) {
                    unit = c2ds[i].GetComponentInParent<Unit>();
                }
                if (unit) {
                    cacuList.Add( unit );
                }
            }
        }
        return cacuList.ToArray();
    }
    public CollisionInfo[] GetAllCollisionInfo( ) {
        return collisionInfoList.ToArray();
    }
    /// <summary>
    /// A zero dir returns the oldest stored info. Otherwise it returns the first whose rotated
    /// vector tcdv matches under Unity's approximate Vector2 equality, so dir should be a unit axis
    /// vector expressed in local space.
    /// </summary>
    public CollisionInfo GetCollisionInfo( Vector2 dir = default( Vector2 ) ) {
        if (collisionInfoList.Count <= 0) {
            return null;
        }
        for (int i = 0; i < collisionInfoList.Count; i++) {
            if (dir == default( Vector2 )) {
                return collisionInfoList[i];
            } else {
                if (collisionInfoList[i].tcdv == dir) {
                    return collisionInfoList[i];
                }
            }
        }
        return null;
    }

    public void SetOffset( Vector2 offset ) {
        offset = GetColliderScaleSize( offset );
        c2d.offset = offset;
    }
    /// <summary>
    /// A zero value in the data means leave that setting as it is. Size is applied before the size
    /// offset because the offset is added to the current size. For example, sizeX 2 and sizeY 0
    /// still sets the size, and in SetSize the zero y then keeps the current height.
    /// </summary>
    public void Set( ColliderData cd ) {
        if (cd == null) {
            return;
        }
        Vector2 v2 = new Vector2( cd.sizeX, cd.sizeY );
        if (v2 != Vector2.zero) {
            SetSize( v2 );
        }
        v2 = new Vector2( cd.sizeOffsetX, cd.sizeOffsetY );
        if (v2 != Vector2.zero) {
            SetSizeOffset( v2 );
        }
        v2 = new Vector2( cd.offsetX, cd.offsetY );
        if (v2 != Vector2.zero) {
            SetOffset( v2 );
        }
        if (cd.radius != 0) {
            SetRadius( cd.radius );
        }
        if (cd.p != null && cd.p.Length > 0) {
            SetPoints( cd.p );
        }
        if (c2d) {
            if (cd.collisionMode == ColliderData.CollisionMode.Entity) {
                c2d.isTrigger = false;
            } else if (cd.collisionMode == ColliderData.CollisionMode.Trigger) {
                c2d.isTrigger = true;
            } else if (cd.collisionMode == ColliderData.CollisionMode.None) {
                c2d.enabled = false;
                c2d.isTrigger = true;
            }
        }
    }
    /// <summary>
    /// Adds to the current size rather than replacing it. A circle grows by the larger component,
    /// so (0.2,0.5) adds 0.5 to the radius.
    /// </summary>
    public void SetSizeOffset( Vector2 size ) {
        size = GetColliderScaleSize( size );
        if (Box) {
            Box.size += size;
        } else if (Capsule) {
            Capsule.size += size;
        } else if (Circle) {
            Circle.radius += size.x > size.y ? size.x : size.y;
        }
    }
    public void SetSize( Vector2 size ) {

        // For Sliced or Tiled sprites the size is multiplied by the sprite's scale size. Otherwise
        // it may be divided by the initial scale through GetColliderScaleSize.
        if (Box) {
            if (unit && unit.us) {
                if (unit.us.sr.drawMode == SpriteDrawMode.Sliced || unit.us.sr.drawMode == SpriteDrawMode.Tiled) {
                    size = new Vector2( size.x * unit.us.GetSpriteScaleSize().x, size.y * unit.us.GetSpriteScaleSize().y );
                } else {
                    size = GetColliderScaleSize( size );
                }
            } else {
                size = GetColliderScaleSize( size );
            }
            // A zero component keeps the collider's current value, so (2,0) on a 1x3 box gives
            // 2x3.
            if (size.x == 0) {
                size.x = Box.size.x;
            }
            if (size.y == 0) {
                size.y = Box.size.y;
            }
            Box.size = size;
        } else if (Capsule) {
            if (unit && unit.us) {
                if (unit.us.sr.drawMode == SpriteDrawMode.Sliced || unit.us.sr.drawMode == SpriteDrawMode.Tiled) {
                    size = new Vector2( size.x * unit.us.GetSpriteScaleSize().x, size.y * unit.us.GetSpriteScaleSize().y );
                } else {
                    size = GetColliderScaleSize( size );
                }
            } else {
                size = GetColliderScaleSize( size );
            }
            if (size.x == 0) {
                size.x = Capsule.size.x;
            }
            if (size.y == 0) {
                size.y = Capsule.size.y;
            }
            Capsule.size = size;
            // Only switches to Horizontal when the capsule is wider than tall; it never sets
            // Vertical here.
            if (size.y < size.x) {
                Capsule.direction = CapsuleDirection2D.Horizontal;
            }
        } else if (Circle) {
            size = GetColliderScaleSize( size );
            // A circle takes the larger scaled component as its radius.
            Circle.radius = (size.x > size.y ? size.x : size.y);
        }
    }
    /// <summary>
    /// Divides per axis by the sprite's initial scale when CanSetColliderScaleSize allows it. For
    /// example, an initial scale of (2,4) turns (1,1) into (0.5,0.25).
    /// </summary>
    private Vector2 GetColliderScaleSize( Vector2 size ) {
        if (CanSetColliderScaleSize()) {
            Vector2 initScaleSize = GetSpriteInitScaleSize();
            size = new Vector2( size.x / initScaleSize.x, size.y / initScaleSize.y );
        }
        return size;
    }
    /// <summary>
    /// Rewrites the given array in place and returns that same array.
    /// </summary>
    private Vector2[] GetColliderScaleSize( Vector2[] vs ) {
        if (CanSetColliderScaleSize()) {
            for (int i = 0; i < vs.Length; i++) {
                Vector2 initScaleSize = GetSpriteInitScaleSize();
                vs[i] = new Vector2( vs[i].x / initScaleSize.x, vs[i].y / initScaleSize.y );
            }
        }
        return vs;
    }
    /// <summary>
    /// Divides a single value by the smaller initial scale component. For example, with (2,4), a
    /// radius of 1 becomes 0.5.
    /// </summary>
    private float GetColliderScaleSize( float value ) {
        if (CanSetColliderScaleSize()) {
            Vector2 initScaleSize = GetSpriteInitScaleSize();
            if (initScaleSize.x < initScaleSize.y) {
                value = value / initScaleSize.x;
            } else {
                value = value / initScaleSize.y;
            }
        }
        return value;
    }
    /// <summary>
    /// Scaling applies only when all of these hold: the owner is not a CharacterUnit, its sprite
    /// draw mode is Simple, its sprite name starts with ES_, and the default world size differs
    /// from lastSpriteSize.
    /// </summary>
    private bool CanSetColliderScaleSize( ) {
        if (unit != null && 
           unit is CharacterUnit == false && 
            unit.us != null && unit.us.GetSpriteDrawMode() == SpriteDrawMode.Simple && 
            unit.GetSprite() != null && unit.GetSprite().name.StartsWith("ES_") && 
            unit.us.GetSpriteDefaultWorldSize() != unit.us.lastSpriteSize) {
            return true;
        }
        return false;
    }
    private Vector2 GetSpriteInitScaleSize( ) {
        return unit.us.GetSpriteScaleSize_Init();
    }
    public Vector2 GetSize( ) {
        if (Box) {
            return Box.size;
        } else if (Capsule) {
            return Capsule.size;
        } else if (Circle) {
            // A circle reports its radius on both axes, not its diameter.
            return new Vector2( Circle.radius, Circle.radius );
        }
        return Vector2.zero;
    }
    /// <summary>
    /// On a box, the radius becomes the edge radius that rounds its corners; other shapes are left
    /// unchanged.
    /// </summary>
    public void SetRadius( float radius ) {
        radius = GetColliderScaleSize( radius );
        if (Circle) {
            Circle.radius = radius;
        } else if (Box) {
            Box.edgeRadius = radius;
        }
    }
    /// <summary>
    /// Converts the data to vectors and scales them. They are applied only if c2d is a
    /// PolygonCollider2D.
    /// </summary>
    public void SetPoints( VectorData[] vds ) {
        Vector2[] p = new Vector2[vds.Length];
        for (int i = 0; i < p.Length; i++) {
            p[i] = vds[i].ToVector2();
        }
        p = GetColliderScaleSize( p );
        SetPoints( p );
    }
    public void SetPoints( Vector2[] points ) {
        if (Polygon) {
            Polygon.points = points;
        }
    }

    /// <summary>
    /// A capsule's direction follows its longer axis; equal sides give Vertical.
    /// </summary>
    public void SetCollider( Collider2D c2d ) {
        this.c2d = c2d;
        if (c2d is CapsuleCollider2D) {
            CapsuleCollider2D col = (CapsuleCollider2D)c2d;
            if (col.size.x > col.size.y) {
                col.direction = CapsuleDirection2D.Horizontal;
            } else {
                col.direction = CapsuleDirection2D.Vertical;
            }
        }
    }
    private void OnTriggerEnter2D( Collider2D c2d ) {
        if(E_OnEnter_Trigger != null) {
            E_OnEnter_Trigger.Invoke( c2d );  
        }
        // Only a unit's own registered collider counts. If the other unit has a UnitCollider whose
        // c2d is a different collider, this contact is ignored. Objects without a Unit are never
        // tracked.
        Unit unit = Unit.Get( c2d.gameObject );
        if (unit == null || (unit.uc != null && unit.uc.c2d != c2d)) {
            return;
        }
        // Repeated enters for an object that is already tracked do nothing, so unit events fire
        // once per entry.
        if (unitDic.ContainsKey( c2d.gameObject )) {
            return;
        } else {
            unitDic.Add( c2d.gameObject, unit );
        }

        unit = unitDic[c2d.gameObject];
        if (unit) {
            // Unit.targetUnit is static and set before RunUnitEvnet, so it already holds the other
            // unit while that event and the handlers run.
            Unit.targetUnit = unit;
            if (this.unit) {
                this.unit.RunUnitEvnet( UnitEvent.CollisionStart );
            }
            if (E_OnEnter_Unit != null) {
                E_OnEnter_Unit.Invoke( unit );
            }
        }
    }
    private void OnTriggerStay2D( Collider2D c2d ) {
        if (E_OnStay_Trigger != null) {
            E_OnStay_Trigger.Invoke( c2d );
        }
        // Stay reports only objects accepted by an earlier enter, so the Unit filter is not
        // repeated here.
        if (unitDic.ContainsKey( c2d.gameObject )) {
            Unit unit = unitDic[c2d.gameObject];
            if (unit) {
                Unit.targetUnit = unit;
                if (this.unit) {
                    this.unit.RunUnitEvnet( UnitEvent.CollisionStay );
                }
                if (E_OnStay_Unit != null) {
                    E_OnStay_Unit.Invoke( unit );
                }
            }
        }
    }
    private void OnTriggerExit2D( Collider2D c2d ) {
        
        if (E_OnExit_Trigger != null) {
            E_OnExit_Trigger.Invoke( c2d );
        }
        Unit exitUnit = Unit.Get( c2d.gameObject );
        // Same collider filter as enter, but an object without a Unit still reaches the dictionary
        // check, which finds nothing for it.
        if (exitUnit != null && exitUnit.uc != null && exitUnit.uc.c2d != c2d) {
            return;
        }
        if (unitDic.ContainsKey( c2d.gameObject )) {
            Unit unit = unitDic[c2d.gameObject];
            unitDic.Remove( c2d.gameObject );
            if (unit) {
                Unit.targetUnit = unit;
                if (this.unit) {
                    this.unit.RunUnitEvnet( UnitEvent.CollisionEnd );
                }
                if (E_OnExit_Unit != null) {
                    E_OnExit_Unit.Invoke( unit );
                }
            }
        }
    }

    private void OnCollisionEnter2D( Collision2D c2d ) {
        if (E_OnEnter_Collision != null) {
            E_OnEnter_Collision.Invoke( c2d );
        }
        Unit unit = Unit.Get( c2d.gameObject );
        // Collision2D.collider is the other body's collider, matched against that unit's
        // registered collider as in the trigger path.
        if (unit == null || (unit.uc != null && unit.uc.c2d != c2d.collider)) {
            return;
        }
        if (unitDic.ContainsKey( c2d.gameObject )) {
            return;
        } else {
            unitDic.Add( c2d.gameObject, unit );
        }

        unit = unitDic[c2d.gameObject];
        CollisionInfo ci = null;
        if (!collisionInfoDic.ContainsKey( c2d.gameObject )) {
            ci = new CollisionInfo();
            // transform must be set before C2d, because the C2d setter uses it to compute tcdv and
            // tcd.
            ci.transform = transform;
            ci.unit = unit;
            ci.C2d = c2d;
            collisionInfoList.Add( ci );
            collisionInfoDic.Add( c2d.gameObject, ci );
            // Usually returns the cached flags for this step; it only recomputes when no query has
            // run since FixedUpdate.
            UpdateCollisionDirection();
        }
        if (E_OnEnter_CollisionInfo != null) {
            // Reads from the dictionary so handlers get the stored info even when ci was not
            // created above.
            ci = collisionInfoDic[c2d.gameObject];
            E_OnEnter_CollisionInfo.Invoke( ci );
        }
        if (unit) {
            Unit.targetUnit = unit;
            UnitCollider.CollisionInfo.lastCreatedCollisionInfo = ci;
            if (this.unit) {
                this.unit.RunUnitEvnet( UnitEvent.CollisionStart );
            }
            if (E_OnEnter_Unit != null) {
                E_OnEnter_Unit.Invoke( unit );
            }
        }
    }
    private void OnCollisionStay2D( Collision2D c2d ) {
        if (E_OnStay_Collision != null) {
            E_OnStay_Collision.Invoke( c2d );
        }
        Unit unit = null;
        if (unitDic.ContainsKey( c2d.gameObject )) {
            unit = unitDic[c2d.gameObject];
            if (unit) {
                Unit.targetUnit = unit;
                if (this.unit) {
                    this.unit.RunUnitEvnet( UnitEvent.CollisionStay );
                }
                if (E_OnStay_Unit != null) {
                    E_OnStay_Unit.Invoke( unit );
                }
            }
        }
        if (collisionInfoDic.ContainsKey( c2d.gameObject )) {
            CollisionInfo ci = collisionInfoDic[c2d.gameObject];
            // Reassigning C2d recomputes the contact, normal and directions from this step's
            // Collision2D.
            ci.C2d = c2d;
            UpdateCollisionDirection();
        }
        if (E_OnStay_CollisionInfo != null) {
            if (collisionInfoDic.ContainsKey( c2d.gameObject ) == true) {
                CollisionInfo ci = collisionInfoDic[c2d.gameObject];
                E_OnStay_CollisionInfo.Invoke( ci );
            }
        }
    }
    private void OnCollisionExit2D( Collision2D c2d ) {
        if (E_OnExit_Collision != null) {
            E_OnExit_Collision.Invoke( c2d );
        }
        Unit unit = null;
        if (unitDic.ContainsKey( c2d.gameObject )) {
            unit = unitDic[c2d.gameObject];
            unitDic.Remove( c2d.gameObject );
            if (unit) {
                Unit.targetUnit = unit;
                if (this.unit) {
                    this.unit.RunUnitEvnet( UnitEvent.CollisionEnd );
                }
                if (E_OnExit_Unit != null) {
                    E_OnExit_Unit.Invoke( unit );
                }
            }
        }
        // The info is removed from both collections before the exit handlers run, so a handler no
        // longer finds it through GetCollisionInfo or GetAllCollisionInfo.
        if (collisionInfoDic.ContainsKey( c2d.gameObject )) {
            CollisionInfo ci = collisionInfoDic[c2d.gameObject];
            collisionInfoDic.Remove( c2d.gameObject );
            collisionInfoList.Remove( ci );
            UpdateCollisionDirection();
            if (E_OnExit_CollisionInfo != null) {
                E_OnExit_CollisionInfo.Invoke( ci );
            }
        }
    }
}
