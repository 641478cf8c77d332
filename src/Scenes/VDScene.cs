/*
 * Runs the logo splash: the logo tile grows from zero scale until it passes 1.25 and then shrinks
 * back to about 1. The logo sound plays when the scene is shown. The engine moves on to the intro
 * either when the timer started in the constructor signals or when any of players one to four
 * presses the cursor input.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Tiles;

namespace TheDefender2.Scenes
{
    public class VDScene : Scene, Timeable
    {
        private Timer nextRoomTimer;
        private Tile logo;
        private bool fadeIn = true;

        public VDScene(GameEngine engine)
            : base(engine, 900, 800)
        {
            this.nextRoomTimer = new Timer(this, this);
            // When this timer signals, OnTimerSignal sends the engine to the intro, so this value
            // sets how long the splash can last if no one presses anything.
            this.nextRoomTimer.Start(100);

            this.logo = new Tile(this, new Vector2(this.View.Width / 2, this.View.Height / 2));
            this.logo.Sprite = SpriteLibrary.Get("Logo");
            this.logo.Scale = new Vector2(0f);
        }

        public void OnTimerSignal(Timer timer)
        {
            if (timer == this.nextRoomTimer)
            {
                this.GameEngine.GotoIntro();
            }
        }

        public override void OnShowScene()
        {
            this.AudioPlayer.PlaySound("Logo");

            base.OnShowScene();
        }

        public override void Update(GameTime gameTime)
        {
            for (var i = 0; i < 4; i++)
            {
                if (this.GameEngine.Input.Get(Input.Cursor, InputState.Pressed, (PlayerIndex)i))
                {
                    this.GameEngine.GotoIntro();
                }
            }

            if (fadeIn)
            {
                // Starting from 0, the scale passes 1.25 on the 17th update (17 × 0.075 = 1.275).
                // From there it drops by 0.05 per update while still above 1, so it settles near
                // 0.975.
                this.logo.Scale += new Vector2(0.075f);
                if (this.logo.Scale.X > 1.25f)
                {
                    this.fadeIn = false;
                }
            }
            else
            {
                if (this.logo.Scale.X > 1f)
                this.logo.Scale -= new Vector2(0.05f);
            }

            base.Update(gameTime);
        }
    }
}
