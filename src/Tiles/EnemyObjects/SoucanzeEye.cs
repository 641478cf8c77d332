/*
 * Runs an eye attached to a Soucanze that orbits its creator, leans with a random wobble and fires
 * laser shots at players. While the creator lives, the eye is placed each update from its EyeAngle
 * and EyeDistance and copies the creator's alpha. After the creator dies, the eye is destroyed,
 * except on Impossible difficulty, where it falls, hops toward players and keeps firing. Setting
 * Fire starts a charge that raises the glow to 1, spawns a Lazor-sprite Spiteling from the eye
 * point along the iris angle and flashes a red overlay. Draw aims the iris at the nearest player
 * and draws the iris and glow over the eye. The iris angle is worked out there, so each shot uses
 * the angle from the last Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class SoucanzeEye : Enemy
    {
        private Soucanze creator;
        private float eyeAngle;
        private float eyeDistance;
        private float irisAngle;
        private Vector2 eyePosition;
        private Sprite irisSprite;
        private Sprite glowSprite;
        private bool fire;
        private float glow;
        private float extraAngle;
        private float extraAngleGoto;
        private bool letFire;

        public Soucanze Creator
        {
            get { return creator; }
            private set { creator = value; }
        }

        public float EyeAngle
        {
            get { return eyeAngle; }
            set { eyeAngle = value; }
        }

        public float EyeDistance
        {
            get { return eyeDistance; }
            set { eyeDistance = value; }
        }

        /// <summary>
        /// The charge sound plays on any assignment made while fire was false.
        /// </summary>
        public bool Fire
        {
            get { return fire; }
            set
            {
                if (!Fire)
                {
                    this.AudioPlayer.PlaySound("ChargeLazor", this);
                }
                fire = value;
            }
        }

        public bool LetFire
        {
            get { return letFire; }
            set { letFire = value; }
        }

        public SoucanzeEye(BattleScene scene, Vector2 position, Soucanze creator)
            : base(scene, position, Enemies.NoDrops)
        {
            this.Sprite = SpriteLibrary.Get("Enemies/SoucanzeEye");
            this.irisSprite = SpriteLibrary.Get("Enemies/SoucanzeEyeIris");
            this.glowSprite = SpriteLibrary.Get("Glow");
            // Each eye starts with between 300 and 699 life.
            this.Life = 300 + GameEngine.Random.Next(400);
            this.MoveSpeed = 0f;
            this.Move = false;
            this.PushbackPossible = false;
            this.updateGotoPoint = false;
            this.AttackPossible = false;
            this.CountsAsKill = false;
            this.GoTowardsGotoAngle = false;
            this.UnitDamageFactor = 0.75f;
            this.changeScaleY = false;
            this.VariableSize = false;
            this.cannotCrossGround = false;
            this.BossPart = true;

            Creator = creator;
        }

        public override void UpdateEnd(GameTime gameTime)
        {
            // About one update in 15 picks a new wobble target in (-0.175, 0.175]. extraAngle
            // eases toward that target by 0.035 per update.
            if (GameEngine.Random.Next(15) == 0)
            {
                this.extraAngleGoto = 0.175f - ((float)GameEngine.Random.NextDouble() * 0.35f);
            }

            if (this.extraAngle != this.extraAngleGoto)
            {
                this.extraAngle = HelpFunctions.PointVariableTowardsVariable(this.extraAngle, this.extraAngleGoto, 0.035f);
            }

            if (!Creator.IsDestroyed)
            {
                // With a creator Angle of 0 and an EyeAngle of 0, angle is π/2 and the offset is
                // (0, -EyeDistance), straight above the creator. With an EyeAngle of π/2 the
                // offset is (EyeDistance, 0), so the slot turns with the creator.
                float angle = (float)Math.PI / 2 - (Creator.Angle + this.eyeAngle);   
                Position = Creator.Position + new Vector2((float)Math.Cos(angle) * this.eyeDistance, -(float)Math.Sin(angle) * this.eyeDistance);
                Angle = HelpFunctions.Angle(Position, Creator.Position) + (float)Math.PI / 2 + this.extraAngle;
                Alpha = creator.Alpha;
            }
            else
            {           
                if (GameEngine.Difficulty != Difficulties.Impossible)
                {
                    Destroy();
                }
                else
                {
                    // In this branch the eye falls under gravity and fades its alpha toward 1 by
                    // about 0.067 per update.
                    Gravity = 0.5f;
                    this.GoTowardsGotoAngle = true;
                    Alpha = HelpFunctions.MoveTowards(Alpha, 1f, 0.0666666675f);

                    // Hops whenever the eye has sunk below ground while moving down, using a speed
                    // of 6 to 11. If the player is more than 350 pixels away horizontally, the
                    // direction is -π/4 when the eye is to the player's right and π/4 when it is
                    // to the left. Otherwise a random direction within ±π/4 is picked. The body
                    // tilts by a tenth of that direction.
                    if (Position.Y > BattleScene.GROUND_LEVEL && SpeedVector.Y > 0f)
                    {
                        Speed = 6 + GameEngine.Random.Next(6);

                        var target = this.Scene.Nearest(Position, typeof(Player));
                        if (target != null && Math.Abs(Position.X - target.Position.X) > 350)
                        {
                            if (Position.X - target.Position.X > 0)
                            {
                                Direction = -(float)Math.PI / 4;
                            }
                            else
                            {
                                Direction = (float)Math.PI / 4;
                            }
                        }
                        else
                        {
                            Direction = (1f - (float)GameEngine.Random.NextDouble() * 2f) * (float)Math.PI / 4;
                        }
                        GotoAngle = Direction / 10f;

                        this.AudioPlayer.PlaySound("SoucanzeEyeJump", this);
                    }

                    this.LetFire = true;    
                }
            }

            // Charging needs at least one Player entity. The chance per update is 1 in 90 while
            // the creator lives and 1 in 300 after its death.
            if (LetFire && !Fire && Scene.GetEntities<Player>().Count > 0) 
            {
                if (!Creator.IsDestroyed)
                {
                    if (GameEngine.Random.Next(90) == 0)
                    {
                        this.Fire = true;
                    }
                }
                else
                {
                    if (GameEngine.Random.Next(300) == 0)
                    {
                        this.Fire = true;
                    }
                }
            }

            if (Fire)
            {
                glow = HelpFunctions.PointVariableTowardsVariable(glow, 1f, 0.05f);
                // The shot spawns only once glow has reached exactly 1. Setting Fire to false
                // afterwards lets the glow fall back by 0.1 per update.
                if (glow == 1f)
                {
                    var spiteling = new Spiteling(BattleScene, this.eyePosition);
                    spiteling.Speed = 20f;
                    spiteling.Alpha = 0f;
                    // Adding π/2 undoes the -π/2 taken off in Draw, so the shot heads for the
                    // point the iris faces.
                    spiteling.Direction = this.irisAngle + (float)Math.PI / 2;
                    spiteling.Angle = spiteling.Direction - (float)Math.PI / 2;
                    spiteling.Sprite = SpriteLibrary.Get("Enemies/Lazor");
                    spiteling.DepthValue = DepthValue - 10;
                    spiteling.BossPart = true;

                    this.AudioPlayer.PlaySound("FireLazor", this);
                    if (Creator.IsDestroyed)
                    {
                        // Eyes that outlive their creator deal a quarter of the Spiteling's
                        // damage.
                        spiteling.Damage /= 4f;
                    }

                    Scene.Overlay.Alpha = 0.05f;
                    Scene.Overlay.Blending = Color.Red;
                    Scene.Overlay.GotoAlpha = 0;
                    Fire = false;
                }
            }
            else
            {
                glow = HelpFunctions.PointVariableTowardsVariable(glow, 0f, 0.1f);
            }

            base.UpdateEnd(gameTime);
            // Worked out after base.UpdateEnd so it uses this update's final Position and Angle.
            // The eye point lies 170 pixels along Angle + π/2, and the next Draw and the next shot
            // both read it.
            this.eyePosition = HelpFunctions.GetPosition(Position, Angle + (float)Math.PI / 2, 170f);
        }

        public override void Draw(GameTime gameTime)
        {
            var target = Scene.Nearest(eyePosition, typeof(Player));
            if (target != null)
            {
                // Aims at a point 50 pixels above the player's Position.
                this.irisAngle = HelpFunctions.Angle(this.eyePosition, target.Position - new Vector2(0f, 50f)) - (float)Math.PI / 2;
            }

            base.Draw(gameTime);

            SpriteBatch.Draw(
                this.irisSprite.Texture,
                this.eyePosition,
                this.irisSprite.GetSourceRectangle(0),
                this.Blending,
                this.irisAngle,
                this.irisSprite.GetOrigin(this.SpriteEffect),
                this.Scale,
                this.SpriteEffect, this.Depth - (float)1e-7
            );

            SpriteBatch.Draw(
                this.glowSprite.Texture,
                this.eyePosition,
                this.glowSprite.GetSourceRectangle(0),
                new Color(1f, Blending.G / 255f, Blending.B / 255f, glow * 0.5f),
                this.Angle,
                this.glowSprite.GetOrigin(this.SpriteEffect),
                this.Scale,
                this.SpriteEffect, this.Depth - (float)2e-7
            );
        }
    }
}
