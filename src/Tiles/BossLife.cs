/*
 * Shows a boss's health bar as an interface item at the top-left of the view's safe area, scaled
 * so the bar sprite spans the safe area's width. Once the owning boss has appeared, each update
 * fades the bar in, and on the first fade-in update it pushes every PlayerGUI down by the bar's
 * scaled height. After that it eases the displayed life towards the boss's real life. FadeAway
 * starts a fade-out that ends in Destroy, and destruction sends each PlayerGUI back to its start
 * position.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TheDefender2.Tiles
{
    public class BossLife :
        Tile
    {
        #region Fields

        EnemyObjects.Boss owner;

        /// <summary>
        /// Displayed life. It starts at 0, so the bar fills up after the boss appears, and it then
        /// trails the owner's real life.
        /// </summary>
        float barLife;

        /// <summary>
        /// Inner fill area in unscaled sprite pixels. Draw multiplies it by Scale and offsets it by
        /// Position.
        /// </summary>
        readonly Rectangle BAR_AREA = new Rectangle(50, 25, 924, 45);

        bool fade;

        #endregion

        #region Properties

        public EnemyObjects.Boss Owner
        {
            get { return owner; }
            private set { owner = value; }
        }

        #endregion

        public BossLife(Scene scene, EnemyObjects.Boss owner)
            : base(scene, Vector2.Zero)
        {
            Owner = owner;

            Sprite = SpriteLibrary.Get("BossBar");

            Alpha = 0f;

            InterfaceItem = true;

            Position = HelpFunctions.ToVector2(Scene.View.SafeArea.Location);

            // The single-value constructor puts the same factor on both axes, so the bar keeps its
            // proportions. For example, a 1800-pixel safe area over a 900-pixel frame gives a
            // scale of 2.
            Scale = new Vector2(
                (float)Scene.View.SafeArea.Width / Sprite.FrameWidth);
        }

        public void FadeAway()
        {
            fade = true;
        }

        protected override void OnDestroyed()
        {
            foreach (PlayerGUI playerGUI in Scene.GetEntities<PlayerGUI>())
            {
                playerGUI.GotoPosition = playerGUI.StartPosition;
            }

            base.OnDestroyed();
        }

        public override void Update(GameTime gameTime)
        {
            if (fade)
            {
                // Fading out at 0.01 per update takes about 100 updates from full alpha before
                // Destroy.
                Alpha -= 0.01f;
                if (Alpha <= 0f)
                {
                    Destroy();
                }
            }
            else if (Owner.Appeared)
            {
                if (Alpha >= 1f)
                {
                    // The bar only tracks life after it is fully visible. Rising, it climbs by 1%
                    // of the current life per update, so a boss with 500 life fills at 5 per
                    // update in about 100 updates. Falling, it drops by a flat 10 per update. Both
                    // directions are clamped so the bar settles exactly on the real life.
                    if (barLife < Owner.Life)
                    {
                        barLife = Math.Min(Owner.Life, barLife + (Owner.Life / 100f));
                    }
                    else if (barLife > Owner.Life)
                    {
                        barLife = Math.Max(Owner.Life, barLife - 10f);
                    }
                }
                else
                {
                    // Alpha is exactly 0 only on the first fade-in update, so the PlayerGUIs are
                    // moved once and not on every step of the fade.
                    if (Alpha == 0f)
                    {
                        foreach (PlayerGUI playerGUI in Scene.GetEntities<PlayerGUI>())
                        {
                            playerGUI.GotoPosition = playerGUI.StartPosition +
                                new Vector2(0f, Sprite.FrameHeight * Scale.Y);
                        }
                    }
                    Alpha += 0.025f;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Owner.IsDestroyed)
            {
                // Capped at 1 so a displayed life above LifeMax never overflows the bar area. The
                // color goes from green (0, 0.58, 0) at full life through (0.5, 0.29, 0) at half
                // life to pure red when empty.
                float LifeFactor = Math.Min(barLife / Owner.LifeMax, 1f);

                SpriteBatch.DrawRectangleFilled(
                    new Rectangle(
                        (int)(Position.X + BAR_AREA.X * Scale.X),
                        (int)(Position.Y + BAR_AREA.Y * Scale.Y),
                        (int)(BAR_AREA.Width * Scale.X * LifeFactor),
                        (int)(BAR_AREA.Height * Scale.Y)),
                    new Color(1f - LifeFactor, 0.58f * LifeFactor, 0f, Alpha),
                    Depth + 0.000001f);
            }

            base.Draw(gameTime);
        }
    }
}
