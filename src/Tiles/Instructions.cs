/*
 * Shows a sequence of images fitted to the safe area. In an IntroScene these are two comic pages
 * that advance on a timer and then return to the menu. Elsewhere they are four instruction pages
 * followed by a controls page. Setting Stage swaps the sprite, and OnSpriteChange rescales and
 * centers it. Stage 5 hides the tile and re-enables every Cursor in the scene. Players advance
 * pages by pressing cursor, join or back, and any change of visibility resets Stage to 0.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Instructions : Tile, Timeable
    {
        private int stage;
        public int Stage
        {
            get { return stage; }
            set {
                stage = value;

                switch (Stage)
                {
                    case 0:
                        if (Scene is IntroScene)
                        {
                            Sprite = SpriteLibrary.Get("Comic1");

                            // The timer only runs in the intro. The comic pages advance after 420
                            // and 360 units unless a player presses first.
                            nextStageTimer.Start(420);
                        }
                        else
                            Sprite = SpriteLibrary.Get("Instructions1");

                        break;

                    case 1:
                        if (Scene is IntroScene)
                        {
                            Sprite = SpriteLibrary.Get("Comic2");

                            nextStageTimer.Start(360);
                        }
                        else
                            Sprite = SpriteLibrary.Get("Instructions2");

                        break;

                    case 2:
                        if (Scene is IntroScene)
                        {
                            GameEngine.GotoMenu();
                        }
                        else
                            Sprite = SpriteLibrary.Get("Instructions3");

                        break;

                    case 3:
                        Sprite = SpriteLibrary.Get("Instructions4");
                        break;
                    case 4:
                        Sprite = SpriteLibrary.Get("Controls");
                        break;

                    case 5:
                        // Hiding the tile also fires OnVisibleChanged, which resets Stage to 0 for
                        // the next showing.
                        Visible = false;

                        foreach (Cursor c in Scene.GetEntities(typeof(Cursor)))
                            c.Enabled = true;


                        break;
                }
            }
        }

        private Timer nextStageTimer;

        public Instructions(Scene scene) : base(scene, Vector2.Zero)
        {
            // The timer must exist before Stage is set to 0 below, because the setter may call
            // Start on it.
            nextStageTimer = new Timer(Scene, this);

            InterfaceItem = true;
            Stage = 0;
            DepthValue = -1500;
            Visible = false;
        }

        protected override void OnSpriteChange()
        {
            // Scale fits the frame height to the safe-area height, and the position centers the
            // scaled frame. Example: a 360-high frame in a 720-high safe area gets scale 2.
            Scale = new Vector2((float)Scene.View.SafeArea.Height / Sprite.FrameHeight);
            Position = new Vector2(Scene.View.SafeArea.Center.X - Sprite.FrameWidth * Scale.X / 2, Scene.View.SafeArea.Center.Y - Sprite.FrameHeight * Scale.Y / 2);

            base.OnSpriteChange();
        }
        public void OnTimerSignal(Timer timer)
        {
            if (timer == nextStageTimer)
                Stage++;
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            Stage = 0;

            base.OnVisibleChanged(sender, args);
        }

        public override void UpdateBegin(GameTime gameTime)
        {

            if (Visible)
            {
                // While a timer is running, presses are ignored until more than 10 units have
                // passed since it started. This keeps one press from skipping two pages. With no
                // timer running, presses are always accepted.
                if (!nextStageTimer.IsRunning || (nextStageTimer.AlarmTime - nextStageTimer.AlarmTimeLeft) > 10)
                {
                    for (int player = 0; player < 4; player++)
                    {
                        if (GameEngine.Input.Get(Input.Cursor, InputState.Pressed, (PlayerIndex)player) ||
                            GameEngine.Input.Get(Input.Join, InputState.Pressed, (PlayerIndex)player, true) ||
                            GameEngine.Input.Get(Input.Back, InputState.Pressed, (PlayerIndex)player, true))
                        {
                            Stage++;
                            // The break limits the advance to one page per update, even when
                            // several players press at once.
                            break;
                        }
                    }
                }

            }

            base.UpdateBegin(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // Outside the intro, a 90% opaque white rectangle covers the whole view at a depth
            // just offset from the image.
            if (!(Scene is IntroScene))
            {
                Rectangle screenRectangle = new Rectangle(0, 0, Scene.View.Width, Scene.View.Height);
                SpriteBatch.DrawRectangleFilled(screenRectangle, new Color(1f, 1f, 1f, 0.9f), Depth + 0.000001f);
            }

            base.Draw(gameTime);
        }
    }
}
