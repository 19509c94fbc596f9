/*
 * Records key presses and releases from XInput, each stamped with the FixedUpdate frame it
 * happened in, and replays them. Backspace resets the frame counter and walks a copy of the
 * recording, feeding each entry back through XInput.AddKeyControlInfo on its frame. When the list
 * runs out it returns to recording.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyControl : MonoBehaviour
{
    public enum KeyControlMode
    {
        Record,
        Replay,
    }

    /// <summary>
    /// Counts FixedUpdate steps; recorded entries are stamped with it, and replay compares against
    /// it.
    /// </summary>
    public int frame = 0;
    public KeyControlMode kcm = KeyControlMode.Record;

    /// <summary>
    /// Next entry to replay, or null when not replaying.
    /// </summary>
    KeyControlInfo ckci = null;
    List<KeyControlInfo> kciList = new List<KeyControlInfo>();
    List<KeyControlInfo> replayKCIList = new List<KeyControlInfo>();

    int replayIndex = 0;

    public class KeyControlInfo
    {
        public int frame;
        public KeyCode kc;
        /// <summary>
        /// Recorded as 0 for a press and 2 for a release; replay turns a 1 into 0.
        /// </summary>
        public int state;
    }

    public static KeyControl Create(KeyControlMode kcm)
    {
        KeyControl kc = new GameObject("KeyControl").AddComponent<KeyControl>();
        kc.kcm = kcm;
        return kc;
    }

    private void OnEnable()
    {
        AddAnyKeyEvent();
    }

    private void OnDisable()
    {
        RemoveAnyKeyEvent();
    }

    void AddAnyKeyEvent()
    {
        XInput.E_AnyKeyDown += OnAnyKeyDown;
        XInput.E_AnyKeyUp += OnAnyKeyUp;
    }

    void RemoveAnyKeyEvent()
    {
        XInput.E_AnyKeyDown -= OnAnyKeyDown;
        XInput.E_AnyKeyUp -= OnAnyKeyUp;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            ReplayKeyStart();
        }
    }

    private void FixedUpdate()
    {
        if(ckci != null)
        {
            // Every entry stamped with the current frame is replayed in the same step, because
            // ReplayKey advances ckci each time.
            while (ckci != null && ckci.frame == frame)
            {
                if (ckci.state == 1)
                    ckci.state = 0;
                Debug.Log("回放按键" + ckci.kc + ",状态：" + ckci.state);
                XInput.AddKeyControlInfo(ckci);
                ReplayKey();
            }
        }
        
        frame++;
    }

    void OnAnyKeyDown()
    {
        AddKeyControlInfo(0);
        Debug.Log(XInput.TriggerKeyName() + "按下");
    }

    void OnAnyKeyUp()
    {
        AddKeyControlInfo(2);
        Debug.Log(XInput.TriggerKeyName() + "弹起");
    }

    void AddKeyControlInfo(int state)
    {
        // Input arriving during replay is not recorded.
        if (kcm == KeyControlMode.Replay)
            return;

        KeyControlInfo kci = new KeyControlInfo();
        kci.frame = frame;
        kci.kc = XInput.TriggerKeyCode();
        kci.state = state;
        kciList.Add(kci);
    }

    /// <summary>
    /// Copies the recording so replay walks a fixed list; pressing Backspace again restarts from
    /// frame 0.
    /// </summary>
    void ReplayKeyStart()
    {
        frame = 0;
        replayIndex = 0;
        kcm = KeyControlMode.Replay;
        Debug.Log("回放按键开始");

        replayKCIList.Clear();
        replayKCIList.AddRange(kciList);
        ReplayKey();
    }

    void ReplayKey()
    {
        Debug.Log(replayIndex + "___" + replayKCIList.Count);
        if (replayKCIList.Count > 0 && replayIndex < replayKCIList.Count)
        {
            ckci = replayKCIList[replayIndex];
            replayIndex++;
        }
        else
        {
            ckci = null;
            Debug.Log("回放按键结束");
            kcm = KeyControlMode.Record;
        }
    }
}
