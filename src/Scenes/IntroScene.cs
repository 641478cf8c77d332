/*
 * Sets up a 900 by 800 scene that, each time it is shown, plays the "Intro" music and creates a
 * visible Instructions entity at stage 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles;

namespace TheDefender2.Scenes
{
    public class IntroScene : Scene
    {
        public IntroScene(GameEngine engine) : base (engine, 900, 800)
        {
        }

        public override void OnShowScene()
        {
            AudioPlayer.PlayMusic("Intro");

            //create instructions
            Instructions instruction = new Instructions(this);
            instruction.Stage = 0;
            instruction.Visible = true;

            // The base call runs OnSceneShow on each entity already in Components.
            base.OnShowScene();
        }
    }
}
