/*
 * Plays an end-of-game slideshow of four Ending frames. The starting frame and the exit point
 * depend on the difficulty. OnShowScene hides every frame, picks a starting Stage and starts
 * nextStageTimer. Each timer signal, or a cursor press from any of four players, advances Stage.
 * The Stage setter hides the old frame, shows the new one, and returns to the menu once Stage
 * reaches the difficulty's exit value: 1 for Normal, 3 for Hard and 4 for Impossible.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Tiles;

namespace TheDefender2.Scenes
{
    public class EndingScene : Scene, Timeable
    {
        private Timer nextStageTimer;

        private int stage;
        public int Stage
        {
            get { return stage; }
            set { 
                // Stage can reach 4, one past the last frame index, so both frame accesses are
                // guarded while the switch below still runs for that value.
                if(Stage < endingFrames.Length)
                    endingFrames[Stage].Showing = false;

                stage = value;

                if (Stage < endingFrames.Length)
                    endingFrames[Stage].Showing = true;

                // Worked example: Hard starts at 2 and one step moves it to 3. That shows frame 3
                // and immediately goes to the menu. Normal goes from 0 to 1 the same way.
                switch (Stage)
                {
                    case 1:
                        if (GameEngine.Difficulty == Difficulties.Normal)
                            GameEngine.GotoMenu();

                        break;
                    case 3:
                        if (GameEngine.Difficulty == Difficulties.Hard)
                            GameEngine.GotoMenu();

                        break;
                    case 4:
                        if (GameEngine.Difficulty == Difficulties.Impossible)
                            GameEngine.GotoMenu();

                        break;
            }

            }
        }

        private Ending[] endingFrames = new Ending[4];
        public EndingScene(GameEngine engine) : base(engine, 900, 800)
        {
            nextStageTimer = new Timer(this, this);

            for (int count = 0; count < endingFrames.Length; count++)
            {
                endingFrames[count] = new Ending(this);
                endingFrames[count].FrameIndex = count;
            }
        }

        public void OnTimerSignal(Timer timer)
        {
            if (timer == nextStageTimer)
                Stage++;
        }


        public override void OnShowScene()
        {
            foreach (Ending e in endingFrames)
            {
                e.Alpha = 0f;
                e.Showing = false;
            }

            switch (GameEngine.Difficulty)
            {
                case Difficulties.Normal:
                    // Only Normal's frame is forced to full alpha here; the others stay at the 0
                    // set above.
                    endingFrames[0].Alpha = 1f;
                    Stage = 0;
                    
                    AudioPlayer.PlaySound("Applause");
                    nextStageTimer.Start(125);
                    break;
                case Difficulties.Hard:
                    Stage = 2;
                    AudioPlayer.PlaySound("Resurrect");

                    nextStageTimer.Start(300);
                    break;
                case Difficulties.Impossible:
                    Stage = 1;
                            
                    // Only Impossible loops its timer, stepping 1, 2, 3, 4 every 300 units before
                    // leaving. Normal and Hard leave after a single step.
                    nextStageTimer.Loop = true;
                    nextStageTimer.Start(300);
                    break;
            }

            AudioPlayer.FadeOutMusic();
            base.OnShowScene();
        }


        public override void Update(GameTime gameTime)
        {
            for (int count = 0; count < 4; count++)
            {
                // A press counts only while the current frame is at least half visible. The Stage
                // bound keeps the frame index inside the array.
                if (GameEngine.Input.Get(Input.Cursor, InputState.Pressed, (PlayerIndex)count) && Stage < endingFrames.Length && endingFrames[Stage].Alpha >= 0.5)
                {
                    Stage++;
                    // Restarting with its own AlarmTime resets the countdown, so the next
                    // automatic step waits a full period after a manual one.
                    nextStageTimer.Start(nextStageTimer.AlarmTime);
                }
            }

            base.Update(gameTime);
        }
    }
}
