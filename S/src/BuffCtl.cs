/*
 * Holds one timed, levelled buff on a character. Create either stacks onto the character's
 * existing buff of that name or builds a new one from the BuffBase prefab, wrapping a script type
 * named "Buff" plus the buff name. Update forwards CallUpdate each frame and counts lifeTime down,
 * and OnDestroy calls CallEnd and removes the buff from its character.
 */
using UnityEngine;

//BUFF容器类
public class BuffCtl : MonoBehaviour {

    public static int maxLevel = 5;

    public BuffBase buffBase { get; set; }//Buff基础类，最重要的类
    public int level { get; set; }//Buff当前等级
    public float lifeTime { get; set; }//当前BUFF还剩下的生存时间
    public bool gain { get; set; }//是否是增益(不会被保留救赎世界诅咒等技能削弱)
    public bool lockLevel { get; set; }//是否禁止手动的升级(一般是通过脚本方法)

    public string buffName { get; set; }

    public bool isMaxLevel {
        get {
            return level == maxLevel;
        }
    }

    void Update() {
        if(buffBase == null) {
            return;
        }

        buffBase.CallUpdate();
        // float.MaxValue marks a buff that never expires; otherwise it is destroyed on the first
        // frame lifeTime is no longer positive.
        if (lifeTime != float.MaxValue) {
            if (lifeTime > 0f) {
                lifeTime -= Game.RealDeltaTime(true);
            } else {
                Destroy(gameObject);
            }
        }
    }

    //当销毁当前BUFF时(在生存时间小于0的时候会自动销毁，也可以通过删除物件的方式执行)
    void OnDestroy() {
        buffBase.CallEnd();
        if(buffBase.chara != null)
            buffBase.chara.RemoveBuff(buffName);
    }


    //生产BUFF类
    public static BuffCtl Create(CharaCtl charaCtl, string buffName,int level,float lifeTime = 5f) {

        // Returns null for a missing or dead character, and when the special status is Nothing.
        if(charaCtl == null || !charaCtl.isLiving || charaCtl.specialStatus == CharaCtl.SpecialStatus.Nothing) {
            return null;
        }

        BuffCtl builded = charaCtl.GetBuff(buffName);

        if (builded != null) {
            if (builded.lockLevel == false) {
                int newLevel = builded.level + level;
                if (newLevel > maxLevel)
                    newLevel = maxLevel;
                
                int oldLevel = builded.level;
                builded.level = newLevel;
                if (builded.gain == false) {
                    lifeTime *= charaCtl.info.ctlRate;
                }
                // The remaining time becomes a level-weighted average: level 2 with 4 s left plus
                // one level at 5 s gives (2*4 + 1*5) / 3 ≈ 4.33 s. A locked level leaves the buff
                // unchanged but still returns it.
                builded.lifeTime = (oldLevel * builded.lifeTime + level * lifeTime) / newLevel;

                if(builded.buffBase != null) {
                    builded.buffBase.CallChangeLevel();
                }
            }

            return builded;
        } else {
            BuffCtl buffCtl = Game.Instantiate<BuffCtl>(Game.SObj("BuffBase"));
            buffCtl.buffBase = new BuffBase(charaCtl, "S.Skill", "Buff" + buffName);
            buffCtl.buffBase.buffCtl = buffCtl;
            buffCtl.lifeTime = lifeTime;
            buffCtl.level = level;
            buffCtl.buffBase.CallStart();
            buffCtl.buffName = buffName;
            GameHelp.SetAbsParent(buffCtl.transform, charaCtl.transform);
            
            if (buffCtl.gain == false) {
                buffCtl.lifeTime *= charaCtl.info.ctlRate;
            }

            charaCtl.AddBuff(buffCtl);
            return buffCtl;
        }
    }
}
