/*
 * Slow. It reduces move speed by 18 % of base speed per level, applying only the change since the
 * last recorded level. OnEnd sets the level to 0, so the same step restores the speed.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffSlow : BuffBase 
	{
        protected override void OnStart()
        {
            OnChangeLevel();
            F.RemoveAllF(chara.transform);
        }
        private EffectCtl effectCtl;

        private bool lastInControlState;
        private bool lastLockAniPlay;
        private float lastAniPlayerSpeed;

        private int lastLevel;
        private void ChangeValue()
        {
            // Example: going from level 1 to 3 gives v = 2, a further drop of 0.36 of base speed.
            // At the end v = -3, which adds back 0.54.
            int v = buffCtl.level - lastLevel;
            chara.info.movSpeedAdd -= chara.info.baseMovSpeed * (v * 0.18f);
            lastLevel = buffCtl.level;
        }
        protected override void OnChangeLevel()
        {
            ChangeValue();
        }
        protected override void OnEnd()
        {
            buffCtl.level = 0;
            ChangeValue();
        }
	}
}
