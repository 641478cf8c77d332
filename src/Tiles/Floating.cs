/*
 * A floating popup in a battle scene that shows either text, a multi-digit number drawn from a
 * digit sprite sheet, or a plain sprite. SetText and SetNumber both call Reset first, so the same
 * instance can show a new popup. Each popup grows from zero scale toward GotoScale. After its fade
 * timer fires, it loses alpha on each update until it disables itself and passes itself to
 * BattleScene.KillFloating.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// Floating
    /// </summary>
    public class Floating : GameObject
    {
        bool fade;
        Timer fadeTimer;
        float gotoScale;

        int[] numbers;
        /// <summary>
        /// This value marks that no number is set; Draw then falls back to the text or the sprite.
        /// </summary>
        int number = -1337;

        SpriteFont font;
        string text;

        BattleScene battleScene;

        public float GotoScale
        {
            get { return gotoScale; }
            set { gotoScale = value; }
        }

        protected int FadeTime
        {
            set { fadeTimer.Start(value); }
        }

        private int Number
        {
            get { return number; }
            // Splits the decimal string into one digit per entry; e.g. 472 gives {4, 7, 2}. Only
            // non-negative values split cleanly, since a minus sign is not a digit.
            set
            {
                number = value;
                string s = number.ToString();
                numbers = new int[s.Length];
                for (int i = 0; i < s.Length; i++)
                    numbers[i] = int.Parse(s[i].ToString());
            }
        }

        private string Text
        {
            get { return text; }
            set { text = value; }
        }

        public BattleScene BattleScene
        {
            get { return battleScene; }
            private set { battleScene = value; }
        }

        public Floating(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            fadeTimer = new Timer(GameEngine, this);
            BattleScene = scene;

            font = GameEngine.Content.Load<SpriteFont>("Fonts/FloatingText");

            Reset();
        }

        public void Reset()
        {
            fade = false;
            // Text and sprite popups wait 50 timer units before fading; SetNumber shortens this to
            // 5.
            fadeTimer.Start(50);
            Speed = 1;
            DepthValue = -1000;
            Alpha = 0.75f;

            // Starting at zero scale makes every popup grow in from nothing.
            Scale = Vector2.Zero;
            GotoScale = 1;
            Sprite = SpriteLibrary.Get("NoSprite");
            Text = null;
            // Clears the number through the field, not the property, so the old digit array stays
            // but Draw no longer reads it.
            number = -1337;

            Visible = true;
            Enabled = true;
        }

        public void SetText(string text)
        {
            Reset();
            Blending = new Color(170, 190, 0);
            Text = text;
        }

        public void SetNumber(int number)
        {
            Reset();
            Sprite = SpriteLibrary.Get("Numbers");
            // Larger numbers pop larger; e.g. 25 aims for 0.3 + 0.2 = 0.5, and 125 aims for 1.3.
            GotoScale = 0.3f + number / 125f;
            // Restarting the fade timer overrides the 50 started by Reset.
            FadeTime = 5;
            Number = number;
        }

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == fadeTimer)
                fade = true;

            base.OnTimerSignal(timer);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Both axes take the stepped X value, so the popup scales uniformly toward GotoScale
            // in steps of 0.1.
            if (!Scale.Equals(GotoScale))
                Scale = new Vector2(HelpFunctions.PointVariableTowardsVariable(Scale.X, GotoScale, 0.1f));

            // At 0.025 per update, alpha falls from 0.75 to zero in 30 updates once fading starts.
            if (fade)
                Alpha -= 0.025f;

            if (Alpha <= 0)
            {
                Enabled = false;
                Visible = false;

                BattleScene.KillFloating(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Text != null)
            {
                SpriteBatch.DrawString(
                    font, Text, Position, Blending, 0, font.MeasureString(text) / 2,
                    Scale, SpriteEffects.None, Depth);
            }
            else if (number != -1337)
            {
                // Digits are centred on Position: each is offset by its index minus the middle
                // index, times the scaled frame width; e.g. three digits sit at -1, 0 and +1 frame
                // widths.
                for (int i = 0; i < numbers.Length; i++)
                    SpriteBatch.Draw(Sprite.Texture,
                        Position + (i - (numbers.Length - 1) / 2f) * new Vector2(Sprite.FrameWidth, 0) * Scale.X,
                        Sprite.GetSourceRectangle(numbers[i]), Blending, Angle,
                        Sprite.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth);
            }
            else
            {
                base.Draw(gameTime);
            }
        }
    }
}
