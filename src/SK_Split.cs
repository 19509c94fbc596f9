/// <summary>
/// When run, it creates count units of the configured type at this unit's position. They are spread
/// evenly around a circle, each moves outward at speed, is deleted after time, and takes this
/// unit's colour.
/// </summary>
[SkillInfo(Name = "分裂")]
public class SK_Split : Skill
{
    //分裂类型
    [Info(Name = "分裂类型",SetType =typeof(UnitData))]
    public string ud="IW_Cherry_B";
    private UnitData ud_;
    //数量
    [Info(Name = "数量")]
    public int count=4;
    //移动速度
    [Info(Name = "移动速度")]
    public float speed=5;
    //持续时间
    [Info(Name = "持续时间")]
    public float time=10;

    protected override void OnInit()
    {
        base.OnInit();

        if(ud!=null)
        {
            ud_ = GameData.GetInstance().uda.GetUnitData(ud);
        }
    }

    public override void OnRun()
    {
        if(ud != null)
        {
            for (int i = 0; i < count; i++)
            {
                Unit u = Unit.TCreate(ud_, unit.GetPos());
                if (u != null)
                {
                    // For example, count 4 gives the angles 0, 90, 180 and 270.
                    float a = 360f / count * i;
                    u.SetRotate(a);
                    u.LastsMove_SpeedAngle(speed, a);
                    u.Delete_I(time);
                    u.SetColor(unit.GetColor(),false);
                }
            }
        }
    }
}
