/*
 * Fades an interface banner sprite, with optional bonus text, in and out and then hides it. Show
 * sets the target alpha to 1 and starts a timer with an alarm time of 1. Each timer signal steps
 * the alpha and restarts the timer while the alpha is above 0. When the fade finishes on the
 * "ShoppingTime" banner, the battle scene enters the shop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class WaveText : Tile, Timeable
    {
        private float alphaGoto;
        private Timer hideWaveTextTimer;
        private string spritePath;
        private BattleScene battleScene;
        private SpriteFont bonusFont;
        private string bonusText = "";

        public float AlphaGoto
        {
            get { return alphaGoto; }
            set { alphaGoto = value; }
        }

        public string BonusText
        {
            get { return bonusText; }
            set { bonusText = value; }
        }

        public WaveText(BattleScene scene, Vector2 position, string spritePath)
            : base(scene, position)
        {
            this.InterfaceItem = true;
            this.battleScene = scene;
            this.spritePath = spritePath;
            this.Sprite = SpriteLibrary.Get(spritePath);

            this.bonusFont = this.Game.Content.Load<SpriteFont>("Fonts/Bonus");

            // A frame speed of 0 keeps the sprite on a single frame. The banner starts fully
            // transparent and hidden until Show.
            this.FrameSpeed = 0f;
            this.Alpha = 0f;
            this.hideWaveTextTimer = new Timer(this, this);
            this.Visible = false;
        }

        public void Show()
        {
            this.AlphaGoto = 1f;
            this.hideWaveTextTimer.AlarmTime = 1;
            this.hideWaveTextTimer.Start();
            this.Visible = true;
        }

        public void OnTimerSignal(Timer timer)
        {
            if (timer == this.hideWaveTextTimer)
            {
                if(Alpha < AlphaGoto)
                {
                    // Fading in adds 0.05 per signal, so from 0 the alpha reaches 1 in about 20
                    // signals.
                    this.Alpha += 0.05f;
                }
                else if(Alpha >= AlphaGoto)
                {
                    this.Alpha -= 0.025f;
                    // The first time the target is reached, the target drops to 0 and AlarmTime
                    // becomes 60. AlarmTime stays 60 for every later fade-out step, and only Show
                    // sets it back to 1.
                    if (AlphaGoto != 0f)
                    {
                        this.AlphaGoto = 0f;
                        hideWaveTextTimer.AlarmTime = 60;
                    }

                    if (Alpha <= 0f)
                    {
                        // The shop opens only after the "ShoppingTime" banner has faded out
                        // completely.
                        if (this.spritePath == "ShoppingTime")
                        {
                            this.battleScene.EnterShop();
                        }

                        this.Visible = false;
                    }
                }

                // Once the alpha is 0 or below the timer is not restarted, so the banner stays
                // hidden until Show is called again.
                if (Alpha > 0f)
                {
                    hideWaveTextTimer.Start();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                var size = bonusFont.MeasureString(bonusText);
                this.SpriteBatch.DrawString(bonusFont, bonusText,
                    this.Position + new Vector2(75f - size.X / 2, 60) * this.Scale, new Color(170 / 255f, 190 / 255f, 0, Alpha),
                    0, Vector2.Zero,
                    this.Scale, SpriteEffects.None, Depth
                );
            }

            base.Draw(gameTime);
        }
    }
}
