/*
 * Drives one on-screen key. Entering and leaving it with the pointer switches the state of a
 * VirtualKey registered with XInput. A move key instead owns four VirtualKeys bound to A, D, W and
 * S, and picks among them by where the pointer sits inside the key. The manager passes in a
 * default and a current VirtualKeyInfo_Single through SetDefVKI and SetVKI, then Set applies
 * position, scale and alpha from the current one. In set mode nothing is registered: a press
 * starts a drag handled in FixedUpdate that writes the position back into vki, and two presses
 * within 0.3 seconds raise E_OnDoubleClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UI_VirtualKey : MonoBehaviour 
	,IPointerDownHandler 
	,IPointerUpHandler
    ,IPointerEnterHandler
    ,IPointerExitHandler
{
    private VirtualKey vk = new VirtualKey();
    public KeyCode kc;

    public bool isMoveVK;
    public UI_VirtualKey assExitVK;

	private Text text;
	private Image image;

	public RectTransform rt;
    private Canvas canvas;

    public VirtualKeyInfo_Single defVKI;
    public VirtualKeyInfo_Single vki;

    #region Alpha Data

    public float initDefAlpha = -1; //预制体上的初始的普通状态下的透明度数据
    public float initClickAlpha = -1; //预制体上的初始的点击状态下的透明度数据
    public float defAlpha = -1; //当前的普通状态下的透明度数据
    public float clickAlpha = -1; //当前的点击状态下的透明度数据

    #region Scale Alpha Data
    public float defAlphaScale = 1;
    public float clickAlphaScale = 1;
    #endregion 

    #endregion 

    private Vector2 defSize; //原始大小
    
    private VirtualKey leftVK;
    private VirtualKey rightVK;
    private VirtualKey upVK;
    private VirtualKey downVK;
    /// <summary>
    /// Dead zone for the move key: the offset on the dominant axis must go beyond plus or minus
    /// this value before a direction key goes down.
    /// </summary>
    private float moveVKInterval;

    /// <summary>
    /// 初始大小
    /// </summary>
    private Vector2 initSize;
    private Vector2 initPos;

    #region 设置界面
    /// <summary>
    /// After each set-mode press, doubleClickTime_ counts down from doubleClickTime; a press while
    /// it is still positive counts as a double click.
    /// </summary>
    private float doubleClickTime = 0.3f;
    private bool useSet;
    private float doubleClickTime_ = 0;

    #endregion

    /// <summary>
    /// Proxies the state stored on vk. UpdateAlpha treats 0 and 1 as active (click alpha) and any
    /// other value as idle (default alpha).
    /// </summary>
    int state
    {
        get
        {
            return vk.state;
        }
        set
        {
            vk.state = value;
        }
    }

    #region Set

    #region Set Position Size
    public void SetDefVKI(VirtualKeyInfo_Single vki)
    {
        this.defVKI = vki;
        // The scale at this moment becomes the base that Set multiplies by vki.size.
        defSize = rt.localScale;
    }
    public void SetVKI(VirtualKeyInfo_Single vki)
    {
        this.vki = vki;
    }

    /// <summary>
    /// 回退修改
    /// </summary>
    /// <param name="defVKI"></param>
    public void ReVKI(VirtualKeyInfo_Single defVKI = null)
    {
        // Falls back to the stored default when no argument is given; the manager passes its
        // pre-edit snapshot here to undo an edit. If vki or the source is null, nothing happens.
        if (defVKI == null) defVKI = this.defVKI;
        if (vki != null && defVKI != null)
        {
            vki.Copy(defVKI);
            UpdateAlpha();
        }
    }

    /// <summary>
    /// 保存设置
    /// </summary>
    public void SaveVKI()
    {
        // Stores the current world position, creating vki.pos on the first save; vki must already
        // be assigned.
        if (vki.pos == null) vki.pos = VectorData.Create(rt.position);
        else
            vki.pos.Set(rt.position);
        UpdateAlpha();
    }

    /// <summary>
    /// 设置
    /// </summary>
    public void Set()
    {
        if (vki == null) return;
        // A null vki.pos leaves the key where the prefab placed it. Scale is defSize times
        // vki.size, keeping z: defSize (1,1) with size 1.5 gives (1.5,1.5).
        if (vki.pos != null) rt.position = vki.pos.ToVector3();
        rt.localScale = new Vector3(defSize.x * vki.size, defSize.y * vki.size, rt.localScale.z);

        UpdateAlpha();
    }

    #endregion 

    #region Key Alpha

    /// <summary>
    /// 设置虚拟按键的透明度
    /// </summary>
    public void SetAlpha(float value)
    {
        // Only alpha changes; the RGB of image and label is kept, and a missing Image or Text is
        // skipped by the helpers.
        var c = GetImageColor();
        c.a = value;
        SetImageColor(c);
        c = GetTextColor();
        c.a = value;
        SetTextColor(c);
    }

    public void UpdateAlpha()
    {
        if (vki != null)
        {
            // A positive S_ value wins over the plain one; zero or a negative value falls back to
            // it.
            if (vki.S_ClickAlpha > 0)
                clickAlpha = vki.S_ClickAlpha;
            else
                clickAlpha = vki.clickAlpha;

            if (vki.S_DefAlpha > 0)
                defAlpha = vki.S_DefAlpha;
            else
                defAlpha = vki.defAlpha;

            if (vki.defAlphaScale >= 0)
                defAlphaScale = vki.defAlphaScale;
            if (vki.clickAlphaScale >= 0)
                clickAlphaScale = vki.clickAlphaScale;
        }

        // A negative alpha means unset, so active keys use 1 and idle keys 0.5, each times its
        // scale. Example: clickAlpha -1 with clickAlphaScale 0.8 gives 0.8; defAlpha 0.4 with
        // defAlphaScale 0.5 gives 0.2.
        if (state == 0 || state == 1)
        {
            if (clickAlpha < 0)
                SetAlpha(1 * clickAlphaScale);
            else
                SetAlpha(clickAlpha * clickAlphaScale);
        }
        else
        {
            if (defAlpha < 0)
                SetAlpha(0.5f * defAlphaScale);
            else
                SetAlpha(defAlpha * defAlphaScale);
        }
    }

    public void SetImageColor(Color c)
    {
        if (image) image.color = c;
    }

    public Color GetImageColor()
    {
        if (image) return image.color;
        return Color.white;
    }

    public Color GetTextColor()
    {
        if (text) return text.color;
        return Color.white;
    }

    public void SetTextColor(Color c)
    {
        if (text) text.color = c;
    }

    #endregion 

    #region Text

    public void SetText(string text)
    {
        if (this.text) this.text.text = text;
    }

    #endregion 

    #region KeyCode

    public void SetKeyCode(KeyCode kc)
    {
        if (vk != null) vk.kc = kc;
        this.kc = kc;
        // The label shows the enum name, which is also the text the manager uses to find this key
        // and its saved entry; KeyCode.Space gives "Space".
        SetText(kc.ToString());
    }

    public KeyCode GetKeyCode()
    {
        return this.kc;
    }

    #region State

    public int GetState()
    {
        return this.state;
    }

    #endregion 

    #endregion 

    #endregion 

    public bool UseSet
    {
        get { return useSet; }
        set { useSet = value; }
    }

    PointerEventData ed;
    public delegate void D_OnDoubleClick(UI_VirtualKey vk);
    public event D_OnDoubleClick E_OnDoubleClick;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses matter only in set mode; in play mode input comes from pointer enter and exit.
        if (!useSet) return;

        ed = eventData;


        // A countdown still running from an earlier press makes this the second click. The
        // countdown restarts either way, so a third quick press fires again.
        if (doubleClickTime_ > 0)
        {
            if (E_OnDoubleClick != null) E_OnDoubleClick(this);
        }

        doubleClickTime_ = doubleClickTime;

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!useSet) return;

        // Only the press that started the drag can end it. Clearing lastPos makes the next drag
        // begin without a jump.
        if (ed == eventData)
        {
            ed = null;
            lastPos = Vector3.zero;
        }
    }

	private void Awake () {
		text = GetComponentInChildren<Text>();
		image = GetComponent<Image>();
        // Gives vk the inspector key code before Start can register it.
        vk.kc = kc;
        // These are the baseline for SetSize and are captured before any resizing.
        initSize = (transform as RectTransform).sizeDelta;
        initPos = (transform as RectTransform).anchoredPosition;

        rt = GetComponent<RectTransform>();
        // The root Canvas supplies the camera for the screen-point conversions in FixedUpdate, so
        // the key must sit under one.
        canvas = rt.root.GetComponent<Canvas>();
	}

    public void Enter()
    {
        if (UI_InfoPanel.Instance != null)
            if (UI_InfoPanel.Instance.IsClickInfoPanel()) return;

        // Only a change from idle sets state 0 and refreshes alpha, so repeated enters do nothing.
        if (state != 0 && state != 1)
        {
            state = 0;
            UpdateAlpha();
        }
    }

    public void Exit()
    {
        if (state == 0 || state == 1)
        {
            SetVKIndex(0);
            state = 2;
            UpdateAlpha();
        }
    }

    void Update()
    {
        if (doubleClickTime_ > 0)
        {
            // Unscaled time keeps the double-click window running while Time.timeScale is 0.
            doubleClickTime_ -= Time.unscaledDeltaTime;
        }
    }

    void FixedUpdate()
    {
        // pos is the pointer's offset from this key's pivot in local space, and the larger axis
        // decides. Example: (30,-10) goes to CheckLRMove and, if 30 exceeds moveVKInterval,
        // presses right and releases the other three.
        if (med != null)
        {
            Vector2 pos;
		    if ( RectTransformUtility.ScreenPointToLocalPointInRectangle(
                transform as RectTransform, med.position, canvas.worldCamera, out pos))
            {
            }
            
            if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
            {
                CheckLRMove(pos);
            }
            else
            {
                CheckUDMove(pos);
            }
        }

        // The pointer becomes a world point on the canvas plane, and the key moves by the change
        // since the last step, so grabbing off-centre does not snap it. A zero lastPos marks the
        // first step, which moves nothing.
        if (ed != null)
        {
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                canvas.transform as RectTransform, ed.position, canvas.worldCamera, out pos))
            {
            }
            if (lastPos == Vector3.zero) lastPos = pos;
            rt.position += (pos - lastPos);
            if (vki.pos == null) vki.pos = VectorData.Create(rt.position);
            else vki.pos.Set(rt.position);
            lastPos = pos;
        }
    }

    /// <summary>
    /// At most one of left and right is down afterwards, and up and down are always released, so
    /// only one direction is ever held.
    /// </summary>
    private void CheckLRMove(Vector2 pos)
    {
        if (pos.x > moveVKInterval)
        {
            rightVK.OnDown();
            leftVK.OnUp();
        }
        else if (pos.x < -moveVKInterval)
        {
            leftVK.OnDown();
            rightVK.OnUp();
        }
        else
        {
            leftVK.OnUp();
            rightVK.OnUp();
        }
        downVK.OnUp();
        upVK.OnUp();
    }

    private void CheckUDMove(Vector2 pos)
    {
        if (pos.y > moveVKInterval)
        {
            upVK.OnDown();
            downVK.OnUp();
        }
        else if (pos.y < -moveVKInterval)
        {
            downVK.OnDown();
            upVK.OnUp();
        }
        else
        {
            downVK.OnUp();
            upVK.OnUp();
        }
        leftVK.OnUp();
        rightVK.OnUp();
    }

    Vector3 lastPos;
    Vector3 pos;

	private void Start () {
        // Play mode registers keys with XInput: a move key registers its four direction keys, any
        // other key registers vk. Set mode registers nothing and clears isMoveVK, so pointer
        // events never touch the direction keys.
        if (!useSet)
        {
            if (isMoveVK)
            {
                leftVK = new VirtualKey();
                leftVK.kc = KeyCode.A;
                rightVK = new VirtualKey();
                rightVK.kc = KeyCode.D;
                upVK = new VirtualKey();
                upVK.kc = KeyCode.W;
                downVK = new VirtualKey();
                downVK.kc = KeyCode.S;

                XInput.AddVirtualKey(leftVK);
                XInput.AddVirtualKey(rightVK);
                XInput.AddVirtualKey(upVK);
                XInput.AddVirtualKey(downVK);
            }
            else
            {
                XInput.AddVirtualKey(vk);
            }
        }
        else
        {
            isMoveVK = false;
        }

        UpdateAlpha();
	}

    private void SetVKIndex(int index)
    {
        XInput.SetVirtualKeyIndex(vk, index);
    }

    void OnDestroy()
    {
        // Unregisters what Start registered, using the same useSet and isMoveVK tests.
        if (!useSet)
        {
            if (isMoveVK)
            {
                XInput.RemoveVirtualKey(leftVK);
                XInput.RemoveVirtualKey(rightVK);
                XInput.RemoveVirtualKey(upVK);
                XInput.RemoveVirtualKey(downVK);
            }
            else
            {
                XInput.RemoveVirtualKey(vk);
            }
        }
    }

    #region 修改大小
    /// <summary>
    /// Resizes from the Awake size and shifts by half the growth: initSize (100,100) with ratio 1.2
    /// gives (120,120), and the anchored position moves by (10,10).
    /// </summary>
    public void SetSize(float ratio)
    {
        (transform as RectTransform).sizeDelta = initSize * ratio;
        (transform as RectTransform).anchoredPosition = initPos + ((transform as RectTransform).sizeDelta - initSize) * 0.5f;
    }
    #endregion 

    PointerEventData med;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only a move key tracks the hovering pointer, which FixedUpdate reads until exit.
        if (isMoveVK) med = eventData;
        Enter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving releases all four direction keys, so none stays held once the pointer is gone.
        if (isMoveVK)
        {
            med = null;
            leftVK.OnUp();
            rightVK.OnUp();
            upVK.OnUp();
            downVK.OnUp();
        }
        Exit();
    }
}
