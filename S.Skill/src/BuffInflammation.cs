/*
 * Inflammation buff. A rotating magma effect circles the character, which gains an AI level; the
 * buff is marked as a gain. Every three seconds it drops a magma droplet, and anyone on another
 * team that the droplet touches receives a three-second, level 1 Burning buff. On death the
 * circling sprite is frozen in world space and gathers power for 1.2 s. It then explodes over a
 * 1.5 radius, damaging and launching every character whose team differs from the dead character's.
 */
using UnityEngine;

namespace S.Skill
{
    public class BuffInflammation : BuffBase
    {
        private DisassimilationEffectCtl effectCtl;
        private float changeTime;
        private CDTimer cdTimer = new CDTimer(3);

        protected override void OnStart()
        {
            effectCtl = DisassimilationEffectCtl.Create("Inflammation", buffCtl.transform, chara.shapeCollider.transform.lossyScale.x);
            effectCtl.transform.localPosition = new Vector3(0, chara.shapeCollider.transform.localScale.y * 0.5f, 0);
            effectCtl.transform.localEulerAngles = Vector3.up * (float)GameHelp.Random(0, 360);
            buffCtl.gain = true;
            chara.ai.aiLevel++;
        }
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }

        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            // The sprite's world position is read first, so it can be kept after the effect moves
            // under the scene root, its rotation component is removed and the sprite's offset is
            // folded into the parent's position.
            Vector3 pos = effectCtl.spriteRender.transform.position;
            GameHelp.SetAbsParent(effectCtl.transform, GameManager.objRoot);
            GameObject.Destroy(effectCtl.transform.GetComponent<AnimaRotation>());
            effectCtl.spriteRender.transform.localPosition = Vector3.zero;
            effectCtl.transform.position = pos;

            // The team is copied into a local so that the delayed callbacks compare against the
            // value it had at death.
            int team = chara.info.team;
            Game.PlaySound("Aggregate", "wav", this.effectCtl.spriteRender.transform.position, 0.5f, 1.3f);
            EffectCtl ctl = EffectCtl.Create(effectCtl.spriteRender.transform.position, "ParSys/PowerAggregate");
            ctl.OrderBind(chara.order);
            GameManager.AddTask(1.2f, new EventInfo(new GeneralEvent(e =>
            {
                EffectCtl ctll = EffectCtl.Create(ctl.transform.position, "ParSys/Bomb");
                GameObject.Destroy(ctl.gameObject);
                GameObject.Destroy(effectCtl.gameObject);
                Game.PlaySound("Bomb", "wav", ctll.transform.position, 1, 1);
                ColliderCtl.Create(ctll.transform.position, 1.5f,
                    new EventInfo(new GeneralEvent(_e =>
                    {
                        // Invoke parameter 3 is the character that was touched and parameter 0 is
                        // the hit position. Only characters on other teams take the 50 damage.
                        CharaCtl c = _e.GetInvokeParams<CharaCtl>(3);
                        Vector3 position = _e.GetInvokeParams<Vector3>(0);
                        if (c.info.team != team)
                        {
                            c.CreateDamageNumCtl(position, 50, 1, "Burn");
                            c.info.hp -= 50;
                            // Knockback points away from the blast, is forced upward and scaled to
                            // 15, with a vertical floor of 3. For example, a purely horizontal
                            // direction (1,0,0) becomes (15,0,0) and is then raised to (15,3,0).
                            Vector3 pos1 = (c.transform.position - position).normalized;
                            pos1.y = Mathf.Abs(pos1.y);
                            pos1 *= 15;
                            if (pos1.y < 3)
                            {
                                pos1.y = 3;
                            }
                            c.CreateNewF(pos1, 0.8f, false, true);
                            c.PlayHitAir(null);
                            c.aimMove.move = false;
                            c.hitState = true;
                            EffectCtl breakCtl = EffectCtl.Create(c.transform.position, "FireBreak");
                            breakCtl.OrderBind(c.order);
                        }
                    })));
            })));
        }

        protected override void OnUpdate()
        {
            cdTimer.Renew();
            if (cdTimer.canUse)
            {
                // Droplet size follows character width. For example, width 1 gives (0.5+0.5)*0.65
                // = 0.65.
                DropletCtl.Create("Magma", effectCtl.spriteRender.transform.position, (chara.rigidCollider.bounds.size.x * 0.5f + 0.5f) * 0.65f, new EventInfo(new GeneralEvent(e =>
                    {
                        CharaCtl c = e.GetInvokeParams<CharaCtl>(3);
                        // This checks the owner's current team at the moment of each hit, not a
                        // captured value.
                        if (c.info.team != chara.info.team)
                        {
                            BuffCtl.Create(c, "Burning", 1, 3);
                        }
                    })));
                cdTimer.Use();
            }
        }
    }
}
