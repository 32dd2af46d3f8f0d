using UnityEngine;

namespace Mivalix
{
    /// <summary>
    /// Player levels from experience points: every level takes the same 500 XP, so 0 to 499 XP is
    /// level 1, 500 to 999 is level 2, and so on (a kill gives 50 XP).
    /// </summary>
    public static class Experience
    {
        public const int XP_PER_LEVEL = 500;

        public static int XPToLevel(int xp)
        {
            return Mathf.Max(0, xp) / XP_PER_LEVEL + 1;
        }

        /// <summary>
        /// Progress within the current level, from 0 up to (not including) 1.
        /// </summary>
        public static float CurrentXPLevelUpRatio(int xp)
        {
            return (Mathf.Max(0, xp) % XP_PER_LEVEL) / (float)XP_PER_LEVEL;
        }

        /// <summary>
        /// The damage multiplier of the player's level, read from the weapons' damage curve.
        /// </summary>
        public static float GetXPDamageMultiplier(AnimationCurve curve, int xp)
        {
            return curve.Evaluate(XPToLevel(xp));
        }
    }
}
