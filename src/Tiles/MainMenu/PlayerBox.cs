/*
 * Main-menu slot for one controller. Pressing Join activates the slot, and pressing Join again
 * while it is active starts the menu scene. The Active setter does all the switching: tint, prompt
 * text, font, sound, and the owner's cursor visibility and position. Every change, including the
 * initial false in the constructor, therefore runs the same code. The slot deactivates on Back or
 * B while active, or whenever the owner's gamepad reports disconnected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.MainMenu
{
    public class PlayerBox : Tile
    {
        private PlayerIndex owner;
        private SpriteFont font;
        private bool active;
        private MenuScene menuScene;

        public PlayerIndex Owner
        {
            get
            {
                return owner;
            }
            private set
            {
                owner = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            private set
            {
                text = value;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            private set
            {
                active = value;
                if (Active)
                {
                    Blending = Color.Lerp(Color.White, GameEngine.GetColor(Owner), 0.5f);
                    // Empty Text makes Draw show the player's name instead of a prompt.
                    Text = "";
                    AudioPlayer.PlaySound("Achievement");
                    // Moves the owner's cursor to the box's right edge at mid-height, converted
                    // from world to screen coordinates.
                    Scene.GetCursor(Owner).Position = Scene.View.WorldToScreen(new Vector2(BoundingBox.Right, BoundingBox.Center.Y));
                    font = GameEngine.Content.Load<SpriteFont>("Fonts/MenuName");
                }
                else
                {
                    Blending = Color.Gray;
                    Text = "<Press START to join>";
                    font = GameEngine.Content.Load<SpriteFont>("Fonts/MenuNoName");
                }
                // The owner's cursor is shown only while the slot is active.
                Scene.GetCursor(Owner).Visible = Active;
            }
        }

        public MenuScene MenuScene
        {
            get { return menuScene; }
            private set { menuScene = value; }
        }

        private string text = "";

        public PlayerBox(MenuScene scene, Vector2 position, PlayerIndex owner)
            : base(scene, position)
        {
            MenuScene = scene;
            font = GameEngine.Content.Load<SpriteFont>("Fonts/MenuName");
            Owner = owner;
            Sprite = SpriteLibrary.Get("Menu/PlayerConnection");
            // Runs the inactive branch of the setter, so the slot starts grey with the join prompt
            // and a hidden cursor.
            Active = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (GameEngine.Input.Get(Input.Join, InputState.Pressed, Owner))
            {
                // A first press joins; a press on a slot that is already active starts the game
                // from the menu scene.
                if (!Active)
                {
                    Active = true;
                }
                else
                {
                    MenuScene.Start();
                }
            }
            // A disconnected pad forces deactivation whether or not the slot was active.
            if ((Active && (GameEngine.Input.Get(Input.Back, InputState.Pressed, Owner) || GameEngine.Input.Get(Input.QuickButtonB, InputState.Pressed, Owner))) || !Microsoft.Xna.Framework.Input.GamePad.GetState(Owner).IsConnected)
            {
                Active = false;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            string drawText = Text == "" ? GameEngine.GetPlayerInfo(Owner).Name : Text;
            Vector2 size = font.MeasureString(drawText);
            // Text wider than 400 units is shrunk to fit: a 500-wide string gets factor 0.8, while
            // shorter text keeps 1.
            float scaleFactor = Math.Min(1, 400 / size.X);

            // Text starts 75 units in and is centred vertically on 100 units down, all scaled with
            // the box. It is drawn at a depth just below the box's own.
            SpriteBatch.DrawString(font, drawText, Position + (new Vector2(75, 100) - new Vector2(0, size.Y) / 2 * scaleFactor) * Scale, Color.Black, 0, Vector2.Zero, Scale * scaleFactor, SpriteEffects.None, Depth - 0.000001f);

            base.Draw(gameTime);
        }
    }
}
