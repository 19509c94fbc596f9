using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Reads one connection's messages on a background thread: one message per line (UTF-8, "\n"). A line holding only
/// a number announces the size in bytes of the line after it, so that the progress of a long message can be shown
/// (SocketReceiveInfo.GetSchedule); without it the progress is unknown. Lines go to the owner's handler on the
/// reading thread; Update, called by the owner on the main thread, raises callback_SRI when the progress moved.
/// </summary>
public class SocketReceive
{
    public delegate void D_SocketReceiveInfo(SocketReceiveInfo sri);
    public delegate void D_Line(string line);
    public delegate void D_End(Exception e);

    /// <summary>
    /// The progress of the message being read, raised on the main thread.
    /// </summary>
    public D_SocketReceiveInfo callback_SRI;

    /// <summary>
    /// How much of the message being read has arrived.
    /// </summary>
    public class SocketReceiveInfo
    {
        /// <summary>
        /// Bytes of the message read so far.
        /// </summary>
        public long length;
        /// <summary>
        /// Announced size of the message in bytes; 0 when the sender announced none.
        /// </summary>
        public long size;

        /// <summary>
        /// 0..1 as the message arrives; -1 while the size is unknown.
        /// </summary>
        public float GetSchedule()
        {
            if (size <= 0)
            {
                return -1f;
            }
            return Mathf.Clamp01((float)((double)length / size));
        }
    }

    const int BUFFER_SIZE = 64 * 1024;

    Stream stream;
    Thread thread;
    D_Line onLine;
    D_End onEnd;
    volatile bool isClose;

    long length;
    long size;
    long lastLength = -1;
    long lastSize = -1;
    readonly object progressLock = new object();

    /// <summary>
    /// Starts reading the stream on a background thread. Each complete line goes to onLine; when the stream ends or
    /// fails, onEnd gets the reason (null for an orderly end) once, unless Close was called first.
    /// </summary>
    public void Start(Stream stream, D_Line onLine, D_End onEnd)
    {
        this.stream = stream;
        this.onLine = onLine;
        this.onEnd = onEnd;
        thread = new Thread(Read);
        thread.IsBackground = true;
        thread.Name = "SocketReceive";
        thread.Start();
    }

    /// <summary>
    /// Stops reading; the handlers are not called any more.
    /// </summary>
    public void Close()
    {
        isClose = true;
        try
        {
            if (stream != null)
            {
                stream.Close();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Main thread: raises callback_SRI when the progress changed since the last call.
    /// </summary>
    public void Update()
    {
        SocketReceiveInfo sri;
        lock (progressLock)
        {
            if (length == lastLength && size == lastSize)
            {
                return;
            }
            lastLength = length;
            lastSize = size;
            sri = new SocketReceiveInfo() { length = length, size = size };
        }
        if (callback_SRI != null)
        {
            callback_SRI(sri);
        }
    }

    void SetProgress(long length, long size)
    {
        lock (progressLock)
        {
            this.length = length;
            this.size = size;
        }
    }

    void Read()
    {
        Exception error = null;
        byte[] buffer = new byte[BUFFER_SIZE];
        MemoryStream line = new MemoryStream();
        long nextSize = 0;
        try
        {
            while (!isClose)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                {
                    break;
                }
                int start = 0;
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] != (byte)'\n')
                    {
                        continue;
                    }
                    line.Write(buffer, start, i - start);
                    start = i + 1;
                    string text = Encoding.UTF8.GetString(line.GetBuffer(), 0, (int)line.Length).TrimEnd('\r');
                    line.SetLength(0);
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    long announced;
                    if (IsNumber(text) && long.TryParse(text, out announced))
                    {
                        nextSize = announced;
                        SetProgress(0, nextSize);
                        continue;
                    }
                    SetProgress(nextSize, nextSize);
                    nextSize = 0;
                    if (isClose)
                    {
                        return;
                    }
                    onLine(text);
                }
                line.Write(buffer, start, count - start);
                if (line.Length > 0)
                {
                    SetProgress(line.Length, nextSize);
                }
            }
        }
        catch (Exception e)
        {
            error = e;
        }
        if (!isClose && onEnd != null)
        {
            onEnd(error);
        }
    }

    static bool IsNumber(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] < '0' || text[i] > '9')
            {
                return false;
            }
        }
        return true;
    }
}
