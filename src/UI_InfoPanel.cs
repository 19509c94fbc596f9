using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 信息面板
/// The message log of the game screen: each AddInfo shows one line (UI_TextInfo) under the ones
/// before it. A line fades out when its time runs out; a time of 0 keeps it until it is removed,
/// and a locked line stays until it is removed. A line with a callback can be clicked.
/// The panel is created on first use.
/// </summary>
public class UI_InfoPanel : MonoBehaviour
{
    /// <summary>
    /// Seconds a new line stays when no time is given.
    /// </summary>
    const float DefaultTime = 5f;
    /// <summary>
    /// Seconds a line takes to fade out.
    /// </summary>
    const float FadeTime = 0.5f;

    /// <summary>
    /// Holds the lines, top to bottom.
    /// </summary>
    public RectTransform grid;
    /// <summary>
    /// At most this many lines that are neither locked nor fading; the oldest goes first.
    /// </summary>
    public int maxCount = 8;
    public float spacing = 4;

    private static UI_InfoPanel instance;
    private List<UI_TextInfo> list = new List<UI_TextInfo>();

    public static UI_InfoPanel Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    static UI_InfoPanel GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_InfoPanel").GetComponent<UI_InfoPanel>();
        }
        return instance;
    }

    /// <summary>
    /// Shows a line. time: seconds it stays; 0 keeps it until removed; below 0 the default time.
    /// </summary>
    public static UI_TextInfo AddInfo(string text, float time = -1)
    {
        UI_InfoPanel ip = GetInstance();
        UI_TextInfo ti = OBJ.CreateUI("UI/Game/UI_TextInfo", ip.grid).GetComponent<UI_TextInfo>();
        ti.panel = ip;
        ti.SetText(text);
        ti.SetTime(DefaultTime);
        if (time >= 0)
        {
            ti.SetTime(time);
        }
        ip.list.Add(ti);
        ip.Trim();
        ip.UpdateLayout();
        UI_TextInfo.lastCreatedTextInfo = ti;
        return ti;
    }

    /// <summary>
    /// Removes every line that is not locked.
    /// </summary>
    public static void ClearInfo()
    {
        if (instance == null)
        {
            return;
        }
        foreach (UI_TextInfo ti in instance.list.ToArray())
        {
            if (ti != null && !ti.isLock)
            {
                ti.Remove(true);
            }
        }
    }

    public static UI_TextInfo ClearAndAddInfo(string text, float time = -1)
    {
        ClearInfo();
        return AddInfo(text, time);
    }

    /// <summary>
    /// Whether the pointer is on a line that can be clicked, so a touch meant for the log does not
    /// also press what lies under it.
    /// </summary>
    public bool IsClickInfoPanel()
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].isPointerOver && list[i].HasCallback())
            {
                return true;
            }
        }
        return false;
    }

    void Trim()
    {
        int count = 0;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            UI_TextInfo ti = list[i];
            if (ti == null || ti.isLock || ti.IsFading())
            {
                continue;
            }
            count++;
            if (count > maxCount)
            {
                ti.Remove(true);
            }
        }
    }

    /// <summary>
    /// Stacks the lines from the top down by their height.
    /// </summary>
    void UpdateLayout()
    {
        list.RemoveAll(ti => ti == null);
        float y = 0;
        for (int i = 0; i < list.Count; i++)
        {
            RectTransform rt = list[i].GetComponent<RectTransform>();
            float h = Mathf.Max(list[i].uiText.preferredHeight, list[i].uiText.fontSize);
            rt.sizeDelta = new Vector2(grid.sizeDelta.x, h);
            rt.anchoredPosition = new Vector2(0, y - h / 2);
            y -= h + spacing;
        }
    }

    private void LateUpdate()
    {
        UpdateLayout();
    }

    /// <summary>
    /// 文本信息
    /// One line of the panel.
    /// </summary>
    public class UI_TextInfo : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void D_Callback(UI_TextInfo ti);

        /// <summary>
        /// The line AddInfo created last.
        /// </summary>
        public static UI_TextInfo lastCreatedTextInfo;

        public Text uiText;
        /// <summary>
        /// A locked line does not run out, and ClearInfo leaves it.
        /// </summary>
        public bool isLock;

        internal UI_InfoPanel panel;
        internal bool isPointerOver;

        private D_Callback callback;
        private string type;
        private object value;
        private Color baseColor = Color.white;
        /// <summary>
        /// Seconds left; 0 for no limit.
        /// </summary>
        private float time;
        /// <summary>
        /// Seconds of fading left; above 0 while the line fades out.
        /// </summary>
        private float fade;

        private void Awake()
        {
            baseColor = uiText.color;
        }

        public Color color
        {
            get { return baseColor; }
            set
            {
                baseColor = value;
                uiText.color = value;
            }
        }

        public string text
        {
            get { return uiText.text; }
        }

        public void SetText(string text)
        {
            // A text starting with '@' is a wording of TextData (with the player's key names).
            uiText.text = TextData.GetText(text);
        }

        /// <summary>
        /// Changes the text and brings back a line that was fading. time below 0 keeps the time
        /// left (a fading line gets the default time).
        /// </summary>
        public void Set(string text, float time = -1)
        {
            SetText(text);
            if (time >= 0)
            {
                SetTime(time);
            }
            else if (IsFading())
            {
                SetTime(DefaultTime);
            }
        }

        /// <summary>
        /// Seconds the line stays from now; 0 keeps it until removed; below 0 changes nothing.
        /// </summary>
        public void SetTime(float time)
        {
            if (time < 0)
            {
                return;
            }
            this.time = time;
            fade = 0;
            uiText.color = baseColor;
        }

        /// <summary>
        /// Clicking the line calls callback with it.
        /// </summary>
        public void SetCallback(D_Callback callback)
        {
            this.callback = callback;
            if (callback != null && GetComponent<Button>() == null)
            {
                gameObject.AddComponent<Button>().onClick.AddListener(OnClick);
            }
        }

        internal bool HasCallback()
        {
            return callback != null;
        }

        /// <summary>
        /// Marks what the line carries, e.g. "I" for a player's chat message.
        /// </summary>
        public void SetType(string type)
        {
            this.type = type;
        }

        public void SetValue(object value)
        {
            this.value = value;
        }

        public T GetValue<T>()
        {
            if (value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Removes the line: at once, or by fading it out.
        /// </summary>
        public void Remove(bool immediately = false)
        {
            if (immediately)
            {
                if (panel != null)
                {
                    panel.list.Remove(this);
                }
                Destroy(gameObject);
                return;
            }
            isLock = false;
            if (!IsFading())
            {
                fade = FadeTime;
            }
        }

        internal bool IsFading()
        {
            return fade > 0;
        }

        public void OnClick()
        {
            if (callback != null)
            {
                callback(this);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPointerOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerOver = false;
        }

        /// <summary>
        /// Unscaled time, so that lines also run out while the game is paused.
        /// </summary>
        private void Update()
        {
            if (fade > 0)
            {
                fade -= Time.unscaledDeltaTime;
                Color c = baseColor;
                c.a = baseColor.a * Mathf.Clamp01(fade / FadeTime);
                uiText.color = c;
                if (fade <= 0)
                {
                    Remove(true);
                }
            }
            else if (!isLock && time > 0)
            {
                time -= Time.unscaledDeltaTime;
                if (time <= 0)
                {
                    time = 0;
                    fade = FadeTime;
                }
            }
        }

        private void OnDestroy()
        {
            if (panel != null)
            {
                panel.list.Remove(this);
            }
        }
    }
}
