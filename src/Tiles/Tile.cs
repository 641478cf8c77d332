/*
 * Base class for positioned scene tiles. It adjusts the read position of oriented game objects and
 * gives shortcuts to the battle scene's sprite library and audio player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;

namespace TheDefender2.Tiles
{
    public class Tile : Entity
    {
        #region Fields and properties
        private Vector2 position;
        public Vector2 Position
        {
            get
            {
                // For a GameObject marked Horizonalized or Verticalized, the read value is shifted
                // along the axes its orientations name. The shift grows with the object's distance
                // from the view's far edge, scaled by the size the safe area leaves out. Example:
                // view width 1000, safe width 900, X 400 and HciThreshold 100 give (1000 - 500) /
                // 1000 * 100 = 50, so X reads 350. The setter stores the raw value.
                if (this is GameObject)
                {
                    if ((this as GameObject).Horizonalized || (this as GameObject).Verticalized)
                    {
                        List<Orientations> orientations = (this as GameObject).ObjectOrientations;

                        Vector2 movement = Vector2.Zero;

                        if (orientations.Contains(Orientations.Right) || orientations.Contains(Orientations.Left))
                            movement.X = (Scene.View.Width - (position.X + (this as GameObject).HciThreshold)) / Scene.View.Width * (Scene.View.Width - Scene.View.SafeArea.Width);

                        if (orientations.Contains(Orientations.Bottom) || orientations.Contains(Orientations.Top))
                            movement.Y = (Scene.View.Height - (position.Y + (this as GameObject).VciThreshold)) / Scene.View.Height * (Scene.View.Height - Scene.View.SafeArea.Height);

                        return position - movement;
                    }
                    else
                        return position;
                }

                return position;
            }
            set { position = value; }
        }

        /// <summary>
        /// Both shortcuts cast Scene with as. If Scene is not a BattleScene, the cast yields null
        /// and reading the member throws.
        /// </summary>
        protected SpriteLibrary SpriteLibrary
        {
            get { return (Scene as BattleScene).SpriteLibrary; }
        }

        protected AudioPlayer AudioPlayer
        {
            get { return (Scene as BattleScene).AudioPlayer; }
        }
        #endregion

        public Tile(Scene scene, Vector2 position) : base(scene)
        {
            Position = position;
        }
    }
}
