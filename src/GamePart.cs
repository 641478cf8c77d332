using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2
{
    /// <summary>
    /// Base class of all <see cref="DrawableGameComponent"/> in this game
    /// </summary>
    public class GamePart : DrawableGameComponent, ITimerUpdater
    {
        #region Properties

        private SpriteBatchExtended spriteBatch;
        /// <summary>
        /// The sprite batch of this game
        /// </summary>
        public SpriteBatchExtended SpriteBatch
        {
            get { return spriteBatch; }
            private set { spriteBatch = value; }
        }

        private SpriteLibrary spriteLibrary;
        /// <summary>
        /// The sprite library of this game
        /// </summary>
        public SpriteLibrary SpriteLibrary
        {
            get { return spriteLibrary; }
            private set { spriteLibrary = value; }
        }

        private GameEngine gameEngine;
        /// <summary>
        /// The <see cref="GameEngine"/> of this game
        /// </summary>
        public GameEngine GameEngine
        {
            get { return gameEngine; }
            private set { gameEngine = value; }
        }

        private AudioPlayer audioPlayer;
        /// <summary>
        /// The audio player of this game
        /// </summary>
        public AudioPlayer AudioPlayer
        {
            get { return audioPlayer; }
            private set { audioPlayer = value; }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="GamePart"/> class
        /// </summary>
        /// <param name="engine">The <see cref="GameEngine"/> associated with this</param>
        public GamePart(GameEngine engine)
            : base(engine)
        {
            GameEngine = engine;
            // The services are looked up once here, so they must be registered before any GamePart
            // is constructed; one not yet registered stays null for the life of this part.
            SpriteBatch = (SpriteBatchExtended)GameEngine.Services.GetService(typeof(SpriteBatchExtended));
            SpriteLibrary = (SpriteLibrary)GameEngine.Services.GetService(typeof(SpriteLibrary));
            AudioPlayer = (AudioPlayer)GameEngine.Services.GetService(typeof(AudioPlayer));
        }

        private List<Timer> timers = new List<Timer>();
        /// <summary>
        /// Adds a timer for usual updating
        /// </summary>
        /// <param name="timer">The timer to add</param>
        public void Add (Timer timer)
        {
            // Duplicates are not checked, so a timer added twice ticks twice per update.
            timers.Add(timer);
        }

        /// <summary>
        /// Removes a timer from usual updating
        /// </summary>
        /// <param name="timer">Timer to remove</param>
        public void Remove (Timer timer)
        {
            // Only the first occurrence is removed; a timer that was never added is ignored.
            timers.Remove(timer);
        }

        /// <summary>
        /// Updates all timers, that were added added by <see cref="Add"/>.
        /// Every child-class that is overriding this function must call this.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> of this update</param>
        public override void Update(GameTime gameTime)
        {
            // Count is re-read on every pass, so a timer added during a Tick is ticked in this
            // same update, while removing one during a Tick shifts later timers down and can skip
            // one.
            for (int i = 0; i < timers.Count; i++)
            {
                timers[i].Tick();
            }

            base.Update(gameTime);
        }
    }
}
