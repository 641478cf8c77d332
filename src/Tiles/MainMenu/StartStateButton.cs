/*
 * A Button carrying an integer state fixed at construction, so a Clicked handler can read State
 * from the sender.
 */
using Microsoft.Xna.Framework;

namespace TheDefender2.Tiles.MainMenu
{
    public class StartStateButton : Button
    {
        #region Fields

        int state;

        #endregion

        #region Properties

        public int State
        {
            get { return state; }
            private set { state = value; }
        }

        #endregion

        #region Constructor

        public StartStateButton(Scene scene, Vector2 position, int state)
            : base(scene, position)
        {
            State = state;
        }

        #endregion
    }
}
