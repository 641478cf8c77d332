#region File Description
//-----------------------------------------------------------------------------
// Faddy.cs
//
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheDefender2.Scenes;
#endregion

namespace TheDefender2.Tiles.EnemyObjects
{
    /// <summary>
    /// Faddy enemy.
    /// </summary>
    public class Faddy : Enemy
    {
        /// <summary>
        /// Initializes a new Faddy enemy object.
        /// </summary>
        public Faddy(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Faddy)
        {
            Sprite = SpriteLibrary.Get("Enemies/Faddy");

            // Fixed stats: 75 life, move speed 4 and contact damage 5. None of them are scaled by
            // difficulty.
            Life = 75.0f;
            MoveSpeed = 4.0f;
            Damage = 5;
            Weight = 150;
            UnitDamageFactor = 0.65f;
            // A Faddy keeps moving while it is being hit instead of stopping.
            StopMoveWhenAttacked = false;
        }
    }
}
