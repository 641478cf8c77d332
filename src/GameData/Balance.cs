namespace TheDefender2.GameData
{
    public class Balance
    {
        //Start money percent varies through waves. At wave 0 it's INITIAL_START_MONEY_PERCENT. At wave 10 it's INITIAL_START_MONEY_PERCENT - START_MONEY_PERCENT_DECREASE_PER_TENTH_WAVE. At wave 20,
        //it's INITIAL_START_MONEY_PERCENT - START_MONEY_PERCENT_DECREASE_PER_TENTH_WAVE * 2 and so on.

        public readonly static float[] ENEMY_DAMAGE_PERCENT = { 1f, 1.2f, 1.3f, 1.4f };
        public readonly static float[] ENEMY_LIFE_PERCENT = { 1f, 1.7f, 2.2f, 2.5f };

        public readonly static float BOSS_EXTRA_PERCENT_DAMAGE_PER_PLAYER = 0.15f;
        public readonly static float BOSS_EXTRA_PERCENT_LIFE_PER_PLAYER = 0.1f;

        /// <summary>
        /// Multiplies enemy health and damage; the difficulty menu shows these as 125 % and 150 %.
        /// </summary>
        public const float DIFFICULT_MULTIPLIER_HARD = 1.25f;
        public const float DIFFICULT_MULTIPLIER_IMPOSSIBLE = 1.5f;

        public const float INITIAL_START_MONEY_PERCENT = 0.85f;
        /// <summary>
        /// Zero turns off the per-tenth-wave decrease, so start money stays at 85 % on every wave.
        /// </summary>
        public const float START_MONEY_PERCENT_DECREASE_PER_TENTH_WAVE = 0f;

        public const int INITIAL_SURVIVAL_BONUS = 500;
        /// <summary>
        /// Zero keeps the survival bonus at 500 on every wave.
        /// </summary>
        public const int SURVIVAL_BONUS_INCREASE_PER_TENTH_WAVE = 0;
    }
}
