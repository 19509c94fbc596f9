/*
 * Builds a private table of GameInternalData rules keyed by string; its only entry, L1, allows
 * just wall_1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameInternalDataManager  {

    Dictionary<string, GameInternalData> dic;

    public GameInternalDataManager() {
        this.dic = new Dictionary<string, GameInternalData> {
            { "L1", new GameInternalData(){ availableData = new string[]{"wall_1"} }  },
        };
    }

}
