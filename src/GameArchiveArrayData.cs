/// <summary>
/// 游戏存档数据数组
/// The archive slots of one game: slot i holds the GameArchiveData saved under
/// GameData.GameArchiveKey "i" (a game without a slot key uses slot 0). Stored as one JSON entry by
/// GameArchiveArray.
/// </summary>
public class GameArchiveArrayData
{
    /// <summary>
    /// 各存档位的存档（空为该存档位没有存档）
    /// </summary>
    public GameArchiveData[] gads = new GameArchiveData[0];

    public GameArchiveArrayData()
    {
    }

    /// <summary>
    /// 创建一个没有存档的数组
    /// </summary>
    public static GameArchiveArrayData Create()
    {
        return new GameArchiveArrayData();
    }

    /// <summary>
    /// 获取存档位的存档，没有时为空
    /// </summary>
    public GameArchiveData Get(int index)
    {
        if (gads == null || index < 0 || index >= gads.Length)
        {
            return null;
        }
        return gads[index];
    }

    /// <summary>
    /// 设置存档位的存档（空为删除该存档）
    /// </summary>
    public void Set(int index, GameArchiveData gad)
    {
        if (index < 0)
        {
            return;
        }
        if (gads == null)
        {
            gads = new GameArchiveData[0];
        }
        if (index >= gads.Length)
        {
            if (gad == null)
            {
                return;
            }
            GameArchiveData[] temp = new GameArchiveData[index + 1];
            System.Array.Copy(gads, temp, gads.Length);
            gads = temp;
        }
        gads[index] = gad;
    }

    /// <summary>
    /// 是否没有任何存档
    /// </summary>
    public bool IsEmpty()
    {
        if (gads != null)
        {
            for (int i = 0; i < gads.Length; i++)
            {
                if (gads[i] != null)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
