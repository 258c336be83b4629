/*
 * Covers the character's movement, attack resolution, hit reactions, ground and air animation
 * states, and per-frame input. FixedUpdate blends toward network positions, probes the ground with
 * five downward rays, then picks air and landing animations from the sign of vertical motion.
 * Update regenerates stamina, checks for death on the server or in standalone mode, and turns
 * controller or AI input into AimMove targets. Attack boxes built by GetAtkBoxEventInfo compute
 * damage, route it through equipment, buff and AI callbacks of both sides, apply it and knockback,
 * and freeze both characters with FLock. Hit animations, death and destruction go through Invoke
 * with a NetMethod wrapping a [NetEvent] handler.
 */
using UnityEngine;
using S.Serialize;
using System.Collections.Generic;
using System;

public partial class CharaCtl
{

    public void SetDefaultAnima(string anima)
    {
        aniPlayer.SetDefault(anima);
    }


    #region 状态判断
    /// <summary>
    /// 基础动作状态(移动,待机)
    /// </summary>
    public bool inBaseState
    {
        get
        {
            // Uses Contains, so model-prefixed names such as a prefix plus "Move" also count,
            // unlike grdBaseState's exact match.
            return aniPlayer.preAniName.Contains("Move") || aniPlayer.preAniName.Contains("Idle");
        }
    }


    #endregion


    #region 范围,角度,坐标

    public float rigRange
    {
        get
        {
            // Half of the shape collider's world-space width on x.
            return shapeCollider.bounds.size.x * 0.5f;
        }
    }

    public Vector3 colliderPosition
    {
        get
        {
            return shapeCollider.bounds.center;
        }
    }

