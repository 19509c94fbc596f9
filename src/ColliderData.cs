/// <summary>
/// 碰撞数据: how a unit's collider is shaped (UnitCollider.Set reads it). Zero sizes and offsets keep the
/// collider's own values.
/// </summary>
public class ColliderData
{
    public enum CollisionMode
    {
        [Info(Name = "实体")]
        Entity,
        [Info(Name = "触发")]
        Trigger,
        [Info(Name = "无碰撞")]
        None,
    }

    [Info(Name = "碰撞模式")]
    public CollisionMode collisionMode = CollisionMode.Entity;
    /// <summary>
    /// "Box", "Circle", "Capsule" or "Polygon".
    /// </summary>
    [Info(Name = "碰撞体类型")]
    public string colliderType = "Box";
    [Info(Name = "宽度")]
    public float sizeX;
    [Info(Name = "高度")]
    public float sizeY;
    [Info(Name = "宽度增量")]
    public float sizeOffsetX;
    [Info(Name = "高度增量")]
    public float sizeOffsetY;
    [Info(Name = "X偏移")]
    public float offsetX;
    [Info(Name = "Y偏移")]
    public float offsetY;
    [Info(Name = "半径")]
    public float radius;
    /// <summary>
    /// 多边形顶点
    /// </summary>
    [Info(Name = "顶点")]
    public VectorData[] p;

    public ColliderData() { }
}
