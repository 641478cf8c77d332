/*
 * Marks where a player died: the stone falls under gravity, lands with a sound and a screen shake
 * scaled by impact speed, and lets another player revive the dead one. Collide records the
 * touching player and restarts a timer; when it fires that player is forgotten, so the prompt
 * lasts only while contact keeps renewing it. After the cooldown, pressing down moves half the
 * reviver's life to the dead player and removes the stone.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Tombstone : BrightnessObject
    {
        private Player deadOne;
        public Player DeadOne
        {
            get { return deadOne; }
            private set { deadOne = value; }
        }
        private bool showInfo = false;
        private float infoAlpha = 0;
        private string text = "";
        /// <summary>
        /// Counted down once per UpdateEnd; the prompt divides by 30, so 900 reads as 30 seconds.
        /// </summary>
        private int cooldown = 900;
        private Player active;
        private Timer leftStoneTimer;
        private Sprite helpBackground;
        private SpriteFont helpFont;

        public Tombstone(BattleScene scene, Vector2 position, Player deadOne)
            : base(scene, position)
        {
            helpBackground = SpriteLibrary.Get("HelpBackground");
            helpFont = Game.Content.Load<SpriteFont>("Fonts/Resurrect");
            DeadOne = deadOne;
            Sprite = SpriteLibrary.Get("Tombstone");

            DepthValue = 175;
            TransparentOnFreeze = false;
            Gravity = 0.5f;

            leftStoneTimer = new Timer(this, this);
        }

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == leftStoneTimer)
            {
                active = null;
                showInfo = false;
            }
            base.OnTimerSignal(timer);
        }

        public override void UpdateEnd(GameTime gameTime)
        {
            if (cooldown > 0)
            {
                cooldown--;
            }
            if (showInfo && infoAlpha < 1)
            {
                // Steps of 0.05 take 20 updates to fade fully.
                infoAlpha += 0.05f;
            }
            else if (!showInfo && infoAlpha > 0)
            {
                infoAlpha -= 0.05f;
            }
            // Capping fall speed at 50 keeps the landing sound argument between 0.75 and 1 and
            // bounds the shake.
            if (SpeedVector.Y > 50)
            {
                SpeedVector = new Vector2(SpeedVector.X, 50);
            }
            // Zeroing Gravity makes this branch run once; afterwards the else branch runs every
            // update.
            if (Position.Y >= BattleScene.GROUND_LEVEL && Gravity != 0)
            {
                Gravity = 0;
                base.AudioPlayer.PlaySound("Dong", this, 0.75f + (Math.Abs(SpeedVector.Y) / 50 * 0.25f));
                BattleScene.Shake += Math.Abs(SpeedVector.Y);
                Speed = 0;
                // Lifts the stone one unit at a time until it no longer reports being on the
                // ground.
                while (CheckOnGround())
                    Position -= new Vector2(0, 1);
            }
            else
            {
                Position = new Vector2(Math.Min(Math.Max(Position.X, 25), Scene.Width - 25), Position.Y);
            }
            if (active != null && cooldown <= 0 && GameEngine.Input.Get(Input.Down, InputState.Pressed, active.Index))
            {
                active.SpeedVector = new Vector2(active.SpeedVector.X, 0);
                // Both halves use the reviver's life before damage, since Heal runs before
                // TakeDamage.
                DeadOne.Heal(active.Life / 2);
                DeadOne.Position = Position;
                DeadOne.Enabled = true;
                DeadOne.Visible = true;
                DeadOne.Weapon.Enabled = true;
                DeadOne.Weapon.Visible = true;
                new ResurrectLight(BattleScene, DeadOne);
                active.TakeDamage(active.Life / 2);
                Destroy();
            }
            base.UpdateEnd(gameTime);
        }

        public void Collide(Player other)
        {
            // The dead player touching their own stone gets no prompt.
            if (other != DeadOne)
            {
                showInfo = true;
                active = other;
                if (cooldown > 0)
                {
                    // For example cooldown 451 gives 15.03, shown as 16.
                    text = "You have to wait " + Math.Ceiling(cooldown / 30f) + "\nseconds before reviving";
                }
                else
                {
                    text = "Press down to resurrect\n(costs 50% of your life)";
                }
                leftStoneTimer.Start(2);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (infoAlpha > 0)
            {
                SpriteBatch.Draw(helpBackground.Texture, Position - new Vector2(0, 300), helpBackground.GetSourceRectangle(0), new Color(1, 1, 1, infoAlpha), 0, helpBackground.GetOrigin(SpriteEffects.None), 1.95f, SpriteEffects.None, Depth);
                // Subtracting half the width at 1.25 scale centres the text on the stone.
                SpriteBatch.DrawString(helpFont, text, Position - new Vector2(helpFont.MeasureString(text).X * 1.25f / 2, 290), new Color(0, 0, 0, infoAlpha), 0, Vector2.Zero, 1.25f, SpriteEffects.None, Depth - 0.000001f);
            }
            base.Draw(gameTime);
        }
    }
}
