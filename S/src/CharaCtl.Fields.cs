/*
 * Declares the per-instance state of CharaCtl: character info, summoned units, movement, ground
 * and air flags, recent tags and positions, death flags and several CDTimer objects, with no
 * methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using S.Serialize;
using System;

public partial class CharaCtl : NetWorkBehavior
{
    public string stateName;
    /// <summary>
    /// NonSerialized keeps the summon list out of serialization, and it starts as an empty list
    /// rather than null.
    /// </summary>
    [NonSerialized]
    public List<CharaCtl> summonlist = new List<CharaCtl>();
    //初始化初始数据
    public CharaInfo info = new CharaInfo();
    public bool player;



    public bool moveLockState;

    public float spRateAdd = 0;

    public bool actionLock;

    public AimMove aimMove;

    /// <summary>
    /// beatRate, boxSize and atkSpeed all start at 1, and Living starts true.
    /// </summary>
    public float beatRate = 1f;

    public float boxSize = 1f;

    public bool Living = true;

    public string lastStartTag = string.Empty;
    public string lastEndTag = string.Empty;

    float atkSpeed = 1f;

    List<SpriteRenderer> rendererList = new List<SpriteRenderer>();

    List<EventInfo> hitGrdEventList = new List<EventInfo>();
    List<EventInfo> grdEventList = new List<EventInfo>();

    /// <summary>
    /// Being static, this single timer reference is shared by every CharaCtl instance, and it
    /// starts null.
    /// </summary>
    static CDTimer lastTrapSumEvent = null;


    #region Awkae/Start
    bool dieAlphaState;
    bool inDestroyState;

    Vector3 lastLocalPosition;
    /// <summary>
    /// 位移量
    /// </summary>
    public Vector3 displacement;
    public bool airState;
    bool displacementUpState;
    bool grdJumpState;
    public bool ground;
    public bool lastGroundState;
    bool inDeathState;

    #endregion
    bool updateGroundDistanceOnce;

    public bool _hitState;
    Vector3 aimNetPosition;
    Vector3 lastPosition;

    CDTimer ieConverselyToIdle;
    SpecialStatus lastStatus;
    Vector3 lastPositionAdd;
    bool netAimState;
    public bool isSummonedUnit = false;
    public string lastTag;


    EventInfo deathEvent;
    float lastSp;
    /// <summary>
    /// 刷新函数
    /// </summary>
    CDTimer cdTimer;

    /// <summary>
    /// aimPositionCdTimer and renewPlayerAimMoveCdTimer are built with identical arguments, while
    /// spCDTimer differs only in its first value.
    /// </summary>
    public CDTimer aimPositionCdTimer = new CDTimer(0.1f, null, true);
    public CDTimer spCDTimer = new CDTimer(1.5f, null, true);
    private CDTimer renewPlayerAimMoveCdTimer = new CDTimer(0.1f, null, true);
}