    /// <summary>
    /// 获取攻击点
    /// </summary>
    /// <param name="refPos"></param>
    /// <param name="distence"></param>
    /// <param name="angleLimit"></param>
    /// <returns></returns>
    public Vector3 GetAtkPoint(Vector3 refPos, float distence, float angleLimit = 45)
    {
        // tag becomes 1 when this character stands right of refPos. That puts the ray angle at 270
        // instead of 90, plus random jitter within ±angleLimit.
        int tag = 0;
        if (transform.localPosition.x > refPos.x)
        {
            tag = 1;
        }
        return transform.localPosition + GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, 180 * tag + 90 + GameHelp.Random(-angleLimit, angleLimit), distence, "Y");
    }


    public Vector3 GetBackAtkPoint(Vector3 refPos, float distence, float angleLimit = 45)
    {
        float angle = GameHelp.GetAngle(refPos, transform.localPosition, "X", true);
        // The side comes from faceRate rather than refPos: faceRate 1 gives a base of 270, and any
        // other value gives 90.
        return transform.localPosition + GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, (faceRate == 1 ? 1 : 0) * 180 + 90 + GameHelp.Random(-angleLimit, angleLimit), distence, "Y");
    }

    public Vector3 GetRoundAtkPoint(Vector3 refPos, float distence, float angleLimit = 45)
    {
        float angle = GameHelp.GetAngle(refPos, transform.localPosition, "X", true);
        // C# % keeps the sign, so -30 and 200 (giving 20) both fall into the facing-based branch.
        // A result of 100 uses the measured angle plus 90, with jitter.
        if (angle % 180 <= 45)
        {
            return transform.localPosition + GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, (faceRate == 1 ? 1 : 0) * 180 + 90 + GameHelp.Random(-angleLimit, angleLimit), distence, "Y");
        }
        return transform.localPosition + GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, angle + GameHelp.Random(-angleLimit, angleLimit) + 90, distence, "Y");
    }


    #endregion

    /// <summary>
    /// Shared lookup from transform to controller. OnDestroy removes this character's entry.
    /// </summary>
    public static Dictionary<Transform, CharaCtl> trsKeyCharaCtlDic = new Dictionary<Transform, CharaCtl>();

    public static CharaCtl TransformFindCharaCtl(Transform trs)
    {
        CharaCtl charaCtl = null;
        // TryGetValue leaves charaCtl null when the transform is not registered, so callers must
        // handle null.
        CharaCtl.trsKeyCharaCtlDic.TryGetValue(trs, out charaCtl);
        return charaCtl;
    }

    public void RandomHead()
    {
        // Each tag picks a head sprite. Tags 2 and 3 also clear the hair sprite by passing null.
        int tag = GameHelp.Random(1,3);
        if (tag == 1) { 
        SetPartsSprite("Head",Game.Spt("Parts/Chara/NewChara@headS1"));
        SetPartsSprite("Hair",Game.Spt("Parts/Chara/NewChara@headS2"));
        }
        else if(tag == 2){
        SetPartsSprite("Head",Game.Spt("Parts/Chara/NewChara@headD1"));
        SetPartsSprite("Hair",null);
        }
        else if(tag == 3)
        {
        SetPartsSprite("Head",Game.Spt("Parts/Chara/NewChara@headO1"));
        SetPartsSprite("Hair",null);
        }
    }


    public void Start()
    {
        // The network target starts at the current position, so a later blend does not pull toward
        // the origin.
        aimNetPosition = transform.position;
        aniPlayer.Start();

        orgScale = transform.localScale;
        // These flags decide whether UpdateAirState uses its hit-air or jump branch.
        hasHitAirAni = aniPlayer.FindClipWithName(ModAniName("HitAir")) != null;
        hasJumpAni = aniPlayer.FindClipWithName(ModAniName("Jump")) != null;
        // Starting both flags true keeps the first ground check from being taken as a landing.
        ground = true;
        lastGroundState = true;

        info.name = name;
        lastLocalPosition = transform.localPosition;

        info.FastSetHp(info.maxHp);

        // Only the server listens for hp changes. It sends the new hp, parameter 1 of the change
        // event, through NetHpCorrecting.
        if (isServer)
        {
            info.hpChangeEventManager.AddEvent(new EventInfo((e) => {
                CharaCtl findCharaCtl = e.GetParams<CharaCtl>(0);
                float hp = e.GetInvokeParams<float>(1);
                Invoke(new NetMethod(NetHpCorrecting), hp);
            }, "", this));

        }

        // Invoked by NetDeathEventInvoke after the random seed is set. In order, it zeroes the hp
        // of summons, notifies the AI, fires each death listener once, destroys the object and
        // drops coins for non-summoned team 2 units. Unity's Destroy takes effect at the end of
        // the frame, so the later steps still run.
        deathEvent = new EventInfo((e) =>
        {
            foreach(CharaCtl chara in summonlist)
            {
                if(chara != null)
                chara.info.hp = 0;
            }
             if (ai != null)
                ai.CallDeathEvent(new EventInfo());
            foreach (EventInfo eventInfo in deathEventList)
            {
                eventInfo.Invoke(this);
            }
            deathEventList.Clear();
            Destroy(gameObject);

            //死亡后产生的事件
            if (info.team == 2&&!isSummonedUnit)
            {
                // The coin count is drawn between half and all of info.gold; gold 10 gives
                // Random(5, 10). Each coin gets a random horizontal push of 0.2 to 3 and an upward
                // component of 5.
                int goldRate = GameHelp.Random(Mathf.FloorToInt(info.gold * 0.5f), info.gold);
                for (int i = 0; i < goldRate; i++)
                {
                    var vector = GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(0.2f, 3);
                    vector.y = 5;
                    ItemCtl itemCtl = ItemCtl.Create(shapeCollider.bounds.center, "Coin");
                    F.CreateNewF(itemCtl.transform, vector, GameHelp.Random(0.5f, 0.85f), false, false);
                }
            }
            for (int i = 0; i < buffList.Count; i++)
            {
                var buffCtl = buffList[i];
                if (buffCtl != null)
                {
                    buffCtl.buffBase.CallDeathEvent(new EventInfo((_e) =>
                    {

                    }, "", this));
                }
            }
        });
    }

    /// <summary>
    /// Applies the hp value sent by the server's hp-change handler in Start.
    /// </summary>
    [NetEvent]
    void NetHpCorrecting(ArgsInfo info)
    {
        float hp = info.Next<float>();
        this.info.FastSetHp(hp);
    }


    #region FLock
    CDTimer fLockEvent;

    float fLockTimer;

    public bool fLockState { get; set; }

    /// <summary>
    /// 时间slow 对应 speed 的倍数
    /// </summary>
    public void FLock(SerializeAnimationPlayer bind,float fLockTimer, bool aimMoveControl = true, bool justGravity = false, bool lockVelocity = false)
    {
        // Unless justGravity is set, every F force on this object is bound to the animation
        // player's speed for the lock's duration.
        if (!justGravity)
        {
            var glist = F.GetFList(gameObject);
            if (glist != null)
            {
                foreach (F g in glist)
                {
                    g.BindAniSpeed(bind, fLockTimer);
                }
            }
        }

        // A pending unlock runs at once, which restores the velocity it saved. The velocity read
        // below is therefore the one from before the first lock, not the zero it set, so chained
        // hits keep the original motion.
        if (fLockEvent != null)
        {
            fLockEvent.Execute();
            GameManager.RemoveTimerTask(fLockEvent);
        }

        rigidbody.useGravity = false;

        if (aimMoveControl)
        {
            aimMove.update = false;
        }
        var lastVelocity = rigidbody.velocity;
        if (!lockVelocity)
            rigidbody.velocity = Vector3.zero;

        // The saved velocity and flags travel as event parameters 1 to 3. The chara null check
        // skips the restore when the character was destroyed during the lock.
        fLockEvent = GameManager.AddTask(fLockTimer, new EventInfo((_e) =>
        {
            var chara = _e.GetParams<CharaCtl>(0);
            var v = _e.GetParams<Vector3>(1);
            var aimMoveState = _e.GetParams<bool>(2);
            var velocityLock = _e.GetParams<bool>(3);
            if (chara != null)
            {
                chara.rigidbody.useGravity = true;
                if (aimMoveState)
                {
                    chara.aimMove.update = true;
                }
                if (!velocityLock)
                    chara.rigidbody.velocity = v;
            }
        }, "", this, lastVelocity, aimMoveControl, lockVelocity), true);
    }
    public void SetFLockUpdateState(SerializeAnimationPlayer bind)
    {
        // Rebinds every F force on this object to the given animation player.
        var glist = F.GetFList(gameObject);
        if (glist != null)
        {
            foreach (F g in glist)
            {
                g.bind = bind;
            }
        }
    }

    public F lastF { get; set; }

    public void CreateNewF(Vector3 f, float damp = 0.8f, bool localState = false, bool destroyOnGrd = true)
    {
        // Forces are ignored while locked. Both force and damp are scaled by info.fRate; fRate 0.5
        // turns (4,2,0) with damp 0.8 into (2,1,0) with damp 0.4.
        if (!fLockState && !lockF)
        {
            lastF = F.CreateNewF(transform, f * info.fRate, damp * info.fRate, localState, destroyOnGrd);
        }
    }

    [NetEvent]
    void NetCreateNewF(ArgsInfo args)
    {
        // Arguments are read in the order force, damp, local flag, destroy-on-ground. Unlike
        // CreateNewF, this path does not check fLockState or lockF.
        Vector3 f = args.Next<Vector3>();
        float damp = args.Next<float>();
        bool localState = args.Next<bool>();
        bool destroyState = args.Next<bool>();

        lastF = F.CreateNewF(transform, f * info.fRate, damp * info.fRate, localState, destroyState);
    }


    public void LockMove(bool removeF = true)
    {
        moveLockState = true;
        // Disabling the AimMove component stops its Update, so no movement resumes until it is
        // enabled again.
        aimMove.enabled = false;
        if (removeF)
        {
            F.RemoveAllF(transform, true);
        }
    }
    #endregion





    #region BoxColliderEvent

    /// <summary>
    /// 盒子中心位置
    /// </summary>
    public Vector3 boxCenterPosition
    {
        get
        {
            return shapeCollider.bounds.center;
        }
    }


    public bool grdBaseState
    {
        get
        {
            // Compares exact names without the model prefix that ModAniName adds.
            return aniPlayer.preAniName == "Idle" || aniPlayer.preAniName == "Move" || aniPlayer.preAniName == "Run";
        }
    }
    /// <summary>
    /// 受击状态
    /// </summary>
    public bool hitState { get; set; }

    /// <summary>
    /// 判断是否为xxx动画
    /// </summary>
    /// <param name="aniName"></param>
    /// <returns></returns>
    public bool IsAnima(string aniName)
    {
        return aniPlayer.preAniName == aniName;
    }


    public BoxCollider shapeCollider { get; set; }
    public Collider rigidCollider { get; set; }


    /// <summary>
    /// Z轴距离
    /// </summary>
    /// <param name="charaCtl"></param>
    /// <param name="addBoxSize"></param>
    /// <returns></returns>
    public float GetLocalDistance(CharaCtl charaCtl, bool addBoxSize = true)
    {
        // Unity's overloaded null check also catches destroyed controllers, which then report a
        // distance of 0.
        if (charaCtl == null || this == null)
        {
            return 0;
        }
        Vector2 aimPos = new Vector2(charaCtl.transform.localPosition.x, charaCtl.transform.localPosition.z);
        Vector2 offsetPos = new Vector2(transform.localPosition.x, transform.localPosition.z);
        if (!addBoxSize)
        {
            return (aimPos - offsetPos).magnitude;
        }
        // Subtracts half of each shape's lossy x scale, giving an edge-to-edge gap that goes
        // negative on overlap. Centres 3 apart with scales 1 and 2 give 3 - 1.5 = 1.5.
        return (aimPos - offsetPos).magnitude - (charaCtl.shapeCollider.transform.lossyScale.x * 0.5f + shapeCollider.transform.lossyScale.x * 0.5f);
    }

    public Vector3 GetLocalDeltaVector(CharaCtl charaCtl, bool yZero = true)
    {
        if (charaCtl == null || this == null)
        {
            return Vector3.zero;
        }
        Vector3 aimPos = charaCtl.transform.localPosition;
        if (yZero)
            aimPos.y = 0;
        Vector3 pos = transform.localPosition;
        if (yZero)
            pos.y = 0;
        return aimPos - pos;
    }

    public Vector3 GetAtkDeltaVector(CharaCtl enemy, float distance)
    {
        Vector3 aimPos = enemy.transform.localPosition;
        aimPos.y = 0;
        Vector3 pos = transform.localPosition;
        pos.y = 0;
        // Length is the requested distance plus half of both local x scales. Distance 1 with
        // scales 1 and 1 gives a vector of length 2; the vector is zero when both stand at the
        // same flat position.
        distance = distance + (enemy.shapeCollider.transform.localScale.x + shapeCollider.transform.localScale.x) * 0.5f;
        return (aimPos - pos).normalized * distance;
    }

    public void CreateDamageNumCtl(Vector3 point, float damage, float rate = 1f, string tag = "")
    {
        // rate is not used. The damage is rounded to whole units with a minus sign, so 12.6 shows
        // as "-13".
        SpriteNumCtl.Create(point, "-" + damage.ToString("f0"), tag);
    }

    public void UpdateUIBindCtl()
    {
        if (uiBindCtl != null)
        {
            uiBindCtl.Update();
        }
    }


    /// <summary>
    /// Death listeners are invoked once, in order, by deathEvent and then cleared.
    /// </summary>
    List<EventInfo> deathEventList = new List<EventInfo>();
    public void AddDeathEvent(EventInfo eventInfo)
    {
        deathEventList.Add(eventInfo);
    }


    public void ToHitState(float sleepTime)
    {

        // Freezes movement and the animation-speed binding for sleepTime, stops AimMove, and plays
        // the ground or air hit depending on ground.
        FLock(aniPlayer, sleepTime);
        SleepEvent(this, sleepTime);
        aimMove.move = false;
        if (ground)
        {
            PlayHit(false);
        }
        else
        {
            PlayHitAir();
        }
        hitState = true;
    }


    /// <summary>
    /// Each entry is invoked with attacker, target and damage after a hit deals damage. An entry
    /// that returns true is removed. pubDamageEventList is static and shared by every character.
    /// </summary>
    public List<EventInfo> damageEventList = new List<EventInfo>();

    public static List<EventInfo> pubDamageEventList = new List<EventInfo>();

    public EventInfo GetAtkBoxEventInfo(AtkBoxEventParamsInfo pars)
    {
        return new EventInfo((e) =>
        {
            // The returned event can outlive this character, so a destroyed attacker ignores the
            // hit.
            if (this == null)
            {
                return;
            }
            // Invoke parameters are 0 hit point, 2 collider and 3 target. They are cleared so the
            // next invocation starts empty.
            Vector3 hitPosition = e.GetInvokeParams<Vector3>(0);
            ColliderCtl colliderCtl = (ColliderCtl)e.GetInvokeParams(2);
            CharaCtl otherCharaCtl = (CharaCtl)e.GetInvokeParams(3);
            e.ClearInvokeParams();

            // Team 1 never damages team 1 through this path, even with canAtkTeammate set.
            if (otherCharaCtl.info.team == this.info.team && this.info.team == 1 && pars.canAtkTeammate)
            {
                return;
            }

            // && binds tighter than ||, so the hit is skipped when teammates are off and the teams
            // match, or whenever the target is dead.
            if (!pars.canAtkTeammate && otherCharaCtl.info.team == this.info.team || !otherCharaCtl.isLiving)
            {
                return;
            }

            // A target whose status is Nothing gets no hit effect, and the damage block below also
            // skips it.
            if (otherCharaCtl.specialStatus != SpecialStatus.Nothing)
            {
                EffectCtl effectCtl = EffectCtl.Create(Vector3.zero, pars.effect);
                effectCtl.transform.position = hitPosition;
                effectCtl.transform.localEulerAngles = new Vector3(0, 0, GameHelp.Random(-45f, 45f));
                effectCtl.OrderBind(otherCharaCtl.order);
                effectCtl.BindAniSpeed(aniPlayer, pars.sleepTime);
            }

            // Before-attack callbacks receive attacker and target. This event later becomes the
            // parent of the damage event.
            EventInfo outEvent = new EventInfo((_e) =>
            {
            }, "", this, otherCharaCtl);
            //回调,在伤害计算之前
            foreach (EquipInfo equipInfo in equipList)
            {
                equipInfo.itemBase.CallBeforeAtk(outEvent);
            }

            if (lastWepon != null)
            {
                lastWepon.itemBase.CallBeforeAtk(outEvent);
            }
            // A roll at or under critRate crits, so critRate 0.25 crits about a quarter of the
            // time.
            bool crit = GameHelp.Random(0, 1f) <= info.critRate;// 计算暴击
            // For example, dmgRate 1.2, atk 50, defRate 0.2 and hitDamageRate 1 give 1.2 × 50 ×
            // 0.8 × 1 = 48.
            float damage = pars.dmgRate * info.atk * (1 - otherCharaCtl.info.defRate) * otherCharaCtl.info.hitDamageRate; //伤害计算

            //伤害回调包括ATK,DEF
            EventInfo events = new EventInfo((_e) =>
            {
            }, "", hitPosition, otherCharaCtl, damage, crit, this);
            //AI回调
            if (ai != null)
            {
                ai.CallAtkEvent(events);
            }
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].buffBase.CallAtkEvent(events);
            }

            //回调
            foreach (EquipInfo equipInfo in equipList)
            {
                equipInfo.itemBase.CallOnAtk(events);
            }
            if (lastWepon != null)
            {
                lastWepon.itemBase.CallOnAtk(events);
            }

            damage = events.GetParams<float>(2);
            // The override replaces the damage left by attacker callbacks, but the crit flag is
            // still taken from them.
            if (pars.overrideDmgState)
            {
                damage = pars.overrideDmgValue;
            }
            crit = events.GetParams<bool>(3);

            // From the target's side, 1 is the attacker and 4 the target. The target's AI and
            // buffs can change damage at index 2, which is copied back into the attacker's event.
            EventInfo eventsOtherChara = new EventInfo((_e) =>
            {
            }, "", hitPosition, this, damage, crit, otherCharaCtl);
            //AI回调
            if (otherCharaCtl.ai != null)
            {
                otherCharaCtl.ai.CallHitEvent(eventsOtherChara);
            }
            for (int i = 0; i < otherCharaCtl.buffList.Count; i++)
            {
                otherCharaCtl.buffList[i].buffBase.CallHitEvent(eventsOtherChara);
            }

            damage = eventsOtherChara.GetParams<float>(2);

            events.SetParams(2, damage);



            // Crit scaling comes after every callback. 48 with critDamageRate 1.5 and
            // realDamgeRate 1 becomes 72, and sleepTime 0.1 becomes 0.125 for this and later hits
            // of the same box.
            if (crit)
            {
                //暴击
                damage = damage * info.critDamageRate * pars.realDamgeRate;
                pars.sleepTime *= 1.25f;
            }

            // Only Nomal and Pa targets take damage; Pa takes damage but gets no knockback or hit
            // animation below.
            if (otherCharaCtl.specialStatus == SpecialStatus.Nomal || otherCharaCtl.specialStatus == SpecialStatus.Pa)
            {
                // A hit on a non-boss enemy points the battle panel's enemy bar at that enemy,
                // creating the bar on first use.
                if (otherCharaCtl.info.team == 2 && !otherCharaCtl.tag.Contains("Enemy_Boss"))
                {
                    if (BattlePanelCtl.lastBattlePanel.enemyUICtl == null)
                    {
                        BattlePanelCtl.lastBattlePanel.enemyUICtl = CharaInfoUICtl.Create(otherCharaCtl, "Enemy");
                    }
                    else
                    {
                        BattlePanelCtl.lastBattlePanel.enemyUICtl.charaCtl = otherCharaCtl;
                    }
                    BattlePanelCtl.lastBattlePanel.enemyUICtl.icon.sprite = Game.Spt("Icon/Chara@" + otherCharaCtl.info.name);
                }
                if (damage > 0)
                {
                    for (int i = 0; i < pubDamageEventList.Count; i++)
                    {
                        // Invoke's result is cast to bool. On true the entry is removed and i
                        // steps back so the next entry is not skipped.
                        if ((bool)pubDamageEventList[i].Invoke(this, otherCharaCtl, damage))
                        {
                            pubDamageEventList.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < damageEventList.Count; i++)
                    {
                        if ((bool)damageEventList[i].Invoke(this, otherCharaCtl, damage))
                        {
                            damageEventList.RemoveAt(i);
                            i--;
                        }
                    }

                    // Only hp is reduced here. Update notices hp at or below zero and runs the
                    // death sequence.
                    otherCharaCtl.info.hp -= damage;
                    //显示
                    if (info.team == 1)
                        otherCharaCtl.CreateDamageNumCtl(hitPosition, damage, crit ? 2f : 1, crit ? "Crit" : "");
                    else
                        otherCharaCtl.CreateDamageNumCtl(hitPosition, damage, crit ? 2f : 1, crit ? "Crit" : "Enemy");
                    //播放音效
                    if (this != null && otherCharaCtl != null)
                        Game.PlaySound("KnifeHit" + GameHelp.Random(1, 2), "wav", transform.position, (damage / otherCharaCtl.info.maxHp) * 0.35f + 0.15f, GameHelp.Random(0.8f, 1.2f));
                }
            }


            if (damage > 0 && otherCharaCtl.specialStatus == SpecialStatus.Nomal)
            {
                if (pars.force != Vector3.zero)
                {
                    // The x force is mirrored by the attacker's facing, or by the target's facing
                    // when forceFaceByEnemy is set.
                    int tempFaceRate = faceRate;
                    if (pars.forceFaceByEnemy)
                    {
                        tempFaceRate = otherCharaCtl.faceRate;
                    }
                    otherCharaCtl.CreateNewF(new Vector3(tempFaceRate * pars.force.x, pars.force.y, pars.force.z), pars.forceRate, false, true);
                }

                //直接强制受击.
                if (!otherCharaCtl.ground)
                {
                    if (!otherCharaCtl.staticObj)
                    {
                        otherCharaCtl.faceRate = faceRate;
                    }
                    otherCharaCtl.PlayHitAir();
                }
                else
                {
                    if (pars.hitAir)
                    {
                        if (!otherCharaCtl.staticObj)
                        {
                            otherCharaCtl.faceRate = faceRate;
                        }
                        otherCharaCtl.PlayHitAir();
                    }
                    else
                    {
                        otherCharaCtl.PlayHit();
                    }
                }

                otherCharaCtl.aimMove.move = false;

                otherCharaCtl.hitState = true;
            }

            //回调
            events.parent = outEvent;
            foreach (EquipInfo equipInfo in equipList)
            {
                equipInfo.itemBase.CallAtkEnd(events);
            }
            if (lastWepon != null)
            {
                lastWepon.itemBase.CallAtkEnd(events);
            }


            if (otherCharaCtl.specialStatus == SpecialStatus.Nomal || otherCharaCtl.specialStatus == SpecialStatus.Pa)
            {
                // Target freeze is 1.5 × sleepTime, and the attacker's own slowdown scales that by
                // hitSleepRateSelf. sleepTime 0.1 and rate 0.5 give 0.15 s and 0.075 s.
                float hitOverBuffer = pars.sleepTime * 1.5f;
                float slowValue = hitOverBuffer * pars.hitSleepRateSelf;

                otherCharaCtl.FLock(aniPlayer, hitOverBuffer);

                CharaCtl.SleepEvent(otherCharaCtl, hitOverBuffer);
                if (slowValue != 0)
                {
                    aniPlayer.Sleep(slowValue);
                    colliderCtl.SetSleepTime(slowValue);
                    FLock(aniPlayer, slowValue);
                }
                // pars is captured once per box, so each further hit shortens the attacker's
                // freeze by 10%: 0.5, 0.45, 0.405.
                pars.hitSleepRateSelf *= 0.9f;
                if (pars.onAtkEnd != null)
                {
                    // The current invoke list is saved and put back after the callback, so the
                    // next hit of this box starts from the same parameters.
                    List<object> lastInvokeList = new List<object>(pars.onAtkEnd.invokeObjList);
                    pars.onAtkEnd.Invoke(events.objList);
                    //给下一次攻击留参数出口
                    if (pars.onAtkEnd != null)
                        pars.onAtkEnd.invokeObjList = lastInvokeList;
                }

                if (otherCharaCtl.ai != null)
                {
                    otherCharaCtl.ai.CallHitEndEvent(eventsOtherChara);
                }
                if (ai != null)
                {
                    ai.CallAtkEndEvent(events);
                }

                foreach (EquipInfo equipInfo in otherCharaCtl.equipList)
                {
                    equipInfo.itemBase.CallHitEnd(eventsOtherChara);
                }
            }
        }, pars.tag, this);
    }

    [NetEvent]
    void NetPosition(ArgsInfo info)
    {
        if (this == null)
        {
            return;
        }
        // Sets the position directly, without the blend that NetAimPosition uses.
        transform.position = info.Next<Vector3>();
    }

    [NetEvent]
    void NetAimPosition(ArgsInfo info)
    {
        // Starts a blend toward the received position, which FixedUpdate carries out over
        // aimPositionCdTimer.
        aimNetPosition = info.Next<Vector3>();
        netAimState = true;
        aimPositionCdTimer.Use();
    }

    #region ShortCut

    public ColliderCtl AddAtkBoxEvent(AtkBoxEventParamsInfo pars)
    {
        // Faster attack speed shortens the attacker's own freeze: atkSpeed 2 halves it. dmgRate is
        // overwritten with info.atkRate on every call.
        pars.hitSleepRateSelf /= info.atkSpeed;
        pars.dmgRate = info.atkRate;
        return AddAniCollisionBoxEvent(GetAtkBoxEventInfo(pars), null, pars.boxTime, transform);
    }

    public ColliderCtl AddAtkBoxEvent(Vector3 position, Vector3 size, AtkBoxEventParamsInfo pars)
    {
        pars.hitSleepRateSelf /= info.atkSpeed;
        pars.dmgRate = info.atkRate;
        return AddCollisionBoxEvent(position, size, GetAtkBoxEventInfo(pars), null, pars.boxTime, transform);
    }

    public ColliderCtl AddAtkBoxEvent(Vector3 position, float range, AtkBoxEventParamsInfo pars)
    {
        pars.hitSleepRateSelf /= info.atkSpeed;
        pars.dmgRate = info.atkRate;
        return AddCollisionBoxEvent(position, range, GetAtkBoxEventInfo(pars), null, pars.boxTime, transform);
    }

    public ArrowCtl AddArrowCtlEvent(string arrowName, Vector3 position, AtkBoxEventParamsInfo pars, bool useGravity = false)
    {
        // Arrows keep hitSleepRateSelf unscaled, unlike the box overloads.
        pars.dmgRate = info.atkRate;
        return ArrowCtl.Create(arrowName, position, this.GetAtkBoxEventInfo(pars), this, useGravity);
    }

    public void AddAtkBoxEvent(string tag, string effect, float sleepTime = 0.1f, bool hitAir = false, float boxTime = 0.1f)
    {
        // Builds parameters from loose arguments and forwards them to the parameter-object
        // overload.
        AtkBoxEventParamsInfo pars = new AtkBoxEventParamsInfo(effect);
        pars.tag = tag;
        pars.sleepTime = sleepTime;
        pars.hitAir = hitAir;
        pars.boxTime = boxTime;
        AddAtkBoxEvent(pars);
    }
    public void AddAtkBoxEvent(string tag, string effect, Vector3 force, float forceRate = 0.5f, float sleepTime = 0.1f, bool hitAir = false, float boxTime = 0.1f)
    {
        AtkBoxEventParamsInfo pars = new AtkBoxEventParamsInfo(effect);
        pars.tag = tag;
        pars.sleepTime = sleepTime;
        pars.hitAir = hitAir;
        pars.boxTime = boxTime;
        pars.force = force;
        pars.forceRate = forceRate;
        AddAtkBoxEvent(pars);
    }

    #endregion

    #endregion

    #region PlayHit

    public string ModAniName(string aniName)
    {
        // Prefixes the name with modelPrefix. Most animation lookups here pass through it, but
        // grdBaseState, interactiveState and IsState compare raw names.
        return modelPrefix + aniName;
    }

    [NetEvent]
    void NetPlayHit(ArgsInfo info)
    {
        var endEvent = info.Next<bool>();
        // The flag is read before lockAniPlay is checked, so the argument is consumed even when
        // playback is blocked.
        if (lockAniPlay)
        {
            return;
        }

        // A random coin prefers Hit2, falling back to Hit when the model lacks it; otherwise Hit
        // plays.
        if (GameHelp.Random())
        {
            SerializeAnimationClipInfo serializeAnimationClipInfo = aniPlayer.FindClipWithName(ModAniName("Hit2"));
            if (serializeAnimationClipInfo == null)
            {
                serializeAnimationClipInfo = aniPlayer.FindClipWithName(ModAniName("Hit"));
            }
            aniPlayer.Play(serializeAnimationClipInfo);
        }
        else
        {
            aniPlayer.Play(ModAniName("Hit"));
        }
        aniPlayer.speed = 1;
        if (endEvent)
        {
            // When the hit clip ends, the hit and lock flags clear, status returns to Nomal and
            // ground is forced false until the next ground check.
            aniPlayer.AddEvent(new EventInfo((_e) =>
            {
                hitState = false;
                specialStatus = SpecialStatus.Nomal;
                ground = false;

                fLockState = false;
            }, "end"));
        }
    }

    public void PlayHit(bool addEndEvent = true)
    {
        Invoke(new NetMethod(NetPlayHit), addEndEvent);
    }

    public void PlayHitAir(EventInfo eventInfo = null)
    {
        Invoke(new NetMethod(NetPlayHitAirEvent));
    }

    [NetEvent]
    void NetPlayHitAirEvent(ArgsInfo info)
    {
        // The 0.2 lift exceeds groundHeight of 0.05, so the next ground check reports airborne.
        if (!lockF)
        {
            transform.position += Vector3.up * 0.2f;
        }
        if (!lockAniPlay)
        {
            // HitAir restarts only when a different clip plays, or when the current HitAir allows
            // cancelling; models without the clip fall back to the ground hit.
            if ((CheckAniName("HitAir") && actionCancel) || !CheckAniName("HitAir"))
            {
                if (hasHitAirAni)
                {
                    CheckUnAniCirclePlay("HitAir", "idle", "airUp");
                    aniPlayer.speed = 1;
                }
                else
                {
                    PlayHit();
                }

            }
        }
    }

    public void PlayAniSleepWithTag(string ani, string startTag = "", string endTag = "", EventInfo eventInfo = null)
    {
        aniPlayer.PlayAniWithTag(ani, startTag, endTag, eventInfo);
    }

    public bool UnSamePlay(string ani, string startTag, string endTag, EventInfo eventInfo = null)
    {
        // Returns true only when it started the clip, either because another clip was playing or
        // the current one had ended. The check uses the raw name and playback uses the prefixed
        // one.
        if (!CheckAniName(ani, startTag, endTag) || aniPlayer.isEndPlay)
        {
            aniPlayer.PlayAniWithTag(ModAniName(ani), startTag, endTag, eventInfo);
            return true;
        }
        return false;
    }
    public bool UnSamePlay(string ani, EventInfo eventInfo = null)
    {
        if (!CheckAniName(ani) || aniPlayer.isEndPlay)
        {
            aniPlayer.Play(ModAniName(ani));
            return true;
        }
        return false;
    }
    #endregion

    #region Ground

    /// <summary>
    /// 刷新GroundDistance
    /// </summary>
    public void UpdateGroundDistance()
    {
        // While lockF holds, only the first call after the flag is set probes the ground; later
        // calls keep the stored ground values.
        if (lockF)
        {
            if (updateGroundDistanceOnce)
            {
                return;
            }
            else
                updateGroundDistanceOnce = true;
        }
        // Height starts at 0, so with no qualifying hit the ground is taken as y 0.
        float height = 0;
        // A surface counts only when the absolute y of its normal is at least 0.33. Walls, with
        // normal y near 0, are ignored.
        float tan = 0.33f;
        Vector3 offset = transform.position;
        List<RaycastHit> listHit = new List<RaycastHit>();
        // Casts five rays from 1 unit above the position: one at the centre and four at the
        // corners of the half-extents.
        Vector3 v3 = shapeCollider.bounds.size * 0.5f;
        listHit.AddRange(Physics.RaycastAll(offset + Vector3.up * 1, Vector3.down, float.MaxValue, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)); //RayCast偏移
        listHit.AddRange(Physics.RaycastAll(offset + new Vector3(v3.x, 1, v3.z), Vector3.down, float.MaxValue, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)); //RayCast偏移
        listHit.AddRange(Physics.RaycastAll(offset + new Vector3(-v3.x, 1, v3.z), Vector3.down, float.MaxValue, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)); //RayCast偏移
        listHit.AddRange(Physics.RaycastAll(offset + new Vector3(-v3.x, 1, -v3.z), Vector3.down, float.MaxValue, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)); //RayCast偏移
        listHit.AddRange(Physics.RaycastAll(offset + new Vector3(v3.x, 1, -v3.z), Vector3.down, float.MaxValue, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)); //RayCast偏移
        foreach (RaycastHit hit in listHit)
        {
            // Skips this character's own rigid collider and anything not tagged SceneObj, and
            // keeps the highest hit point.
            if (hit.collider != rigidCollider)
            {
                if (hit.transform.tag == "SceneObj")
                {
                    if (hit.point.y > height)
                    {
                        if (Mathf.Abs(hit.normal.y) >= tan)
                        {
                            height = hit.point.y;
                        }
                    }
                }
            }
        }
        lastGroundHeight = height;
        lastGroundState = ground;
        // Grounded when within groundHeight of the highest hit; with a floor at 1.0, y up to 1.05
        // counts.
        ground = transform.position.y <= lastGroundHeight + groundHeight;
    }


    public bool InAirHeight(float height)
    {
        // True when the character stands at least height above the ground level plus groundHeight.
        return transform.position.y >= lastGroundHeight + groundHeight + height;
    }


    /// <summary>
    /// 更新空中状态
    /// </summary>
    public void UpdateAirState()
    {
        _hitState = hitState;

        positionAdd = transform.position - lastPosition;
        if (positionAdd != Vector3.zero)
        {
            // deltaPosition keeps the last non-zero movement, so it survives frames where the
            // character stands still.
            deltaPosition = positionAdd;
        }

        lastPosition = transform.position;

        if (ground)
        {
            int invokeCount = grdEventList.Count;
            // i-- then i++ leaves i at 0, so each pass invokes and removes the first entry until
            // the list is empty, including entries added during a callback.
            for (int i = 0; i < grdEventList.Count; i--, i++)
            {
                grdEventList[i].Invoke(this);
                grdEventList.RemoveAt(i);
            }
            // After jump-landing events fire, the rest of the air logic is skipped unless the
            // character is in a hit.
            if (invokeCount > 0 && !hitState)
            {
                return;
            }
        }

        if (lockAniPlay)
        {
            return;
        }


        if (hasHitAirAni && hitState)
        {
            if (!ground)
            {
                if ((CheckAniName("HitAir") && actionCancel) || !CheckAniName("HitAir"))
                {
                    if (!CheckAniName("HitAir", "airDown", "grd"))
                    {
                        // A sign change or zero in vertical motion switches segments. A previous
                        // step of +0.1 and a current one of -0.05 give a negative product, which
                        // plays airUp to airDown.
                        if (lastPositionAdd.y * positionAdd.y <= 0)
                        {
                            if (positionAdd.y >= 0)
                            {
                                CheckUnAniPlayAndSleep("HitAir", "idle", "airUp");
                            }
                            else if (positionAdd.y < 0)
                            {
                                CheckUnAniPlayAndSleep("HitAir", "airUp", "airDown");
                            }
                        }
                    }
                }
            }

            // Landing from a hit means not grounded on the last check, grounded now and not
            // rising.
            if (!lastGroundState && ground)
            {
                if (positionAdd.y <= 0)
                {
                    lockAniPlay = false;
                    EffectCtl.Create(transform.position, "ParSys/DustSmall");
                    aniPlayer.speed = 1;
                    aniPlayer.speedRate = 1;

                    CheckUnAniPlayAndSleep("HitAir", "airDown", "grd");
                    fLockState = true;

                    F.RemoveAllF(transform, true);
                    aniPlayer.speed = 1;

                    // A pending return-to-normal task from an earlier landing runs at once and is
                    // removed before a new one is scheduled.
                    if (ieConverselyToIdle != null)
                    {
                        ieConverselyToIdle.Execute();
                        GameManager.RemoveTimerTask(ieConverselyToIdle);
                    }


                    //如果是敌人就没有无敌状态

                    if (info.team == 1)
                    {
                        // Nothing blocks all damage in the attack handler, while Pa still takes
                        // damage without knockback. After converselyTime the task sets Nothing for
                        // both teams.
                        specialStatus = SpecialStatus.Nothing;
                    }
                    else
                    {
                        specialStatus = SpecialStatus.Pa;
                    }




                    ieConverselyToIdle = GameManager.AddTask(info.converselyTime, new EventInfo(e =>
                    {
                        aniPlayer.speed = 1;
                        specialStatus = SpecialStatus.Nothing;
                    }), true);
                    if (this != null && isLiving)
                    {
                        // Falling-landing listeners fire and are removed only while the character
                        // is alive and not destroyed.
                        for (int i = 0; i < hitGrdEventList.Count; i--, i++)
                        {
                            hitGrdEventList[i].Invoke(this);
                            hitGrdEventList.RemoveAt(i);
                        }
                    }
                    // When the landing clip ends, team 1 regains Nomal after one more second and
                    // others regain it at once. Flying characters also get gravity back.
                    aniPlayer.AddEvent(new EventInfo((_e) =>
                    {
                        hitState = false;

                        //敌人特殊设定

                        if (info.team == 1)
                        {
                            GameManager.AddTask(1f, new EventInfo(e =>
                            {
                                specialStatus = SpecialStatus.Nomal;
                            }), true);
                        }
                        else
                        {
                            specialStatus = SpecialStatus.Nomal;
                        }

                        ground = false;

                        fLockState = false;

                        if (info.fly)
                        {
                            rigidbody.useGravity = true;
                        }
                        ClearAllFallingGroundEvent();
                    }, "end"));
                }
            }
        }
        else if (hasJumpAni && !CheckAniName("HitAir"))
        {
            bool jumpState = CheckAniName("Jump");
            if (!ground)
            {
                // A jump begins when no Jump clip is playing and the current clip has finished.
                bool beginJumpState = !jumpState && aniPlayer.isEndPlay;
                if (beginJumpState || jumpState || CheckAniName("Move"))
                {
                    if (lastPositionAdd.y * positionAdd.y <= 0 || beginJumpState)
                    {
                        if (positionAdd.y > 0)
                        {
                            CheckUnAniPlayAndSleep("Jump", "beginJump", "jumpUp");
                        }
                        else if (positionAdd.y < 0)
                        {
                            CheckUnAniPlayAndSleep("Jump", "jumpUp", "jumpDown");
                        }
                    }
                }
            }
            else if (lastGroundState == false && !CheckAniName("Jump", "jumpDown"))
            {
                if (positionAdd.y < 0)
                {
                    EffectCtl.Create(transform.position, "ParSys/DustSmall");
                    aniPlayer.PlayWithTag(ModAniName("Jump"), "jumpDown");
                    Game.PlaySound("JumpDown", "wav", transform.position, 0.6f);
                    aniPlayer.speed = 1;
                    aimMove.move = false;
                }
            }
        }
        // Stored for the sign comparison on the next physics step.
        lastPositionAdd = positionAdd;
    }


    public void AddFallingGroundEvent(EventInfo eventInfo)
    {
        // Listeners added here fire once, on the next landing from a hit.
        hitGrdEventList.Add(eventInfo);
    }


    public void AddJumpGroundEvent(EventInfo eventInfo)
    {
        // Listeners added here fire once, on the next physics step where the character is
        // grounded.
        grdEventList.Add(eventInfo);
    }

    public void ClearAllFallingGroundEvent()
    {
        hitGrdEventList.Clear();
    }
    public void ClearAllJumpGroundEvent()
    {
        grdEventList.Clear();
    }
    #endregion

    #region ShortCut
    /// <summary>
    /// 绑定Indicator并播放
    /// </summary>
    /// <param name="effectName"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    public EffectCtl ExecuteEffectEvent(string effectName, float scale = 1)
    {
        // The effect is placed at the indicator's local position and rotation and scaled by the
        // collider width. Facing -1 mirrors the angles, and a negatively scaled parent flips x
        // back.
        EffectCtl effectCtl = EffectCtl.Create(transform, Vector3.zero, effectName);
        effectCtl.BindAniSpeed(aniPlayer, float.MaxValue);
        effectCtl.OrderBind(order);
        effectCtl.transform.localPosition = indicatorTrs.localPosition;
        Vector3 eulerAngles = indicatorTrs.eulerAngles;
        if (faceRate == -1)
        {
            eulerAngles.x = -eulerAngles.x;
            eulerAngles.y = 180 - eulerAngles.y;
        }
        effectCtl.transform.eulerAngles = eulerAngles;
        effectCtl.transform.localScale = indicatorTrs.localScale * this.shapeCollider.bounds.size.x * scale;
        if (effectCtl.transform.parent.lossyScale.x < 0)
        {
            effectCtl.transform.localScale = GameHelp.SetX(effectCtl.transform.localScale, effectCtl.transform.localScale.x * -1);
        }
        return effectCtl;
    }

    public void AddEffectEvent(string tag, string effectName, float scale = 1f)
    {
        aniPlayer.AddEvent(new EventInfo((e) =>
        {
            ExecuteEffectEvent(effectName, scale);
        }, tag));
    }

    /// <summary>
    /// 确认某个动画帧数
    /// </summary>
    /// <param name="aniName"></param>
    /// <param name="frame"></param>
    /// <returns></returns>
    public bool CheckAniOutFrame(string aniName, int frame)
    {
        // True once the named clip's current frame has reached frame.
        return (CheckAniName(aniName) && !(aniPlayer.playFrame < frame));
    }

    /// <summary>
    /// 动画帧检测
    /// </summary>
    /// <param name="aniName"></param>
    /// <param name="beginTag"></param>
    /// <param name="endTag"></param>
    /// <returns></returns>
    public bool CheckAniNameWithFrame(string aniName, string beginTag, string endTag, bool left = false)
    {
        // Empty tags mean the clip start and playMaxFrame. With tags at frames 3 and 6, frame 3
        // passes only with left and frame 6 only without.
        if (CheckAniName(aniName))
        {
            int minFrame = 0;
            int maxFrame = aniPlayer.playMaxFrame;
            if (beginTag != string.Empty)
            {
                minFrame = aniPlayer.GetTagFrame(beginTag);
            }
            if (endTag != string.Empty)
            {
                maxFrame = aniPlayer.GetTagFrame(endTag);
            }
            float frame = aniPlayer.playFrame;
            return (left && frame >= minFrame && frame < maxFrame) || (!left && frame > minFrame && frame <= maxFrame);
        }
        return false;
    }

    /// <summary>
    /// 判断动画项是否为某动画
    /// </summary>
    /// <param name="aniName"></param>
    /// <param name="startTag"></param>
    /// <param name="endTag"></param>
    /// <returns></returns>
    public bool CheckAniName(string aniName, string startTag, string endTag)
    {
        if (CheckAniName(aniName))
        {
            // Also requires both tags of the played segment to match.
            return (startTag == aniPlayer.lastStartTag && endTag == aniPlayer.lastEndTag);
        }
        return false;
    }
    /// <summary>
    /// 判断动画项是否为某动画
    /// </summary>
    /// <param name="aniName"></param>
    /// <param name="startTag"></param>
    /// <returns></returns>
    public bool CheckAniName(string aniName, string startTag)
    {
        if (CheckAniName(aniName))
        {
            return (startTag == aniPlayer.lastStartTag);
        }
        return false;
    }

    /// <summary>
    /// 判断动画项是否为某动画
    /// </summary>
    /// <param name="aniName"></param>
    /// <returns></returns>
    public bool CheckAniName(string aniName)
    {
        // Compares the prefixed name with the clip that is playing now.
        return aniPlayer.preAniName == ModAniName(aniName);
    }

    /// <summary>
    /// 朝向目标单位
    /// </summary>
    /// <param name="aimCharaCtl"></param>
    public void FacingAimChara(CharaCtl aimCharaCtl)
    {
        FacingPosition(aimCharaCtl.transform.position);
    }

    /// <summary>
    /// 非循环动画判定
    /// </summary>
    /// <param name="aniName"></param>
    /// <param name="startTag"></param>
    /// <param name="endTag"></param>
    /// <returns></returns>
    public bool CheckUnAniCirclePlay(string aniName, string startTag, string endTag, float aniSpeed = 1)
    {
        // Replays the segment when it reached its end (full time rate without an end tag,
        // otherwise the exact end-tag frame), when another clip plays, or when the tags differ.
        bool circleState = CheckAniName(aniName);
        bool timeEndState = false;
        if (circleState)
        {
            if (endTag == string.Empty)
            {
                timeEndState = aniPlayer.playTimeRate == 1;
            }
            else
            {
                timeEndState = aniPlayer.playFrame == aniPlayer.GetTagFrame(endTag);
            }
        }

        if (timeEndState || !circleState || startTag != aniPlayer.lastStartTag || endTag != aniPlayer.lastEndTag)
        {
            PlayAniSleepWithTag(ModAniName(aniName), startTag, endTag);
            aniPlayer.speed = aniSpeed;
            return true;
        }
        return false;
    }

    public bool CheckUnAniPlayAndSleep(string aniName, string startTag, string endTag, float aniSpeed = 1)
    {
        // Plays only when the clip or either tag differs, and never restarts a finished segment.
        if (!CheckAniName(aniName, startTag, endTag))
        {
            PlayAniSleepWithTag(ModAniName(aniName), startTag, endTag);
            aniPlayer.speed = aniSpeed;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取朝向角度
    /// </summary>
    /// <param name="lockFace"></param>
    /// <returns></returns>
    public Vector3 GetDirectionBias(bool lockFace = true)
    {
        // Without a controller this reads ai.enemy, so an AI must exist. The result is the flat
        // direction to the enemy, or a random horizontal one.
        if (controler == null)
        {
            //如果是AI的话
            if (ai.enemy != null)
            {
                return GetLocalDeltaVector(ai.enemy).normalized;
            }
            return GameHelp.SetY(GameHelp.GetFullAngleNormalizedV3(), 0);
        }
        Vector3 v3 = Vector3.zero;
        // Left sets faceRate 1 and x -1, matching FacingPosition, where a target on the right
        // gives -1. Diagonals such as (1,0,1) are not normalized here.
        if (controler.Key(KeyEnum.Left))
        {
            if (!lockFace)
            {
                faceRate = 1;
            }
            v3.x = -1;
        }
        else if (controler.Key(KeyEnum.Right))
        {
            if (!lockFace)
            {
                faceRate = -1;
            }
            v3.x = +1;
        }
        if (controler.Key(KeyEnum.Up))
        {
            v3.z = +1;
        }
        else if (controler.Key(KeyEnum.Down))
        {
            v3.z = -1;
        }
        return v3;
    }

    #endregion

    public SceneObjCtl lastSceneObjCtl { get; set; }

    public MsgFrameCtl lastMsgFrameCtl { get; set; }

    #region Update
    public void FixedUpdate()
    {

        if (netAimState)
        {
            // Each step lerps by the timer's rate until the timer is ready, then snaps exactly
            // onto the target.
            transform.position = Vector3.Lerp(transform.position, aimNetPosition, aimPositionCdTimer.rate);
            aimPositionCdTimer.Renew();
            if (aimPositionCdTimer.canUse)
            {
                netAimState = false;
                aimPositionCdTimer.Use();
                transform.position = aimNetPosition;
            }
        }

        // Ground must be updated first: UpdateAirState reads ground and lastGroundState.
        UpdateGroundDistance();

        UpdateAirState();

        UpdateEquip();


        //坠落检测
        if (transform.position.y <= -5)
        {
            // Falling below y -5 costs 80 hp and respawns the character at (0,2,0).
            info.hp -= 80;
            transform.position = new Vector3(0, 2, 0);
        }
    }

    [NetEvent]
    void NetDeathEventInvoke(ArgsInfo info)
    {
        // The seed is applied first, so the random draws in deathEvent, such as coin counts,
        // follow the sent value.
        GameHelp.SetRanSeed(info.Next<int>());
        deathEvent.Invoke();
    }

    /// <summary>
    /// Shared by every character as the tolerance above ground that still counts as grounded.
    /// </summary>
    public static float groundHeight = 0.0500f;


    public void Update()
    {
        // The local player's action index resets once the playing clip ends.
        if (controler != null && playerID == GameManager.myPlayerID && actionIndex != 0 && aniPlayer.isEndPlay)
        {
            actionIndex = 0;
        }
        // The AI thinks only when it is not restricted to moving, not action-locked and the
        // backpack is closed.
        if (ai != null && !justCanMove && !actionLock)
        {
            if (backpackCtl == null || backpackCtl != null && !backpackCtl.openState)
            {
                ai.CallUpdate();
            }
        }

        // Summons that are destroyed, dead or now on another team are dropped; i-- keeps the scan
        // in step.
        for (int i = 0; i < summonlist.Count; i++)
        {
            var cctl = summonlist[i];
            if (cctl == null || !cctl.isLiving || cctl.info.team != this.info.team)
            {
                summonlist.RemoveAt(i);
                i--;
            }
        }


        // Stamina regenerates only after the cooldown timer is ready, and any drop restarts the
        // timer. The rate is 100 × spRevSpeed per second, so 0.2 gives 20 per second.
        this.spCDTimer.Renew();
        if (spCDTimer.canUse)
        {
            if (info.sp < info.maxSp)
            {
                info.sp += Game.RealDeltaTime(true) * 100 * info.spRevSpeed;
            }
        }
        if (info.sp < lastSp)
        {
            spCDTimer.Use();
        }
        lastSp = info.sp;
        if (info.sp > info.maxSp)
        {
            info.sp = info.maxSp;
        }

        // After NetDestroy has run, nothing below runs.
        if (inDestroyState)
        {
            return;
        }

        if (isServer||isStandaloneMode)
        {
            //血量检测
            if (isLiving && (int)info.hp <= 0)
            {
                info.hp = 0;
                isLiving = false;

                // Boss deaths slow time and focus the camera. After one second the death event
                // runs, the camera bindings return and the music stops, then changes three seconds
                // later.
                if (aiStartTag.Contains("Enemy_Boss"))
                {
                    GameManager.instance.SetWorldTimeScale(1f, null, 0.5f, 0.01f);
                    var lastBindList = new List<Transform>(GameManager.instance.cameraLockCtl.bindList);
                    GameManager.instance.cameraLockCtl.bindList.Clear();
                    GameManager.instance.cameraLockCtl.AddBind(transform);
                    GameManager.instance.cameraLockCtl.Zoom(1.5f, 0.5f, 2);
                    GameManager.AddTask(1, new EventInfo((_e) =>
                    {
                        Invoke(new NetMethod(NetDeathEventInvoke), GameHelp.timeRanSeed);

                        GameManager.instance.cameraLockCtl.bindList = _e.GetParams<List<Transform>>(0);
                        Game.SwapBGM("");
                        GameManager.AddTask(3, new EventInfo(e =>
                         {
                             Game.SwapBGM("1", "mp3", 0.2f, true);
                         }));

                    }, "", lastBindList), true);
                }
                else
                {
                    Invoke(new NetMethod(NetDeathEventInvoke), GameHelp.timeRanSeed);
                }
            }
        }
        // Reaching Idle clears any hit, lock or status left over from earlier.
        if (CheckAniName("Idle"))
        {
            specialStatus = SpecialStatus.Nomal;
            fLockState = false;
            hitState = false;
        }

        // Flying characters turn gravity off while AimMove is driving them.
        if (aimMove.move && info.fly)
        {
            rigidbody.useGravity = false;
        }

        // Hits, control effects and locks halt movement and skip all input for this frame.
        if (hitState || inControlState || lockAniPlay || actionLock)
        {
            aimMove.move = false;
            return;
        }

        if (controler != null)
        {
            if (dpCtlEnable && !backpackCtl.openState)
            {
                //处理移动逻辑先
                Vector3 v3 = GetDirectionBias(faceLock);
                // The target is re-aimed one unit ahead every frame. FastAim keeps the AimMove
                // events, so the character follows held input smoothly.
                if (v3 != Vector3.zero)
                {
                    aimMove.v = info.movSpeed;
                    aimMove.FastAim(transform.position + v3.normalized);
                }
                else
                {
                    aimMove.move = false;
                }
            }
            else if (backpackCtl.openState)
            {
                // With the backpack open, left and right switch items, and up and down both toggle
                // the view.
                if (controler.KeyDownOnce(KeyEnum.Left))
                {
                    backpackCtl.SwapLeft();
                }
                else if (controler.KeyDownOnce(KeyEnum.Right))
                {
                    backpackCtl.SwapRight();
                }
                else if (controler.KeyDownOnce(KeyEnum.Up))
                {
                    backpackCtl.SwapViewState();
                }
                else if (controler.KeyDownOnce(KeyEnum.Down))
                {
                    backpackCtl.SwapViewState();
                }
            }
        }

        if (ground && dpCtlEnable)
        {
            if (aimMove.move)
            {
                aimMove.v = info.movSpeed;
                if (CheckAniName("Move"))
                {
                    // Walking animation speed is derived from the move speed.
                    aniPlayer.speed = GameHelp.ValueLimitFurmula(aimMove.v * 0.05f, 0.5f, 1, 1) * 3 + 0.1f;
                }
                if (aniPlayer.isEndPlay || aniPlayer.preAniName.Contains("Idle"))
                {
                    aniPlayer.Play(ModAniName("Move"));
                }
            }
            else
            {
                if (aniPlayer.isEndPlay || CheckAniName("Move"))
                {
                    UnSamePlay("Idle");
                    aniPlayer.speed = 1;
                }
            }
        }

        //处理道具为
        if (controler != null && controler.KeyDownOnce(KeyEnum.Use) && !interactiveState)
        {
            // Using an item returns at once, so the backpack toggle below is skipped on that
            // frame.
            if (backpackCtl.itemList.Count > 0)
            {
                UseItem(0);
            }
            return;
        }

        //处理快捷功能部分
        if (controler != null && controler.KeyDownOnce(KeyEnum.Backpack))
        {
            backpackCtl.openState = !backpackCtl.openState;
        }
    }

    public bool interactiveState
    {
        get
        {
            // Compares exact names without the model prefix.
            return aniPlayer.preAniName == "Throw" || aniPlayer.preAniName == "Drinking" || aniPlayer.preAniName == "Use" || aniPlayer.preAniName == "PickUp";
        }
    }

    [NetEvent]
    void NetRenewPlayerAimMove(ArgsInfo info)
    {
        // The local player ignores echoes of its own movement.
        if (playerID == GameManager.myPlayerID)
            return;
        Vector3 position = info.Next<Vector3>();
        aimNetPosition = position;
        netAimState = true;
        aimPositionCdTimer.Use();
    }


    #endregion

    /// <summary>
    /// 朝向某个坐标,左右朝向
    /// </summary>
    /// <param name="position"></param>
    public void FacingPosition(Vector3 position)
    {
        // A locked facing is never changed; a target on the right gives faceRate -1.
        if (faceLock)
        {
            return;
        }
        if (position.x > transform.position.x)
        {
            faceRate = -1;
        }
        else
        {
            faceRate = 1;
        }
    }

    float dieAlpha = 1;

    public bool deathShaderChange = true;

    public void OnDeathUpdate()
    {

        if (CheckAniName("Death"))
        {
            if (deathShaderChange)
            {
                // The first frame of Death only starts the fade. Later frames lower alpha by 5 per
                // second, about 0.2 s in total, and then request destruction.
                if (!dieAlphaState)
                {
                    dieAlphaState = true;
                    dieAlpha = 1;
                }
                else
                {
                    foreach (SpriteRenderer sRender in rendererList)
                    {
                        if (sRender != null)
                            sRender.color = GameHelp.SetAlpha(sRender.color, dieAlpha);
                    }
                    if (dieAlpha > 0)
                    {
                        //渐变消失
                        dieAlpha -= Game.RealDeltaTime(true) * 5;
                    }
                    else
                    {
                        Invoke(new NetMethod(NetDestroy));

                    }
                }
            }
            else
            {
                Invoke(new NetMethod(NetDestroy));

            }
        }
    }


    [NetEvent]
    void NetDestroy(ArgsInfo info)
    {
        Destroy(gameObject);
        // The flag makes Update return early for any frames before destruction takes effect.
        inDestroyState = true;
    }


    /// <summary>
    /// 判断xx
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    public bool IsState(string stateName)
    {
        return aniPlayer.preAniName == stateName;
    }

    protected override void OnDestroy()
    {
        // Removes the UI bar, team entry and transform lookup, and tells the AI to end and
        // recover.
        base.OnDestroy();
        if (uiBindCtl != null)
        {
            Destroy(uiBindCtl.gameObject);
        }
        teamManagerCtl.Remove(this);
        CharaCtl.trsKeyCharaCtlDic.Remove(transform);
        if (ai != null)
        {
            ai.CallEnd();
            ai.Recovery();
        }
    }

    public int WeponKey()
    {
        // When several keys are held, A wins over B and B over C; -1 means none.
        if (controler.Key(KeyEnum.AttackA))
        {
            return 0;
        }
        if (controler.Key(KeyEnum.AttackB))
        {
            return 1;
        }
        if (controler.Key(KeyEnum.AttackC))
        {
            return 2;
        }
        return -1;
    }

    public KeyEnum WpIndexToKeyEnum(int index)
    {
        // Maps the indices 0 to 2 used by the key methods back to keys, and any other index to
        // None.
        if (index == 0)
        {
            return KeyEnum.AttackA;
        }
        if (index == 1)
        {
            return KeyEnum.AttackB;
        }
        if (index == 2)
        {
            return KeyEnum.AttackC;
        }
        return KeyEnum.None;
    }

    public int WeponKeyDown()
    {
        if (controler.KeyDown(KeyEnum.AttackA))
        {
            return 0;
        }
        if (controler.KeyDown(KeyEnum.AttackB))
        {
            return 1;
        }
        if (controler.KeyDown(KeyEnum.AttackC))
        {
            return 2;
        }
        return -1;
    }


    public int WeponKeyDownOnce()
    {
        if (controler.KeyDownOnce(KeyEnum.AttackA))
        {
            return 0;
        }
        if (controler.KeyDownOnce(KeyEnum.AttackB))
        {
            return 1;
        }
        if (controler.KeyDownOnce(KeyEnum.AttackC))
        {
            return 2;
        }
        return -1;
    }

    public int EquipDownOnce()
    {
        // Same priority as the attack keys, with Shield mapped to 3.
        if (controler.KeyDownOnce(KeyEnum.AttackA))
        {
            return 0;
        }
        if (controler.KeyDownOnce(KeyEnum.AttackB))
        {
            return 1;
        }
        if (controler.KeyDownOnce(KeyEnum.AttackC))
        {
            return 2;
        }
        if (controler.KeyDownOnce(KeyEnum.Shield))
        {
            return 3;
        }
        return -1;
    }


    public void CameraZoom(float zoom, float time = float.MaxValue)
    {

    }


    #region Animation



    public void AniEnter(AnimatorStateInfo stateInfo)
    {

    }

    public void AniExit(AnimatorStateInfo stateInfo)
    {

    }
    #endregion




    #region UI

    public CharaInfoUICtl uiBindCtl { get; set; }


    public static CharaCtl Create(BattlePanelCtl battleCtl, int team, string name)
    {
        // Builds the prefab by name, sets the team and name on both the info and the object, then
        // parents it under the game root.
        CharaCtl charaCtl = Game.Instantiate<CharaCtl>(Game.CObj(name));
        charaCtl.info.team = team;
        charaCtl.info.name = name;
        charaCtl.name = name;
        GameManager.SetObjParent(charaCtl.transform);
        return charaCtl;
    }

    #endregion

    #region 回调函数
    #region Go
    void GoneEvent(EventInfo e)
    {
        if (this == null)
        {
            return;
        }
        // Alpha is kept in the event's local storage from 1 and drops by 0.1 × speed per call, so
        // speed 1 ends after 10 calls. The CircleEventCtl from invoke parameter 0 is then
        // destroyed.
        float speed = e.GetParams<float>(0);
        e.SetDefaultLocal("alpha", 1f);
        float alpha = e.GetLocal<float>("alpha");

        alpha -= 0.1f * speed;
        shadowCtl.render.color = Color.Lerp(shadowCtl.render.color, GameHelp.SetAlpha(shadowCtl.render.color, 0), alpha);

        foreach (var parts in partsList)
        {
            parts.render.color = Color.Lerp(parts.render.color, GameHelp.SetAlpha(parts.render.color, 0), alpha);
        }
        if (alpha <= 0)
        {
            goneState = true;
            CircleEventCtl circleEventCtl = e.GetInvokeParams<CircleEventCtl>(0);
            lastGoneCtl = null;
            Destroy(circleEventCtl);
        }
        e.SetLocal("alpha", alpha);
    }

    void ShowEvent(EventInfo e)
    {
        if (this == null)
        {
            return;
        }
        // Mirror of GoneEvent: alpha rises from 0, and at 1 the shadow's alpha lock is released
        // and the driver is destroyed.
        float speed = e.GetParams<float>(0);
        e.SetDefaultLocal("alpha", 0f);
        float alpha = e.GetLocal<float>("alpha");

        alpha += 0.1f * speed;
        shadowCtl.render.color = Color.Lerp(shadowCtl.render.color, GameHelp.SetAlpha(shadowCtl.render.color, 1), alpha);

        foreach (var parts in partsList)
        {
            parts.render.color = Color.Lerp(parts.render.color, GameHelp.SetAlpha(parts.render.color, 1), alpha);
        }
        if (alpha >= 1)
        {
            CircleEventCtl circleEventCtl = e.GetInvokeParams<CircleEventCtl>(0);
            shadowCtl.alphaLock = false;
            Destroy(circleEventCtl);
        }
        e.SetLocal("alpha", alpha);
    }
    #endregion
    #endregion


    /// <summary>
    /// Cleared when a fade-out finishes.
    /// </summary>
    CircleEventCtl lastGoneCtl;


    public Dictionary<string, float> aiParamDic = new Dictionary<string, float>();

    public List<string> weponModList = new List<string>();

}
