/// <summary>
/// A skill that the level editor can point at another unit (Alt-click): the pointed unit becomes its
/// target, path node, linked gate and so on.
/// </summary>
public interface IPointing
{
    void OnPointing(Unit target);
}
