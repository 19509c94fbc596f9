using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 单位动画
/// Plays the animations of an AnimationData on the SpriteRenderer (or UI Image) of its GameObject. Several
/// animations can be asked for at once (AddPlay); the one with the highest priority shows, the latest of
/// equals, and "Idle" (or the first animation) when none is asked for.
/// </summary>
public class UnitAnimation : MonoBehaviour
{
    /// <summary>
    /// 当前动画
    /// </summary>
    public AnimationInfoData currentAnimation;

    AnimationData ad;
    /// <summary>
    /// The animations asked for, oldest first.
    /// </summary>
    List<AnimationInfoData> playList = new List<AnimationInfoData>();
    Sprite[] frames;
    int frameIndex;
    float frameTime;
    bool isPause;

    SpriteRenderer sr;
    Image image;

    /// <summary>
    /// 设置动画数据; null stops animating and leaves the picture as it is.
    /// </summary>
    public void SetAnimationData(AnimationData ad)
    {
        this.ad = ad;
        playList.Clear();
        currentAnimation = null;
        frames = null;
        Refresh(true);
    }

    /// <summary>
    /// 添加播放: asks for an animation; it shows while no animation of higher priority is asked for.
    /// </summary>
    public void AddPlay(string name)
    {
        AnimationInfoData aid = GetAnimationInfoData(name);
        if (aid == null)
        {
            return;
        }
        playList.Remove(aid);
        playList.Add(aid);
        Refresh(false);
    }

    /// <summary>
    /// 结束播放: ends the animation that shows.
    /// </summary>
    public void EndPlay()
    {
        if (currentAnimation != null)
        {
            playList.Remove(currentAnimation);
        }
        Refresh(false);
    }

    /// <summary>
    /// 结束标签播放: ends every animation of that tag (an untagged animation counts its name as its tag).
    /// </summary>
    public void EndPlayTag(string tag)
    {
        playList.RemoveAll(a => a.tag == tag || string.IsNullOrEmpty(a.tag) && a.name == tag);
        Refresh(false);
    }

    /// <summary>
    /// 播放: shows this animation alone; with restart it starts from its first frame even when it already
    /// shows.
    /// </summary>
    public void Play(string name, bool restart)
    {
        playList.Clear();
        AnimationInfoData aid = GetAnimationInfoData(name);
        if (aid != null)
        {
            playList.Add(aid);
        }
        Refresh(restart);
    }

    public string GetCurrentAnimationName()
    {
        return currentAnimation != null ? currentAnimation.name : null;
    }

    /// <summary>
    /// 暂停: holds the current frame.
    /// </summary>
    public void Pause()
    {
        isPause = true;
    }

    public void UnPause()
    {
        isPause = false;
    }

    AnimationInfoData GetAnimationInfoData(string name)
    {
        if (ad == null || name == null)
        {
            return null;
        }
        return ad.GetAnimationInfoData(name);
    }

    /// <summary>
    /// Shows the animation that should show now; a change (or restart) starts it at its first frame.
    /// </summary>
    void Refresh(bool restart)
    {
        AnimationInfoData aid = null;
        for (int i = 0; i < playList.Count; i++)
        {
            if (aid == null || playList[i].priority >= aid.priority)
            {
                aid = playList[i];
            }
        }
        if (aid == null && ad != null)
        {
            aid = ad.GetAnimationInfoData("Idle");
            if (aid == null && ad.aidArray != null && ad.aidArray.Length > 0)
            {
                aid = ad.aidArray[0];
            }
        }
        if (aid == currentAnimation && !restart)
        {
            return;
        }
        currentAnimation = aid;
        frames = aid != null ? aid.GetSpriteArray() : null;
        frameIndex = 0;
        frameTime = 0;
        ShowFrame();
    }

    void ShowFrame()
    {
        if (frames == null || frames.Length == 0)
        {
            return;
        }
        Sprite sp = frames[frameIndex % frames.Length];
        if (sp == null)
        {
            return;
        }
        if (sr == null && image == null)
        {
            sr = GetComponent<SpriteRenderer>();
            if (sr == null)
            {
                image = GetComponent<Image>();
            }
        }
        if (sr != null)
        {
            sr.sprite = sp;
        }
        else if (image != null)
        {
            image.sprite = sp;
        }
    }

    private void Update()
    {
        if (isPause || currentAnimation == null || frames == null || frames.Length <= 1)
        {
            return;
        }
        // playTime is one pass through all frames.
        float frameLength = currentAnimation.playTime / frames.Length;
        if (frameLength <= 0)
        {
            return;
        }
        frameTime += Time.deltaTime;
        if (frameTime < frameLength)
        {
            return;
        }
        while (frameTime >= frameLength)
        {
            frameTime -= frameLength;
            frameIndex = (frameIndex + 1) % frames.Length;
        }
        ShowFrame();
    }
}
