/*
 * Decides whether an object id may be used: a non-null unavailableData acts as a blacklist and
 * availableData is then ignored; otherwise a non-null availableData acts as a whitelist.
 */
using UnityEngine;

/// <summary>
/// 游戏内部数据
/// </summary>
public class GameInternalData {

    /// <summary>
    /// 是否允许修改
    /// </summary>
    public bool canEdit = false;
    /// <summary>
    /// 仅限于该类型的ID可用
    /// </summary>
    public string[] availableData = null;

    /// <summary>
    /// 限制该类型的ID这些ID可用
    /// </summary>
    public string[] unavailableData = null;

    public bool DataIsAvailable(ObjectData od) {
        if (od == null) {
            return false;
        }
        // Example: unavailableData {"a"} with availableData {"b"} lets id "c" through, because the
        // whitelist is never checked; with neither list set, every non-null object passes.
        if (unavailableData != null) {
            for (int i = 0; i < unavailableData.Length; i++) {
                if (unavailableData[i] == od.id) {
                    return false;
                }
            }
        } else if (availableData != null) {
            for (int i = 0; i < availableData.Length; i++) {
                if (availableData[i] == od.id) {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

}
