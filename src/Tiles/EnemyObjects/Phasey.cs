/*
 * Defines an enemy that turns half transparent, invulnerable and immune to pushback when hit, as
 * long as phasePower is above zero. Each hit restarts a short stopPhaseTimer. While phased,
 * UpdateBegin drains one point of phasePower per update and stops movement once alpha falls to
 * 0.75 or below. When the timer fires, the enemy turns solid again. Once phasePower is used up,
 * hits fall through to normal damage.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Phasey : Enemy
    {
        public Phasey(BattleScene scene, Vector2 position) : base(scene, position, Enemies.Phasey)
        {
            Sprite = SpriteLibrary.Get("Enemies/Phasey");

            Life = 75;
            MoveSpeed = 8;
            Damage = 5;
            CooldownTime = 30;
            Weight = 100;
            FrameSpeed = 0.15f;

            stopPhaseTimer = new Timer(this, this);
        }

        private Timer stopPhaseTimer;
        private float phaseAlpha = 1f;
        private float phasePower = 80f;

        public override void TakeDamage(float damage)
        {
            if (phasePower > 0)
            {
                Invulnerable = true;
                PushbackPossible = false;

                stopPhaseTimer.Start(10);

                // The sound plays only when a phase begins, not on every hit that extends it.
                if (phaseAlpha == 1f)
                    AudioPlayer.PlaySound("Phase", this);

                phaseAlpha = 0.5f;
            }
            else
                base.TakeDamage(damage);
        }

        public override void UpdateBegin(GameTime gameTime)
        {
            if (Alpha != phaseAlpha)
                Alpha = HelpFunctions.PointVariableTowardsVariable(Alpha, phaseAlpha, 0.1f);

            // Starting at 80, phasePower lasts 80 phased updates in total, spread over any number
            // of hits.
            if (phaseAlpha < 1f)
                phasePower -= 1;

            Move = Alpha > 0.75;

            base.UpdateBegin(gameTime);
        }


        public override void OnTimerSignal(Timer timer)
        {
            if (timer == stopPhaseTimer)
            {
                phaseAlpha = 1f;
                Invulnerable = false;
                PushbackPossible = true;
            }

            base.OnTimerSignal(timer);
        }
    }
}
