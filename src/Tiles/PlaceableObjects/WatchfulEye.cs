/*
 * A placeable eye that stands on a placed castle or on the ground. Every 30 ticks it looks up the
 * nearest enemy, and it draws a separate iris turned toward that enemy. Every update it raises
 * nearby Nightmares' AlphaGoto and lowers ShadyShades' AlphaGoto according to distance over
 * SIGHT_RANGE. While an eye is being placed, all eyes draw their range circle; placing or
 * destroying one turns every circle off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using TheDefender2.Scenes;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles.PlaceableObjects
{
    public class WatchfulEye : Placeable
    {
        #region properties
        public bool DrawRange { get => drawRange; set => drawRange = value; }
        #endregion


        #region construction
        const int SIGHT_RANGE = 600;

        public WatchfulEye(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            this.Sprite = SpriteLibrary.Get("WatchfulEye");
            this.iris = SpriteLibrary.Get("Iris");

            // X follows the cursor in whole units; Y is not snapped but set by Update from castles
            // or the ground.
            this.xJump = 1;
            this.yJump = 0;

            this.updateLookAtTimer = new Timer(this, this);
            this.updateLookAtTimer.Loop = true;
            this.updateLookAtTimer.Start(30);
        }
        #endregion


        #region timer signal
        public override void OnTimerSignal(Timer timer)
        {
            if (timer == this.updateLookAtTimer)
            {
                // Null when no enemy exists, in which case the iris keeps its last angle.
                this.lookAt = (Enemy)this.Scene.Nearest(this.Position, typeof(Enemy));
            }
            base.OnTimerSignal(timer);
        }
        #endregion


        #region update
        Enemy lookAt;
        float lookAngle;

        Timer updateLookAtTimer;

        public override void Update(GameTime gameTime)
        {
            // positioning
            if (this.Positioning)
            {
                this.Position = new Vector2(this.Position.X, this.VirtualMouse.Position.Y);

                // Search down castle.
                Castle c = (Castle)this.Scene.FirstEncounter(this.Position, Directions.Down, typeof(Castle), (x => { return !((Castle)x).Positioning; }));

                // Get down pos or choose ground level.
                if (c != null)
                {
                    // Stands on the castle's stand level and is drawn with a depth value 2 above
                    // it.
                    this.Position = new Vector2(this.Position.X, c.StandLevel);
                    this.DepthValue = c.DepthValue + 2;
                }
                else
                {
                    this.Position = new Vector2(this.Position.X, BattleScene.GROUND_LEVEL);
                    this.DepthValue = 0;
                }

                // Every eye, this one included, shows its range while one is being placed.
                foreach (WatchfulEye eye in this.Scene.GetEntities<WatchfulEye>())
                {
                    eye.DrawRange = true;
                }
            }

            base.Update(gameTime);

            // Rotations
            if (this.lookAt != null)
            {
                // The iris centre is 130 units from the eye's position, with Y reduced by 130.
                this.lookAngle = HelpFunctions.Angle(this.Position - new Vector2(0, 130), this.lookAt.Position);
            }

            foreach (Nightmare n in this.Scene.GetEntities(typeof(Nightmare)))
            {
                // Max keeps the strongest value over all eyes. Example: a Nightmare 150 away gives
                // 1 - 0.25 = 0.75. Beyond 600 the value is negative and changes nothing.
                n.AlphaGoto = Math.Max(n.AlphaGoto, 1 - Vector2.Distance(this.Position, n.Position) / SIGHT_RANGE);
            }
            foreach (ShadyShade s in this.Scene.GetEntities(typeof(ShadyShade)))
            {
                // Min keeps the lowest value over all eyes, floored at 0.5. Example: 150 away
                // gives 0.25, raised to 0.5. At any distance, an AlphaGoto below 0.5 is raised to
                // 0.5.
                s.AlphaGoto = Math.Max(0.5f, Math.Min(s.AlphaGoto, Vector2.Distance(this.Position, s.Position) / SIGHT_RANGE));
            }
        }

        #endregion



        #region draw
        Sprite iris;

        bool drawRange;

        protected override bool PositionPossible()
        {
            return this.CheckOnGround();
        }

        protected override void PositionFinished()
        {
            foreach (WatchfulEye eye in this.Scene.GetEntities<WatchfulEye>())
            {
                eye.DrawRange = false;
            }
        }

        protected override void OnDestroyed()
        {
            // Also runs when placement is aborted, so no range circles stay visible.
            foreach (WatchfulEye eye in this.Scene.GetEntities<WatchfulEye>())
            {
                eye.DrawRange = false;
            }

            base.OnDestroyed();
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.DrawRange)
            {
                this.SpriteBatch.DrawCircle(this.Position, SIGHT_RANGE, HelpFunctions.ChangeAlpha(Color.Purple, 0.25f), this.Depth * 0.08f);
            }

            // The iris uses the eye's Blending, so it turns green or red with it during placement.
            // It is drawn at a depth just below the eye's own.
            this.SpriteBatch.Draw(iris.Texture, this.Position - new Vector2(0, 130), iris.GetSourceRectangle(0), this.Blending, this.lookAngle, iris.GetOrigin(this.SpriteEffect), this.Scale, this.SpriteEffect, this.Depth - 0.0000001f);

            base.Draw(gameTime);
        }
        #endregion
    }
}
