/*
 * An enemy that starts inside a stone shell. Crack removes the shell, scatters ten stone fragments
 * and plays a sound. While the shell is up, Draw overlays sprite frame 2 at a depth a hair below
 * the body's.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Turtlo : Enemy
    {
        /// <summary>
        /// Nothing here sets it back to true; another Crack call still spawns fragments and plays
        /// the sound.
        /// </summary>
        bool shielded = true;
        public bool Shielded { get { return shielded; } private set { shielded = value; } }

        public Turtlo(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Turtlo)
        {
            Sprite = SpriteLibrary.Get("Enemies/Turtlo");
            MovementImages = 1;
            Life = 50;
            MoveSpeed = 4;
            Damage = 5;
            Weight = 50;
            CooldownTime = 60;
        }

        public void Crack()
        {
            for (int i = 0; i < 10; i++)
            {
                // Each fragment starts 35 from the centre at a random angle and flies outward
                // along that angle at speed 5.
                float angle = (float)GameEngine.Random.NextDouble() * MathHelper.TwoPi;
                StonePart stonePart = new StonePart(BattleScene, new Vector2(
                    Position.X + (float)Math.Cos(angle) * 35, Position.Y + (float)Math.Sin(angle) * 35));
                stonePart.Direction = angle;
                stonePart.Speed = 5;
            }

            shielded = false;
            AudioPlayer.PlaySound("StoneCrack", this);
        }

        public override void Draw(GameTime gameTime)
        {
            if (shielded)
            {
                SpriteBatch.Draw(
                    Sprite.Texture, Position, Sprite.GetSourceRectangle(2), Blending, Angle,
                    Sprite.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth - 0.0000001f);
            }

            base.Draw(gameTime);
        }
    }
}
