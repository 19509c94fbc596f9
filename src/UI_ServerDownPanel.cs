/*
 * Downloads a game or material package from the server into a staging folder, shows progress in an
 * info box, then moves the result into place. The Create overloads build the info box and attach
 * this panel to it. Start sends one request that lists the local files already present, and each
 * reply reaching Download writes one file or directory and asks for the next. A later reply with
 * no file data ends the transfer: the staging folder is moved, a download record may be sent, and
 * OnSendDownInfoEnd opens one panel at a time for each missing material package before the
 * callback runs. If the panel is disabled before the end, the client connection is closed.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class UI_ServerDownPanel : MonoBehaviour {

    /// <summary>
    /// Must be set before Start runs, because StartDown returns without sending anything while it
    /// is null.
    /// </summary>
    public string id;
    public string downPath;
    /// <summary>
    /// When set, the first request asks by this path with type [GFT_DATA] instead of by id.
    /// </summary>
    public string serverPath;

    private UI_InfoBox ib;

    public bool autoClose;
    private D_OnDownEnd De_OnDownEnd;

    /// <summary>
    /// Counts replies to Download. A first reply without file info is treated as failure, while a
    /// later one marks the end.
    /// </summary>
    private int downCallbackCount;

    /// <summary>
    /// Last whole-file percentage as text, used as the prefix for in-file progress.
    /// </summary>
    private string downloadSchedule;

    private bool isDownEnd;

    private string errorText;

    /// <summary>
    /// Set when any received directory is named MP, which sends the result to MaterialPackagePath
    /// and skips the GameInfoData read.
    /// </summary>
    private bool isMaterialPackage;

    public string targetPath;

    private GameInfoData gid;

    public static UI_ServerDownPanel Create_ID(string id, D_OnDownEnd callback) {
        // For id 42 the download path becomes ServerDownloadPath + "/AG_42".
        return Create(id, Data.ServerDownloadPath + "/AG_" + id, callback);
    }

    public static UI_ServerDownPanel Create(string id, string downPath, D_OnDownEnd callback) {
        UI_ServerDownPanel usdp = Create(downPath, callback);
        usdp.id = id;
        return usdp;
    }

    public void SetLabel(string label) {
        ib.SetLabel(label);
    }

    public static UI_ServerDownPanel Create(string serverPath, string id, string downPath, D_OnDownEnd callback) {
        serverPath = serverPath.Replace("\\", "/");
        UI_ServerDownPanel usdp = Create(downPath, callback);
        usdp.serverPath = serverPath;
        usdp.id = id;
        return usdp;
    }

    /// <summary>
    /// Every other overload passes through here. Start runs only after the current frame's code, so
    /// callers can still set id, serverPath or autoClose after Create returns.
    /// </summary>
    public static UI_ServerDownPanel Create(string downPath, D_OnDownEnd callback) {
        UI_InfoBox ib = UI_InfoBox.Create("下载文件", string.Empty);
        ib.SetButtonColor(Color.white);
        ib.SetButtonText("取消");
        UI_ServerDownPanel usdp = ib.gameObject.AddComponent<UI_ServerDownPanel>();
        usdp.downPath = downPath;
        usdp.ib = ib;
        usdp.De_OnDownEnd = callback;
        return usdp;
    }

    private void UpdateIBShowTime() {
    }

    private void CloseClient(bool be = false) {
        ClientControl.Close(be);
    }

    public void Close() {
        ib.Close();
    }

    private void OnDisable() {
        if (!isDownEnd) {
            CloseClient(true);
        }
    }

    private void Start() {
        StartDown();
    }

    private void StartDown() {

        if (id == null) {
            return;
        }
        
        JsonTI jti = new JsonTI();
        if (serverPath != null) {
            jti.type = "[GFT_DATA]";
            jti.content = serverPath;
        }
        else {
            jti.type = "[GFT_ID]";
            jti.content = id;
        }

        // Prefers an existing staging folder under ServerDownloadPath_DCF and falls back to
        // downPath. Files found there are reported to the server with their path, time and size.
        DirectoryInfo di = GetTargetDI(Data.ServerDownloadPath_DCF);
        if (!di.Exists) {
            di = GetTargetDI();
        }
        if (di.Exists) {
            FileManager.findAll = true;
            FileInfo[] fia = FileManager.GetAllFileInfo(di.FullName, false);

            if (fia != null && fia.Length > 0) {
                jti.ids = new InfoData[fia.Length];
                for (int i = 0; i < fia.Length; i++) {
                    InfoData id = new InfoData();
                    // Label is the path relative to the folder with backslashes, and length is the
                    // size in bytes.
                    id.label = fia[i].FullName.Replace(di.FullName, string.Empty);
                    id.label = id.label.Replace("/", @"\");
                    id.content = fia[i].LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                    id.length = fia[i].Length;
                    jti.ids[i] = id;
                }
            }
        }

        // Each reply goes to Download, while partial progress within a transfer goes to
        // ReadContentSchedule.
        ClientControl.SendInfo si = ClientControl.Send(jti, Download);
        si.sc.callback_SRI = ReadContentSchedule;

        downloadScheduleText = "连接服务器中...";
        downCallbackCount = 0;
    }

    private void ReadContentSchedule(SocketReceive.SocketReceiveInfo rc) {
        // Only fractions in [0, 1) are shown. After a file at 12 percent, a fraction of 0.37 shows
        // "12.37%".
        if (rc.GetSchedule() < 0 || rc.GetSchedule() >= 1) {
            return;
        }
        if (downloadSchedule == null) {
            downloadSchedule = string.Empty;
        }
        downloadScheduleText = downloadSchedule + "." + ((int)(rc.GetSchedule() * 100)) + "%";

        UpdateIBShowTime();
    }

    /// <summary>
    /// Write-only property. Once errorText is set, every later status line also shows the error
    /// beneath it.
    /// </summary>
    private string downloadScheduleText {
        set {
            if (errorText == null) {
                ib.SetContent(value);
            }
            else {
                ib.SetContent(value + "\n" + errorText);
            }
        }
    }

    private void Download(JsonTI jti) {
        downCallbackCount++;

        // A reply counts as failure when it is the first one and carries no file info, or when its
        // content is "X" or "N".
        if (jti.fti != null || (jti.fti == null && downCallbackCount > 1)) {
            if (jti.content != "X" && jti.content != "N") {

                if (jti.fti != null) {
                    StreamWriter sw = null;
                    FileStream fs = null;

                    // The server supplies a relative path. IsInsideFolder rejects any path that
                    // resolves outside the staging folder, and the throw lands in the catch below,
                    // which reports the error and closes the client.
                    string path = Data.ServerDownloadPath_DCF + "/" + jti.fti.FullPath;

                    Debug.Log(jti.fti.FullPath);

                    try {
                        if (!IsInsideFolder(Data.ServerDownloadPath_DCF, path)) {
                            throw new IOException("文件路径无效：" + jti.fti.FullPath);
                        }
                        // For example, a schedule of 0.5 becomes "50".
                        downloadSchedule = ((int)(jti.fti.schedule * 100)).ToString();
                        downloadScheduleText = downloadSchedule + "%";
                        if (jti.fti.isDirectory) {
                            DirectoryInfo di = new DirectoryInfo(path);
                            if (di.Name == "MP") {
                                isMaterialPackage = true;
                            }
                            if (!di.Exists) {
                                di.Create();
                            }
                        }
                        else {

                            // Binary data wins over the text value. When both are null, the
                            // directory entry is handled but no file is written.
                            if (jti.fti.data != null) {
                                fs = new FileStream(path, FileMode.Create);
                                fs.Write(jti.fti.data, 0, jti.fti.data.Length);
                                fs.Close();
                                fs.Dispose();
                            }
                            else if (jti.fti.value != null) {
                                sw = new StreamWriter(path);
                                sw.Write(jti.fti.value);
                                sw.Close();
                                sw.Dispose();
                            }

                            // A time that fails to parse is kept in errorText and shown under the
                            // progress text, but the download continues.
                            if (jti.fti.lastWriteTime != null) {
                                FileInfo fi = new FileInfo(path);
                                if (fi.Exists) {
                                    try {
                                        fi.LastWriteTime = DateTime.Parse(jti.fti.lastWriteTime);
                                    }
                                    catch (System.Exception e) {
                                        errorText = e.Message;
                                    }
                                }
                            }
                        }
                        // Asks for the next item, whose reply re-enters Download. This chain
                        // continues until the end or an error.
                        ClientControl.SendInfo si = ClientControl.Send("[GFT_DATA]", null, Download);
                        si.sc.callback_SRI = ReadContentSchedule;
                        UpdateIBShowTime();
                    }
                    catch (System.Exception e) {
                        Debug.LogError(e.Message);
                        UI_InfoBox.Create("错误！", "下载游戏文件遇到问题：\n" + e);
                        downloadScheduleText = "<color=red>失败！</color>";
                        if (fs != null) {
                            fs.Close();
                            fs.Dispose();
                        }
                        if (sw != null) {
                            sw.Close();
                            sw.Dispose();
                        }
                        CloseClient();
                    }
                }
                else {
                    // Reached on a later reply with no file info, which marks the transfer
                    // complete.
                    downloadScheduleText = "完成！";
                    isDownEnd = true;
                    Debug.Log(Data.ServerDownloadPath_DCF + "/AG_" + id);
                    DirectoryInfo di = new DirectoryInfo(Data.ServerDownloadPath_DCF + "/AG_" + id);
                    if (di.Exists) {
                        DirectoryInfo targetDI;
                        if (isMaterialPackage) {
                            targetDI = GetTargetDI(Data.MaterialPackagePath);
                        }
                        else {
                            targetDI = GetTargetDI();
                        }
                        // Creating and then deleting the target leaves its parent folders in
                        // place, so Directory.Move can rename the staging folder into it. An
                        // existing target is merged file by file instead.
                        if (!targetDI.Exists) {
                            targetDI.Create();
                            targetDI.Delete();
                            Directory.Move(di.FullName, targetDI.FullName);
                        }
                        else if (targetDI.Exists) {
                            MoveDir(di.FullName, targetDI.FullName);
                            di.Delete(true);
                        }
                        targetPath = targetDI.FullName;

                        if (!isMaterialPackage) {
                            // Only game downloads read GameInfoData. Its mpis list drives the
                            // follow-up package downloads.
                            gid = GameFile.GetGameInfoData(targetDI.FullName);
                        }
                        Debug.Log(di.FullName + "___" + targetDI.FullName);
                    }
                    // A download record is sent only when a user is logged in and id is set. Its
                    // reply continues in OnSendDownInfoEnd, which is otherwise called directly.
                    if (User.GetUserInfo() != null && id != null) {
                        jti = new JsonTI();
                        jti.type = "<SGI_D>";
                        jti.content = id;
                        jti.userInfo = User.GetUserInfo();
                        ClientControl.Send(jti, OnSendDownInfoEnd);
                    }
                    else {
                        OnSendDownInfoEnd(jti);
                    }
                }
            }
            else {
                downloadScheduleText = "<color=red>失败！</color>";
                CloseClient();
            }
        }
        else {
            downloadScheduleText = "<color=red>失败！</color>";
            CloseClient();
        }
    }

    /// <summary>
    /// Compares full paths, each ending in a separator, ignoring case. A path like "/d/../x"
    /// resolves to "/x/" and fails, and the trailing separator stops "/d2/" from matching base
    /// "/d/".
    /// </summary>
    private static bool IsInsideFolder(string basePath, string path) {
        string baseFull = Path.GetFullPath(basePath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// With a base path it returns base/AG_id, and without one it returns downPath.
    /// </summary>
    private DirectoryInfo GetTargetDI(string path = null) {
        DirectoryInfo di = null;
        if (path != null) {
            di = new DirectoryInfo(path + "/AG_" + id);
        }
        else {
            di = new DirectoryInfo(downPath);
        }
        return di;
    }

    /// <summary>
    /// Called by a child panel when it finishes, or directly for a skipped package, and moves on to
    /// the next package index.
    /// </summary>
    private void OnDownMaterialPackageEnd(UI_ServerDownPanel sdp) {
        Debug.Log(mpiIndex);
        OnSendDownInfoEnd(null);
    }

    private int mpiIndex;

    /// <summary>
    /// Handles at most one package per call and returns, so the packages download one after
    /// another. The callback and autoClose run only once gid is null or every package has been
    /// handled.
    /// </summary>
    private void OnSendDownInfoEnd(JsonTI jti) {
        if (gid != null) {
            MaterialPackage.MaterialPackageInfo[] mpis = gid.mpis;
            Debug.Log(mpis + "___" + mpiIndex);
            if (mpis != null && mpiIndex < mpis.Length) {
                MaterialPackage.MaterialPackageInfo mpi = mpis[mpiIndex];
                mpiIndex++;
                Debug.Log(gid.id + "___" + mpi.ID + "____" + mpiIndex);
                // Skips packages that already exist and any package whose ID equals the game's own
                // id.
                if (!mpi.IsExists && gid.id != mpi.ID) {
                    // The child panel closes itself once its own chain has finished.
                    UI_ServerDownPanel sdp = Create(mpi.ID, Data.MaterialPackagePath + "/AG_" + mpi.ID, OnDownMaterialPackageEnd);
                    sdp.SetLabel("下载素材包：" + mpi.name);
                    sdp.autoClose = true;
                }
                else {
                    OnDownMaterialPackageEnd(null);
                }
                return;
            }
        }
        if (De_OnDownEnd != null) {
            De_OnDownEnd(this);
        }
        if (autoClose) {
            Close();
        }
    }

    /// <summary>
    /// Moves each file to the same relative path under the target, replacing any file already
    /// there. Empty directories are not carried over.
    /// </summary>
    private void MoveDir(string path, string targetPath) {
        FileManager.findAll = true;
        FileInfo[] fis = FileManager.GetAllFileInfo(path, false);

        if (fis != null) {
            for (int i = 0; i < fis.Length; i++) {
                // The relative part comes from removing the source prefix as text, so it keeps its
                // leading separator.
                string ap = fis[i].FullName.Replace(path, string.Empty);
                FileInfo newFi = new FileInfo(targetPath + ap);
                DirectoryInfo di = newFi.Directory;
                if (!di.Exists) {
                    di.Create();
                }
                if (newFi.Exists) {
                    newFi.Delete();
                }
                fis[i].MoveTo(newFi.FullName);
            }
        }
    }

    public delegate void D_OnDownEnd(UI_ServerDownPanel sdp);

}
