/*
 * The body of a boss. Construction switches the music, plays an entry sound, creates two hands,
 * disables LookAtPlayers and starts a timer. While Shake is true, each update shakes the scene,
 * lowers the church, raises the body and tilts random trees. The first alarm ends the shake, makes
 * every TheMuunHead attackable and rearms the timer; the next alarm reorders the hands' depths and
 * starts grabbing. While Gravity is 0 the body sways; once gravity is set, the hands let go. On
 * Hard, a deep fall fades to black and goes to the ending. Draw stacks 15 plates along the body.
 */
using Microsoft.Xna.Framework;
using System;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class TheMuunBody : BrightnessObject
    {
        #region Fields

        TheMuunHand leftHand;
        TheMuunHand rightHand;

        /// <summary>
        /// Sway velocity, kept between about −1 and 1. The angle changes by it × 0.0045 per update.
        /// </summary>
        float imageAngleChange;

        bool shake = true;

        Sprite plate;

        #endregion

        #region Properties

        public bool Shake
        {
            get { return shake; }
            private set { shake = value; }
        }

        #endregion

        #region Constructor

        public TheMuunBody(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Enemies/TheMuunBody");
            plate = SpriteLibrary.Get("Enemies/TheMuunPlate");

            AudioPlayer.ChangeMusic("TheMuun");

            Angle = -(float)Math.PI / 2;
            DepthValue = BattleScene.Church.DepthValue + 100;

            // Hands are placed 175 pixels to the left and right and 525 pixels above the body,
            // with depth values 10 below it.
            leftHand = new TheMuunHand(BattleScene, Position - new Vector2(175f, 525f), TheMuunHand.Side.Left, this);
            leftHand.DepthValue = DepthValue - 10;
            rightHand = new TheMuunHand(BattleScene, Position - new Vector2(-175f, 525f), TheMuunHand.Side.Right, this);
            rightHand.DepthValue = DepthValue - 10;

            AudioPlayer.PlaySound("TheMuunEnter");

            BattleScene.LookAtPlayers = false;

            // The same timer serves both phases: its first alarm runs the Shake branch, and the
            // rearm at 1 makes the second alarm run the grabbing branch.
            Timer timer = new Timer(Scene);
            timer.Start(225);
            timer.Alarm += sender =>
                {
                    if (Shake)
                    {
                        Shake = false;
                        imageAngleChange = 1f;
                        BattleScene.LookAtPlayers = true;
                        BattleScene.View.InstantJump = true;
                        foreach (EnemyObjects.TheMuunHead head in Scene.GetEntities(typeof(EnemyObjects.TheMuunHead)))
                        {
                            head.AttackPossible = true;
                            head.UnitDamageFactor = 0.25f;
                            head.Invulnerable = false;
                            // On Normal difficulty, each head is left with 1 life out of 1.
                            if (GameEngine.Difficulty == Difficulties.Normal)
                            {
                                head.Life = 1f;
                                head.LifeMax = 1f;
                            }
                        }
                        AudioPlayer.PlaySound("TheMuun");
                        sender.Start(1);
                    }
                    else
                    {
                        leftHand.DepthValue = -20;
                        rightHand.DepthValue = 0;
                        SetGrabbing(true);
                    }
                };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Grabbing and seeking switch together. Releasing also makes each hand drop what it holds.
        /// </summary>
        public void SetGrabbing(bool grab)
        {
            leftHand.Grab = grab;
            leftHand.SeekTarget = grab;

            rightHand.Grab = grab;
            rightHand.SeekTarget = grab;

            if (!grab)
            {
                leftHand.DropGrabbed();
                rightHand.DropGrabbed();
            }
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            if (shake)
            {
                // Each shaking update moves the church down 2 and the body up 3, so the body rises
                // out of the scene.
                BattleScene.Shake = 20f;
                BattleScene.Church.Position += new Vector2(0f, 2f);
                Position -= new Vector2(0f, 3f);

                // Trees
                foreach (Tree tree in Scene.GetEntities(typeof(Tree)))
                {
                    // Each tree has a 1-in-3 chance per update to snap to a random angle between
                    // −0.175 and 0.175.
                    if (GameEngine.Random.Next(3) == 0)
                    {
                        tree.Angle = (float)GameEngine.Random.NextDouble() * 0.35f - 0.175f;
                    }
                }
            }

            if (Gravity == 0f)
            {
                // Above 3π/2 − 0.05 the velocity falls, below 3π/2 + 0.05 it rises, and the first
                // test wins in the overlap. At 0.025 per update, going from 1 to −1 takes 80
                // updates, which makes the body swing back and forth around 3π/2.
                if (Angle > 3f * MathHelper.PiOver2 - 0.05f && imageAngleChange > -1f)
                {
                    imageAngleChange -= 0.025f;
                }
                else if (Angle < 3f * MathHelper.PiOver2 + 0.05f && imageAngleChange < 1f)
                {
                    imageAngleChange += 0.025f;
                }

                Angle += imageAngleChange *0.0045f;
            }
            else
            {
                // Repeated on every update once gravity is nonzero, so the hands stay released and
                // drop anything they grab.
                leftHand.DepthValue = DepthValue - 20;
                rightHand.DepthValue = DepthValue - 10;
                SetGrabbing(false);
            }
            if (GameEngine.Difficulty == Difficulties.Hard)
            {
                // The black overlay is requested once, after the body falls 3000 past ground
                // level. When it is fully opaque, the ending starts.
                if (Position.Y > BattleScene.GROUND_LEVEL + 3000 && Gravity > 0f && BattleScene.Overlay.GotoAlpha < 1f)
                {
                    BattleScene.Overlay.Visible = true;
                    BattleScene.Overlay.Blending = Color.Black;
                    BattleScene.Overlay.GotoAlpha = 1f;
                }

                if (BattleScene.Overlay.Alpha >= 1f)
                {
                    // Goto ending
                    GameEngine.GotoEnding();
                }
            }

            base.Update(gameTime);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            float distFromCenter = 75;
            float imageAngle = Angle + MathHelper.PiOver2;
            // Each plate is placed by HelpFunctions.GetPosition from the body position, imageAngle
            // and a running distance. Each is drawn 0.0000001 deeper in depth than the one before.
            for (int i = 0; i < 15; i++)
            {
                // Size multiplier.
                float mult = 0.272272f - 0.0140708f * i + 0.0234664f * i * i - 0.00150684f * i * i * i;

                SpriteBatch.Draw(plate.Texture, // Texture
                    HelpFunctions.GetPosition(Position, imageAngle, distFromCenter), // Position
                    plate.GetSourceRectangle(FrameIndex), // SourceRectangle
                    Blending, // Blending
                    imageAngle, // Angle
                    plate.GetOrigin(SpriteEffect), // Origin
                    new Vector2(mult * 0.75f, mult), // Scale
                    SpriteEffect, // SpriteEffect
                    Depth - 0.0000001f * i); // DepthValue

                // The gap grows with plate size: plate 0 moves the next one 45 × 0.272 ≈ 12.3
                // pixels further from the first plate's 75-pixel start.
                distFromCenter += 45 * mult;

            }
            base.Draw(gameTime);
        }

        #endregion
    }
}
