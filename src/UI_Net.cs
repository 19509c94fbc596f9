/*
 * Runs the LAN game browser. While the panel is enabled, two background threads send this
 * machine's address over UDP and listen for room announcements. Update on the main thread then
 * merges the collected announcements into the selection list. Announcements go into ghiList under
 * a lock, de-duplicated by IP. UpdateList refreshes the timer of each known frame or adds a new
 * frame that removes itself when its timer ends. Create and join go through NetManager on port
 * 6000, with a shared info box that shows progress, times out after five seconds and reports
 * errors. On success it calls gh and closes the panel. Disabling the panel sets isClose and closes
 * both sockets.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class UI_Net : MonoBehaviour
{
    public UI_GameHall gh;

    private UI_SelectPanel sp;

    public Button createButton;
    public Button joinButton;
    public Button closeButton;
    public Text infoText;
    public InputField ipIF;

    /// <summary>
    /// Static, so the LAN warning appears once per run across all panel instances.
    /// </summary>
    static bool createTestWindowEnd;
    public void Start()
    {
        sp = GetComponent<UI_SelectPanel>();
        sp.E_OnSelect += OnSelect;
        sp.E_OnDoubleClick += OnDoubleClick;
        createButton.onClick.AddListener(OnClickCreateButton);
        joinButton.onClick.AddListener(OnClickJoinButton);
        closeButton.onClick.AddListener(Close);

        if (!createTestWindowEnd)
        {
            UI_InfoBox.Create("注意", "局域网联机目前只是个半成品\n使用过程中可能会遇到很多BUG\n\n如果在同一[WIFI]下不能刷出房间基本就连不上了");
            createTestWindowEnd = true;
        }
    }

    UI_InfoBox ib;
    UI_InfoBox IB
    {
        get
        {
            // Built on first use with its close button hidden and a 5 s timer. OnCloseInfoBox
            // clears ib, so the next use builds a fresh box.
            if(ib== null)
            {
                ib = UI_InfoBox.Create(string.Empty, string.Empty);
                ib.E_OnTimerExpires += OnInfoBoxTimerExpires;
                ib.SetCloseButtonActive(false);
                ib.E_OnClose += OnCloseInfoBox;
                ib.SetTimer(5);
            }
            return ib;
        }
    }

    void OnCloseInfoBox()
    {
        ib = null;
    }

    void OnInfoBoxTimerExpires()
    {
        // Only relabels a box that still exists. The pending operation keeps running, so the user
        // may keep waiting.
        if(ib)
        {
            ib.SetLabel("操作超时！");
            ib.SetContent("你可以继续等待或者关闭该窗口");
            ib.SetCloseButtonActive(true);
        }
    }

    void OnClickCreateButton()
    {
        // The callback is assigned before OpenServer is called with a null address and port 6000,
        // so the result reaches OnOpenServer.
        NetManager.GetInstance().De_OpenServer = OnOpenServer;
        NetManager.GetInstance().OpenServer(null, 6000);

        IB.SetLabel("创建游戏中");
        IB.SetContent("创建游戏中，请稍后！");
    }

    void OnOpenServer(NetCallbackInfo nci)
    {
        // When be is true, this closes the box, calls gh.Open_Net and hides the panel. Otherwise
        // it shows nci.error and lets the user close the box.
        if (nci.be)
        {
            IB.Close();
            gh.Open_Net();
            Close();
        }
        else
        {
            IB.SetLabel("创建游戏发生错误！");
            IB.SetContent("错误：" + nci.error);
            IB.SetCloseButtonActive(true);
        }
    }

    void OnSelect(UI_SelectFrame sf)
    {
        if (sf.value != null)
        {
            // Selecting a discovered host copies its IP into the input field.
            ipIF.text = sf.value;
        }
    }
    void OnDoubleClick(UI_SelectFrame sf)
    {
        OnClickJoinButton();
    }

    void OnClickJoinButton()
    {
        // An empty field is accepted only if a selected frame holds an IP. That frame's IP then
        // takes priority over typed text; otherwise the typed text is used.
        if (ipIF.text.Length <= 0)
        {
            if (sp.GetCurrentSelectFrame() == null || sp.GetCurrentSelectFrame().value == null)
            {
                UI_InfoBox.Create("没有选择IP", "请先选择一个IP加入！");
                return;
            }
        }
        IB.SetLabel("加入游戏中");
        IB.SetContent("加入游戏中，请稍后！");
        NetManager.GetInstance().De_ConnectionServer = OnConnectionServer;
        if (sp.GetCurrentSelectFrame() == null || sp.GetCurrentSelectFrame().value == null)
        {
            NetManager.GetInstance().ConnectServer(ipIF.text, 6000);
        }
        else
        {
            NetManager.GetInstance().ConnectServer(sp.GetCurrentSelectFrame().value, 6000);
        }
    }

    void OnConnectionServer(NetCallbackInfo nci)
    {
        if (nci.be)
        {
            IB.Close();
            gh.Join_Net();
            Close();
        }
        else
        {
            IB.SetLabel("加入游戏发生错误！");
            IB.SetContent("错误："+ nci.error);
            IB.SetCloseButtonActive(true);
        }
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
    }
    void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static flag polled by both worker threads. OnEnable clears it before starting them, and
    /// OnDisable sets it.
    /// </summary>
    static bool isClose = true;
    void OnDisable()
    {
        isClose = true;
        if (sendSocket != null)
        {
            // Closing the socket also makes a blocked ReceiveFrom in the receive thread throw, so
            // that thread exits through its catch.
            sendSocket.Close();
        }
        if (receiveSocekt != null)
        {
            receiveSocekt.Close();
        }
    }

    void OnEnable()
    {
        isClose = false;
        Thread thread;
        // Every enable starts a new pair of threads. They stop only when they see isClose or hit
        // an exception.
        thread = new Thread(SendBroadcast);
        thread.Start();
        thread = new Thread(ReceiveBroadcast);
        thread.Start();

        NetManager.GetInstance().Init();
    }
    bool updateList;
    void Update()
    {
        // The send thread raises updateList after every broadcast, about every 500 ms, so merging
        // happens on the main thread.
        if (updateList)
        {
            UpdateList();
            updateList = false;
        }

        if (XInput.IsPressEscKey())
        {
            Close();
        }
    }

    List<UI_GameHall.GameHallInfo> ghiList = new List<UI_GameHall.GameHallInfo>();
    void UpdateList()
    {
        // The lock keeps the receive thread from adding entries mid-merge. The list is cleared
        // afterwards, so each announcement is consumed once.
        lock (ghiList)
        {
        for (int i = 0; i < ghiList.Count; i++)
        {
            bool isSample = false;
            for (int ii = 0; ii < sp.List.Count; ii++)
            {
                if (ghiList[i].ip == sp.List[ii].value)
                {
                    // A known host gets its 3 s timer reset; a host that is not re-added within 3
                    // s has its frame removed by OnSFTimeEnd.
                    sp.List[ii].SetTime(3);
                    isSample = true;
                    break;
                }
            }
            if (!isSample)
            {
                UI_SelectFrame sf = sp.Add(ghiList[i].name);
                sf.SetTime(3);
                sf.E_OnTimeEnd += OnSFTimeEnd;
                sf.value = ghiList[i].ip;
            }
        }
        ghiList.Clear();
        }
        // infoText is shown only while the list is empty.
        if (sp.List.Count <= 0)
        {
            infoText.gameObject.SetActive(true);
        }
        else
        {
            infoText.gameObject.SetActive(false);
        }
    }

    void OnSFTimeEnd(UI_SelectFrame sf)
    {
        sp.Remove(sf);
    }

    Socket sendSocket;
    Socket receiveSocekt;
    public void SendBroadcast()
    {
        try
        {
            sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Sends to the LanBroadcast setting's address on port 6000 with the broadcast option
            // on. The payload is built once, when the thread starts.
            IPEndPoint ipe = new IPEndPoint(IPAddress.Parse(ServerInfo.GetSetting("LanBroadcast").ip), 6000);
            string sendStr = "host:" + GetLocalIP();
            byte[] sendbytes = Encoding.UTF8.GetBytes(sendStr);

            sendSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            while (true)
            {
                if (isClose)
                {
                    sendSocket.Close();
                    break;
                }
                sendSocket.SendTo(sendbytes, ipe);
                Debug.Log("发送广播" + ipe + "___" + sendStr);
                updateList = true;
                Thread.Sleep(500);
            }
        }
        catch (Exception e)
        {
            Debug.Log("发送广播失败：" + e);
            if (sendSocket != null)
            {
                sendSocket.Close();
            }
        }
    }

    public void ReceiveBroadcast()
    {
        try
        {
            receiveSocekt = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Binds port 6001 on all local IPv4 interfaces and reads each datagram into a
            // 1024-byte buffer.
            IPEndPoint ipe = new IPEndPoint(IPAddress.Any, 6001);
            EndPoint ep = (EndPoint)ipe;
            receiveSocekt.Bind(ipe);
            byte[] bytes = new byte[1024];

            while (true)
            {
                if (isClose)
                {
                    receiveSocekt.Close();
                    break;
                }
                // ReceiveFrom blocks, so isClose is checked only after a datagram arrives or the
                // socket is closed.
                int length = receiveSocekt.ReceiveFrom(bytes, ref ep);
                string str = Encoding.UTF8.GetString(bytes, 0, length);
                Debug.Log("接收广播：" + str);
                UI_GameHall.GameHallInfo ghi = null;
                // Malformed JSON is logged and skipped without ending the loop.
                try
                {
                    ghi = XJson.ToObject<UI_GameHall.GameHallInfo>(str);
                }
                catch (Exception exc)
                {
                    Debug.Log("广播Json错误：" + exc);
                }
                // The lock covers the whole if statement. An IP already waiting in ghiList is not
                // added twice before the next merge.
                lock (ghiList)
                if (ghi != null)
                {
                    bool isadd = true;
                    for (int i = 0; i < ghiList.Count; i++)
                    {
                        if (ghiList[i].ip == ghi.ip)
                        {
                            isadd = false;
                            break;
                        }
                    }
                    if (isadd)
                    {
                        ghiList.Add(ghi);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("接收广播失败：" + e);
            if (receiveSocekt != null)
            {
                receiveSocekt.Close();
            }
        }
    }

    public static string GetLocalIP()
    {
        try
        {
            string HostName = Dns.GetHostName(); //得到主机名
            IPHostEntry IpEntry = Dns.GetHostEntry(HostName);
            // Returns the first IPv4 address in the host entry, or an empty string when there is
            // none or the lookup throws.
            for (int i = 0; i < IpEntry.AddressList.Length; i++)
            {
                //从IP地址列表中筛选出IPv4类型的IP地址
                //AddressFamily.InterNetwork表示此IP为IPv4,
                //AddressFamily.InterNetworkV6表示此地址为IPv6类型
                if (IpEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                {
                    return IpEntry.AddressList[i].ToString();
                }
            }
            return string.Empty;
        }
        catch (Exception ex)
        {
            Debug.Log("获取本机IP出错:" + ex.Message);
            return string.Empty;
        }
    }
}
