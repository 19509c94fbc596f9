using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 艾克斯: the editor's helper, who tells the player short notes (what cannot be done, hints). Each
/// note stays for its own time; the newest is at the bottom. Instance is the one in the scene, made
/// from its view when there is none.
/// </summary>
public class UI_Aikesi : MonoBehaviour
{
    public Text contentText;
    /// <summary>
    /// Shown while there is a note.
    /// </summary>
    public GameObject panel;

    /// <summary>
    /// The most notes shown at once; older ones give way.
    /// </summary>
    public int maxCount = 5;

    class TextContent
    {
        public string text;
        public float time;
    }

    private List<TextContent> list = new List<TextContent>();

    private static UI_Aikesi instance;

    public static UI_Aikesi Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<UI_Aikesi>();
            }
            if (!instance)
            {
                instance = OBJ.CreateUI("UI/UI_Aikesi").GetComponent<UI_Aikesi>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        Show();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Adds a note (an "@" text is looked up in TextData) shown for time seconds.
    /// </summary>
    public void AddTextContent(string text, float time)
    {
        if (text == null || text.Length <= 0)
        {
            return;
        }
        TextContent tc = new TextContent();
        tc.text = TextData.GetText(text);
        tc.time = time;
        list.Add(tc);
        while (list.Count > maxCount)
        {
            list.RemoveAt(0);
        }
        Show();
    }

    /// <summary>
    /// The notes run out in real time, also while the game is paused.
    /// </summary>
    private void Update()
    {
        bool change = false;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            list[i].time -= Time.unscaledDeltaTime;
            if (list[i].time <= 0)
            {
                list.RemoveAt(i);
                change = true;
            }
        }
        if (change)
        {
            Show();
        }
    }

    void Show()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < list.Count; i++)
        {
            if (i > 0)
            {
                sb.Append('\n');
            }
            sb.Append(list[i].text);
        }
        if (contentText != null)
        {
            contentText.text = sb.ToString();
        }
        if (panel != null)
        {
            panel.SetActive(list.Count > 0);
        }
    }
}
