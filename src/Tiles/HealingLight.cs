using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// Represents a healing light
    /// </summary>
    public class HealingLight : BrightnessObject
    {
        /// <summary>
        /// How many seconds the light will remain active.
        /// </summary>
        public const int HEALING_SECONDS = 5;

        /// <summary>
        /// How much the light will heal per second.
        /// </summary>
        public const int HEAL_PER_SECOND = 3;

        /// <summary>
        /// Stores the player who created this light.
        /// </summary>
        private Player creator;

        /// <summary>
        /// Determines wether the light should fade.
        /// </summary>
        private bool fade;
        /// <summary>
        /// For timing purpose
        /// </summary>
        private int time;
        /// <summary>
        /// The timer which will set "fade" to true when it is done.
        /// </summary>
        private Timer fadeTimer;

        /// <summary>
        /// The player who created this light.
        /// </summary>
        public Player Creator
        {
            get { return creator; }
            private set { creator = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scene">The scene to which this light belongs to.</param>
        /// <param name="position">The position of this light.</param>
        /// <param name="creator">The player who created this light.</param>
        public HealingLight(BattleScene scene, Vector2 position, Player creator)
            : base(scene, position)
        {
            Creator = creator;
            Sprite = SpriteLibrary.Get("HealingLight");
            fadeTimer = new Timer(this, this);
            // The timer counts frames, so this is HEALING_SECONDS worth of updates.
            fadeTimer.Start(HEALING_SECONDS * GameEngine.FRAME_RATE);
            // Starts invisible and fades in by 0.025 per update, up to 0.35.
            Alpha = 0f;
        }

        /// <summary>
        /// Updates the healing light
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of Update.</param>
        public override void Update(GameTime gameTime)
        {
            time++;
            // Pulses between 1.15 and 1.85 around a base scale of 1.5.
            Scale = new Vector2(1.5f + (float)Math.Cos(time * 0.075f) * 0.35f);
            if (!Creator.IsDestroyed)
            {
                // Hovers 50 units above the creator. Once the creator is destroyed it stays where
                // it last was.
                Position = Creator.Position - new Vector2(0, 50);
            }

            // Fades out when the timer ends or the creator dies. From 0.35 this takes 14 updates
            // before Destroy.
            if (fade || Creator.IsDestroyed)
            {
                Alpha -= 0.025f;
                if (Alpha <= 0)
                {
                    Destroy();
                }
            }
            else if (Alpha < 0.35f)
            {
                Alpha += 0.025f;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Called when a timer is done.
        /// </summary>
        /// <param name="timer">The timer which is done.</param>
        public override void OnTimerSignal(Timer timer)
        {
            if (timer == fadeTimer)
            {
                fade = true;
            }

            base.OnTimerSignal(timer);
        }

        /// <summary>
        /// Called when the player collides with the healing light.
        /// </summary>
        /// <param name="player">The player who collides with the healing light.</param>
        public void Collide(Player player)
        {
            // Heals only on updates where time is a multiple of FRAME_RATE, so a player standing
            // in the light gains HEAL_PER_SECOND about once a second. No healing happens while it
            // fades, which allows at most about 15 points per light.
            if (time % GameEngine.FRAME_RATE == 0 && !fade)
            {
                player.Heal(HEAL_PER_SECOND);
                player.LifeBarAlpha = 2f;
            }
        }
    }
}
