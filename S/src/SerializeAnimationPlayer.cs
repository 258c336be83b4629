/*
 * Plays serialized animation clips by advancing its own clock. FixedUpdate feeds a scaled step to
 * Renew, which samples the current clip, fires its timed events and, at the clip's end, either
 * lets an "end" event handle it or restarts a looping clip or plays the default clip. Start builds
 * the working clip list once from orgAniClipList, binding each clip to this player, and then plays
 * the default. The Play methods all go through PlayReset, which clears tag mode, speed, sleep,
 * pending events and cross state, so callers add events only after starting a clip. CrossPlay
 * samples a blend into crossList that Renew steps through before switching to nextClip. Code runs
 * space-separated text commands, and Sleep slows playback and eases it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using S.Serialize;
using UnityEngine.UI;

public class SerializeAnimationPlayer : MonoScriptBase
{
    #region ‚ñ†‰ΩøÁî®ÂÆöÊï∞
    /// <summary>Êõ¥Êñ∞ÊôÇÈñì</summary>
    const float updateTime = 0.001f;
    #endregion
    #region ‚ñ†ÂÖ¨ÈñãÂ§âÊï∞ ‚ñº
    /// <summary>„Ç≠„É£„É©„ÇØ„Çø„Éº(Ë¶™)„ÅÆCharaCtl</summary>
    CharaCtl charaCtl;
    /// <summary>ÂÜçÁîüÊôÇÈñì</summary>
    float timer;
    /// <summary>„Éû„ÉÉ„ÇØ„ÇπÊôÇÈñì.„Å°„Çá„Å£„Å®Ë®àÁÆó„ÅåÂ§ß‰∏àÂ§´„ÅãÊ∞ó„Å´„Å™„Çãtagmode</summary>
    float length;
    /// <summary>„ÇØ„É≠„ÇπmodeÔºü</summary>
    bool crossState;
    /// <summary>„ÇØ„É≠„ÇπÊôÇÈñì</summary>
    float crossTimer;
    /// <summary>„ÇØ„É≠„ÇπË™§Â∑Æ</summary>
    float crossTime;
    /// <summary>
    /// Fraction of the cross-fade completed, crossTimer / crossTime, which is handed to
    /// CrossUpdate.
    /// </summary>
    float crossRate;
    public float speed = 1f;
    /// <summary>
    /// Passed to Game.RealFixedDeltaTime to choose the kind of step used each FixedUpdate.
    /// </summary>
    public bool timeScale = true;
    /// <summary>ÈÄüÂ∫¶Ë®àÁÆó„ÅßÂà©Áî®„Åó„Åü„ÇãÁéáÂÄ§</summary>
    [NonSerialized]
    public float speedRate = 1f;

    #endregion
    #region ‚ñ†ÂÜÖÈÉ®Â§âÊï∞ ‚ñº
    /// <summary>‰∏ÄÊôÇÂÅúÊ≠¢.sleepÊ©üËÉΩ</summary>
    Coroutine ieSleepCoroutine;
    /// <summary>
    /// Speed saved before a sleep; it is restored when the sleep finishes or is cancelled.
    /// </summary>
    float lastAniSpeed;

    /// <summary>„Ç®„É©„ÉºÂõûÈÅøÁî®Startcheck</summary>
    bool wasStart;
    /// <summary>ÁèæÂú®ÂÜçÁîüÂÜçÁîü‰∏≠„ÅÆClipInfo</summary>
    S.Serialize.SerializeAnimationClipInfo preClip;
    /// <summary>Ê¨°„Å´ÂÜçÁîü‰∫àÂÆö„ÅÆClipInfo.„ÅäÊ¨°ClipInfo</summary>
    S.Serialize.SerializeAnimationClipInfo nextClip;
    /// <summary>
    /// Set by PlayAniWithTag and cleared by PlayReset; while set, playTimeRate measures progress
    /// across the tag span instead of the whole clip.
    /// </summary>
    bool tagClipMode;
    /// <summary>Ê∏°„ÅôClipInfo.„Éá„Éï„Ç©ClipInfoÂºïÊï∞‰∏çË¶Å</summary>
    S.Serialize.SerializeAnimationClipInfo defaultClip;
    /// <summary>Renew„Ç≥„É´„Éº„ÉÅ„É≥</summary>
    Coroutine renewCoroutine;


    int frame;
    /// <summary>
    /// Blend samples from CrossSampling, consumed by CrossUpdate while crossState is true.
    /// </summary>
    List<S.Serialize.SerializeAnimationClipInfo.CrossInfo> crossList;
    public float renewTimer = 0f;
    float nextSamplingTime = 0f;
    int samplingIndex = 0;
    /// <summary>
    /// Index into aniClipList used by Start when no default clip was set beforehand.
    /// </summary>
    public int defaultIndex = 0;
    /// <summary>„Çπ„Çø„Éº„Éà„Çø„Ç∞</summary>
    public string lastStartTag = string.Empty;
    /// <summary>„Ç®„É≥„Éâ„Çø„Ç∞</summary>
    public string lastEndTag = string.Empty;
    bool threadLock = false;
    /// <summary>
    /// Start and end of the tagged span in clip seconds, together with their absolute distance,
    /// used by playTimeRate.
    /// </summary>
    float lastStartTagTime = 0f;
    float lastEndTagTime = 0f;
    float tagClipLength = 0f;
    /// <summary>
    /// Source clips. Start derives the bound working copies in aniClipList from them, and all name
    /// lookups use those copies.
    /// </summary>
    public List<S.Serialize.SerializeAnimationClipInfo> orgAniClipList = new List<S.Serialize.SerializeAnimationClipInfo>();
    List<S.Serialize.SerializeAnimationClipInfo> aniClipList = new List<S.Serialize.SerializeAnimationClipInfo>();
    /// <summary>„Ç®„Éï„Çß„ÇØ„Éàmanager</summary>
    EventManager eventManager = new EventManager();
    static GeneralEvent gk;
    static float aniRate = 1;
    #endregion


    #region ‚ñ†„Éó„É≠„Éë„ÉÜ„Ç£
    /// <summary>
    /// The setter clamps into [0, length]: with length 2, setting 3 gives 2 and setting -1 gives 0.
    /// Direct writes to timer elsewhere skip this clamp.
    /// </summary>
    public float playTimer
    {
        get
        {
            return timer;
        }
        set
        {
            timer = value;
            //„Éû„Ç§„Éä„ÇπÂïÜË¶∑„Å™„Çâ„Çº„É≠„Å´
            if (timer < 0)
            {
                timer = 0;
            }
            if (timer > length)
            {
                timer = length;
            }
        }
    }

    public float playMaxTime
    {
        get
        {
            return length;
        }
    }

    /// <summary>
    /// Floors frames per second times clip length: 30 fps and 1.25 s give 37.
    /// </summary>
    public int playMaxFrame
    {
        get
        {
            return Mathf.FloorToInt(frameRate * playMaxTime);
        }
    }

    /// <summary>
    /// In tag mode, with a start tag at 0.5 s, a span of 1.0 s and a timer of 1.2 s, the result is
    /// 0.7. Otherwise it is timer / length, with both cases clamped to [0, 1].
    /// </summary>
    public float playTimeRate
    {
        get
        {
            if (tagClipMode)
            {
                float rate = (timer - lastStartTagTime) / tagClipLength;
                return Mathf.Clamp(rate, 0, 1);
            }

            return Mathf.Clamp(timer / length, 0, 1);
        }
    }

    /// <summary>
    /// Same flooring as playMaxFrame, using the current time.
    /// </summary>
    public int playFrame
    {
        get
        {
            return Mathf.FloorToInt(frameRate * timer);
        }
    }
    /// <summary>„Éï„É¨„Éº„Éà„É¨„Éº„Éà</summary>
    public int frameRate
    {
        get
        {
            // Truncates the clip's frame rate to int and needs a current clip.
            return (int)preClip.frameRate;
        }
    }

    /// <summary>
    /// Effective playback multiplier: speed 1 with speedRate 0.5 gives 0.5.
    /// </summary>
    public float realSpeed
    {
        get
        {
            return speed * speedRate;
        }
    }
    /// <summary>ÂÜçÁîü‰∏≠ÔºüaniName</summary>
    public string preAniName
    {
        get
        {
            if (preClip != null)
            {
                return preClip.name;
            }
            return string.Empty;
        }
    }
    #endregion
    #region ‚ñ†„Åù„ÅÆ‰ªñÈñ¢Êï∞
    /// <summary>
    /// Leaves defaultClip null when no clip has that name.
    /// </summary>
    public void SetDefault(string name)
    {
        defaultClip = FindClipWithName(name);
    }
    public void SetDefault(int index)
    {
        // Clamps into the list: with 3 clips, 7 becomes 2 and -1 becomes 0.
        index = Mathf.Clamp(index, 0, aniClipList.Count - 1);

        defaultClip = aniClipList[index];
    }
    /// <summary>ÂêçÂâç.aniName„Å®‰∏ÄËá¥„Åô„ÇãClipInfo„ÇíÊé¢„Åô</summary>
    public S.Serialize.SerializeAnimationClipInfo FindClipWithName(string name)
    {
        // Linear search returning the first clip whose name matches exactly (ordinal ==).
        for (int i = 0; i < aniClipList.Count; ++i)
        {
            if (aniClipList[i].name == name)
            {
                return aniClipList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Direction-aware comparison: forward playback asks whether time has reached contrast, while
    /// zero or negative speed asks whether it has fallen to it.
    /// </summary>
    bool GetConditon(float time, float contrast, float realSpeed)
    {
        if (realSpeed > 0)
        {
            return time >= contrast;
        }
        else
        {
            return time <= contrast;
        }
    }

    /// <summary>
    /// The last step Renew computed, in clip seconds.
    /// </summary>
    public float deltaTime { get; set; }

    /// <summary>ÂÜçÁîüÊôÇÈñì„ÅÆÊõ¥Êñ∞</summary>
    /// <param name="renewTimer">Êõ¥Êñ∞ÊôÇÈñì</param>
    public void Renew(float renewTimer)
    {
        if (preClip == null)
        {
            return;
        }
        // Speed 1, speedRate 0.5 and a step of 0.02 give a delta of 0.01 seconds of clip time.
        deltaTime = realSpeed * renewTimer;

        // A zero step, such as speed 0 after a tagged span ends, samples nothing and fires no
        // events.
        if (deltaTime == 0)
        {
            return;
        }

        if (crossState)
        {
            // The blend is sampled at the outgoing clip's current time, which stays fixed while
            // fading.
            preClip.CrossUpdate(timer, crossList, crossRate, crossTimer);

            bool end = false;
            // The end test follows the playback direction, as in GetConditon.
            if (realSpeed > 0)
            {
                end = crossTimer >= crossTime;
            }
            else
            {
                end = crossTimer <= crossTime;
            }
            if (end)
            {
                if (nextClip != null)
                {
                    // The next clip starts at crossTimer, so time spent blending counts as time
                    // already played in the new clip.
                    PlayWithRealTime(nextClip, crossTimer);
                    crossState = false;
                }
                return;
            }

            // The timer advances after the end check, so the switch happens on the call after
            // crossTimer reaches crossTime. With crossTime 0.2 and crossTimer 0.05, crossRate is
            // 0.25.
            crossTimer += deltaTime;
            crossRate = crossTimer / crossTime;
        }
        else
        {
            bool end = false;
            if (realSpeed > 0)
            {
                end = timer >= length;
            }
            else
            {
                end = timer <= 0;
            }
            if (end)
            {
                // If the event manager reports that an "end" handler ran, playback is left to it;
                // otherwise a looping clip restarts from 0, or the default clip plays at speed 1.
                var endInvoke = eventManager.EventInvoke("end");
                if (!endInvoke)
                {
                    if (preClip.isLoop)
                    {
                        Play(preClip);
                    }
                    else
                    {
                        speed = 1f;
                        Play(defaultClip);
                    }
                }
                return;
            }

            // The pose is sampled at the time before advancing, and events are then checked
            // against the advanced time.
            preClip.Update(timer);
            timer += deltaTime;

            preClip.EventCheck(timer, realSpeed);
        }
    }
    public void AddEvent(EventInfo eventInfo)
    {
        eventManager.AddEvent(eventInfo);        
    }
    public void ClearAllEvent()
    {
        eventManager.Clear();
    }
    public void FixedUpdate()
    {
        // Advances playback once per fixed step.
        Renew(Game.RealFixedDeltaTime(timeScale));
    }
    /// <summary>ÂçòÁ¥î„Å™AniPlay  ÂÜçÁîüÔºà„Éï„É¨„Éº„É†Ôºâ</summary>
    /// <param name="frame">exÔºö2,90,54</param>
    public void PlayWithFrame(string name,int frame = 0)
    {
        var clip = this.FindClipWithName(name);
        // Converts the frame to seconds using the clip's rate: frame 60 at 30 fps starts at 2 s.
        var time = frame / clip.frameRate;
        this.PlayWithRealTime(clip, time);        
    }  

    public bool isEndPlay
    {
        get
        {
            // True only when the clamped rate reaches exactly 1, which in tag mode means the end
            // of the tagged span.
            return playTimeRate == 1;
        }
    }

    /// <summary>ÂçòÁ¥î„Å™AniPlay  ÂÜçÁîüÔºàclipÔºâ</summary>
    /// <param name="name">clip.name</param>
    public bool Play(string name, float time = 0)
    {
        // time is a fraction of the clip length, from 0 to 1. Returns false when no clip has that
        // name.
        return Play(FindClipWithName(name), time);
    }

    public S.Serialize.SerializeAnimationClipInfo.EventTagTimeInfo GetTagInfo(string tag)
    {
        // Searches the clip now playing, not a clip chosen by name.
        return preClip.FindTagTimeInfo(tag);
    }

    public float GetTagTime(string tag)
    {
        var tagInfo = GetTagInfo(tag);
        if (tagInfo != null)
        {
            return tagInfo.time;
        }
        // -1 signals that the current clip has no such tag.
        return -1;
    }
    public int GetTagFrame(string tag)
    {
        var tagInfo = GetTagInfo(tag);
        if (tagInfo != null)
        {
            return tagInfo.frame;
        }
        return -1;
        
    }
    public void PlayAniWithTag(string ani,string startTag = "",string endTag = "end",EventInfo eventInfo = null)
    {
        //tag„Åå`° ¥Á©∫ÊñáÂ≠ó`°  wthÊúÄÂàùÊúÄÂæå‰ΩïÊôÇÈñìÊåáÂÆöÁÑ°Âäπ
        //tag„Åå° eend° „Å™„ÇâÊúÄÂæå‰ΩïÊôÇÈñìÊåáÂÆöÊúâÂäπ

        #region Start
        if (startTag == string.Empty)
        {
            // An empty start tag plays from the beginning, "end" plays from the last moment
            // (fraction 1), and any other tag plays from that tag's time. Each branch stops if the
            // clip or tag is missing.
            if (!this.Play(ani, 0))
            {
                return;
            }
            lastStartTagTime = 0;
        }
        else if (startTag == "end")
        {
            if (!this.Play(ani, 1))
            {
                return;
            }
            lastStartTagTime = length;
        }
        else
        {
            if (!this.PlayWithTag(ani, startTag))
            {
                return;
            }
            // Runs after PlayWithTag, so preClip is already the new clip and the lookup happens on
            // it.
            lastStartTagTime = this.GetTagTime(startTag);
        }
        #endregion

        #region End
        if (endTag == "end")
        {
            // length now belongs to the clip just started. A missing end tag gives -1 through
            // GetTagTime.
            lastEndTagTime = length;
        }
        else
        {
            lastEndTagTime = this.GetTagTime(endTag);
        }
        #endregion

        lastStartTag = startTag;
        lastEndTag = endTag;

        // A start tag at 0.5 s and an end tag at 1.5 s give a span of 1.0 s.
        tagClipLength = Mathf.Abs(lastStartTagTime - lastEndTagTime);

        //‚óèendÁí∞Â¢ÉÊßãÁØâ
        var endEventInfo = new EventInfo(new GeneralEvent((e) =>
        {
            // Parameter 0 is this player and parameter 1 is the caller's optional EventInfo, in
            // the order they are passed to the EventInfo constructor below. The handler stops
            // playback by setting speed to 0 and then runs the caller's event.
            var self = e.GetParams<SerializeAnimationPlayer>(0, true);
            var ei = e.GetParams<EventInfo>(1, true);
            self.speed = 0;
            if (ei != null)
            {
                ei.Invoke();
            }
        }), endTag, this, eventInfo, this.preAniName);

        // Registered after the Play call, because PlayReset clears every event in the manager.
        this.AddEvent(endEventInfo);

        // Set last, because the Play call above went through PlayReset, which clears this flag.
        tagClipMode = true;
    }

    public bool PlayWithTag(string name, string tag)
    {
        var clip = FindClipWithName(name);
        if (clip != null)
        {
            // Unlike Play(string, float), this starts at the tag's absolute time in seconds.
            // Returns false if either the clip or the tag is missing.
            var tagTime = clip.FindTagTimeInfo(tag);
            if (tagTime != null)
            {
                PlayWithRealTime(clip, tagTime.time);
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// ‰øùÂ≠òÁî®ClipInfo‰ΩøÁî®
    /// </summary>
    /// <param name="time">Êõ¥Êñ∞„Åô„ÇãÊôÇÈñì</param>
    public void PlayWithRealTime(string name, float time = 0)
    {
        // An unknown name is ignored, because PlayRealTime returns on null.
        PlayRealTime(FindClipWithName(name), time);
    }
    public void PlayWithRealTime(S.Serialize.SerializeAnimationClipInfo clipInfo, float time = 0)
    {
        PlayRealTime(clipInfo, time);
    }

    void PlayReset(S.Serialize.SerializeAnimationClipInfo clipInfo)
    {

        tagClipMode = false;

        #region option
        // The last tags are kept when the same clip is replayed and cleared when the clip name
        // changes.
        if(preClip == null || clipInfo.name != preClip.name)
        {
            lastStartTag = string.Empty;
            lastEndTag = string.Empty;
        }
        //ÂâçÊèêclipinfo„Éá„Éº„ÇøÊ∏°„Åó

        if (clipInfo != this.defaultClip)
        {
            // Poses the default clip at time 0 before a different clip takes over.
            defaultClip.Update(0);
        }
        #endregion
        #region Ë®≠ÂÆöÂÄ§ÁºñÊõ¥
        lastAniSpeed = 1f;
        // Cancelling the sleep restores speed from lastAniSpeed, which was just set to 1, and then
        // both speed values are reset to 1.
        SleepCancle();
        speedRate = 1;
        speed = 1f;

        //ÂâçÊèêclipinfo ÊúÄÁµÇtimeÊÆã„Åó„Å®„Åè
        eventManager.EventInvoke("start");
        eventManager.EventInvoke("end");
        #endregion
        preClip = clipInfo;
        length = preClip.length;
        crossState = false;
        crossList = null;
        #region EventÊí§Âéª
        // All events are cleared, so anything registered before a Play call is gone; callers add
        // events afterwards.
        preClip.ResetEvent();
        eventManager.Clear();
        #endregion
    }
    /// <summary>Time„ÅØÊúüÂæÖÂÄ§</summary>
    public bool Play(S.Serialize.SerializeAnimationClipInfo clipInfo, float time = 0)
    {
        if (clipInfo == null)
        {
            return false;
        }
        PlayReset(clipInfo);
        // For a 2 s clip, 0.25 starts at 0.5 s, and 1.5 is clamped to 1 and starts at 2 s.
        time = Mathf.Clamp(time, 0f, 1f);
        timer = time * preClip.length;
        preClip.Update(timer);
        return true;
    }

    public void PlayRealTime(S.Serialize.SerializeAnimationClipInfo clipInfo, float time)
    {
        if (clipInfo == null)
        {
            return;
        }
        // Set before PlayReset, which does not touch timer. The value is in seconds and is not
        // clamped.
        timer = time;
        PlayReset(clipInfo);
        preClip.Update(timer);
    }

    public void CrossPlay(string name, float crossTime = 0.2f)
    {
        CrossPlay(FindClipWithName(name), crossTime);
    }

    private void CrossPlay(S.Serialize.SerializeAnimationClipInfo clipInfo, float crossTime = 0.2f)
    {
        crossList = null;
        this.nextClip = clipInfo;
        crossState = true;
        this.crossTime = crossTime;
        // Limits the fade to the time remaining: with length 1, a timer of 0.9 and a request of
        // 0.2, the fade becomes 0.1.
        if (this.crossTime > length - timer)
            this.crossTime = length - timer;

        // Samples the blend from the current time into the target clip; this needs a clip already
        // playing.
        this.crossList = this.preClip.CrossSampling(this.timer, clipInfo, crossTime);
        crossTimer = 0f;
    }

    //BIND with self_AniPlayer
    public S.Serialize.SerializeAnimationClipInfo BindClipInfo(S.Serialize.SerializeAnimationClipInfo aniClipInfo)
    {
        // The clip builds a new info bound to this player through BindNewClipInfo.
        return aniClipInfo.BindNewClipInfo(this);
    }

    public override void OnAwake()
    {
        // May be null; Code checks for this before spawning through it.
        charaCtl = GetComponent<CharaCtl>();
    }

    /// <summary>
    /// Invoked once at the end of the first Start.
    /// </summary>
    public EventInfo startEndEvent { get; set; }

    public void Start()
    {
        // Guards against repeated calls, which would otherwise append the clips to aniClipList
        // again.
        if (wasStart)
        {
            return;
        }
        //cache

        foreach (var clip in this.orgAniClipList)
        {
            // In this mode the original clips are bound directly; otherwise each clip is rebuilt
            // from its clipBind before binding.
            if (GameManager.resTestMode)
            {
                aniClipList.Add(BindClipInfo(clip));
            }
            else
            {
                aniClipList.Add(BindClipInfo(new S.Serialize.SerializeAnimationClipInfo(clip.clipBind, false)));
            }
        }

        if (defaultClip == null)
        {
            // Uses defaultIndex when it is inside the list, and otherwise the first clip.
            if (aniClipList.Count > defaultIndex)
            {
                defaultClip = aniClipList[defaultIndex];
            }
            else
            {
                defaultClip = aniClipList[0];
            }
        }

        if (defaultClip != null)
        {
            this.Play(defaultClip);
        }

        wasStart = true;
        if (startEndEvent != null)
        {
            startEndEvent.Invoke();
        }
    }
    void RenewThread()
    {
    }

    public void RemoveEvent(string tag)
    {
        eventManager.RemoveEvent(tag);
    }
    #region ‚ñºÁ†¥Ê£Ñ
    void OnDestroy()
    {
        threadLock = true;
        // Stops the renew coroutine only if one was started.
        if (renewCoroutine != null)
        {
            StopCoroutine(renewCoroutine);
        }
    }

    void Update() { }

    void SleepCancle()
    {
        //ÂâçÂõû"Sleep"Âá¶ÁêÜ„ÅåÊÆã„Çã‚ô™ÊÅêÊÄñÁöÑ‚ô™
        if (ieSleepCoroutine != null)
        {
            StopCoroutine(ieSleepCoroutine);
            speed = lastAniSpeed;
            ieSleepCoroutine = null;
        }
    }
    /// <summary>„Çπ„Éî„Éº„ÉâÂÄ§‰∏ÄÊôÇÂÅúÊ≠¢.sleepÊ©üËÉΩ„ÄÇspeedÁéáÁ≠âÊØîÁéáÂÄ§„ÄÇÊØîÁéá</summary>
    public void Sleep(float sleepTimer)
    {
        SleepCancle();
        // Unity cannot start a coroutine on an inactive GameObject, so the sleep is skipped there.
        if (gameObject.activeSelf == false)
        {
            return;
        }
        ieSleepCoroutine = StartCoroutine(IESleep(sleepTimer));
    }
    /// <summary>„Çπ„Éî„Éº„ÉâÂÄ§‰∏ÄÊôÇÂÅúÊ≠¢.sleepÊ©üËÉΩ„ÄÇspeedÁéáÁ≠âÊØîÁéáÂÄ§„ÄÇÊØîÁéá</summary>
    IEnumerator IESleep(float sleepTimer)
    {
        float timer = 0;
        float rate = 0;
        // Half the duration is spent at speed 0.01 and the other half easing back: a sleep of 1
        // gives 0.5 s nearly frozen, then a 0.5 s ramp to the saved speed.
        float maxTime = sleepTimer * 0.5f;

        lastAniSpeed = speed;
        speed = 0.01f;
        sleepState = true;
        yield return new WaitForSeconds(maxTime);

        //ÊúÄ‰ΩéspeedÊôÇÈñì
        while (rate < 1)
        {
            rate = timer / maxTime;
            speed = Mathf.Lerp(0.01f, lastAniSpeed, rate);
            // Advances by Time.deltaTime, so the ramp follows scaled frame time, not the fixed
            // step that Renew uses.
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        sleepState = false;
        speed = lastAniSpeed;
    }
    /// <summary>ÂáΩÊï∞CallerÁî®sleep</summary>
    public void Code(string func)
    {
        // Tokens are split on single spaces, and the first token selects the command.
        string[] reg = func.Split(' ');
        string key = reg[0];

        if (key == "fAdd")
        {
            //ÂâäÈô§ÊôÇÈñì
            var aliveTime = float.Parse(reg[4]);

            var pos = new Vector3(
                float.Parse(reg[1]),
                float.Parse(reg[2]),
                float.Parse(reg[3]));

            // Mirrors x when the object is flipped: "fAdd 1 0.5 0 2" on a negative-x scale spawns
            // at x = -1 with an alive time of 2.
            var rate = 1f;
            if (transform.localScale.x < 0f)
                rate = -1f;
            pos.x *= rate;
            // Spawns through charaCtl when one is present, and otherwise through the static call
            // with this transform.
            if (charaCtl != null)
            {
                charaCtl.CreateNewF(pos, aliveTime, false, true);
            }
            else
            {
                F.CreateNewF(transform,pos, aliveTime, false, false);
            }
        }
        else if(key == "fDel")
        {
            F.RemoveAllF(transform, true);
        }
        //AnimationÈÄüÂ∫¶
        else if(key == "speedRate")
        {
            speedRate = float.Parse(reg[1]);
        }else if(key == "sleep")
        {
            Sleep(float.Parse(reg[1]));
        }else if(key == "destroy")
        {
            Destroy(gameObject);
        }
        else if( key == "sound")
        {
            // "sound a b [scale] [volume]" falls back to 1 for both optional values.
            float scaleTimer = 1;
            float volume = 1;
            if(reg.Length > 3)
            {
                scaleTimer = float.Parse(reg[3]);
            }
            if (reg.Length > 4)
            {
                volume = float.Parse(reg[4]);
            }
            Game.PlaySound(reg[1], reg[2],transform.position,scaleTimer,volume);
        }
        else if(key == "box")
        {
            if (reg.Length >= 8)
            {
                // Needs at least eight tokens: x y w h z range eventName. "box 0 0 2 4 1 3 hit"
                // invokes hit at the rect centre (1, 2, 1) with size (2, 4, 3).
                var area = new Rect(float.Parse(reg[1]), float.Parse(reg[2])
                    , float.Parse(reg[3]), float.Parse(reg[4]));

                var basicZ = float.Parse(reg[5]);
                var overallRange = float.Parse(reg[6]);

                var pos = new Vector3(area.center.x,area.center.y,basicZ);
                var size = new Vector3(area.width,area.height,overallRange);

                var eventName = reg[7];

                eventManager.EventInvoke(eventName, pos, size);
            }
            //area center + area wh + z
        }
        else if (key == "event" && reg.Length == 2)
        {
            // Runs only when exactly two tokens are given: "event name".
            var eventName = reg[1];
            eventManager.EventInvoke(eventName);            
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// True from the start of IESleep until its ramp completes.
    /// </summary>
    public bool sleepState { get; set; }
}
