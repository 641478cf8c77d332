/*
 * Defines a dropped coin worth a whole amount of at least 1. It falls, flattens on landing, and on
 * player contact pays every player.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Money : BrightnessObject
    {
        private int value;
        public int Value
        {
            get { return value; }
            private set { this.value = value; }
        }

        public Money(BattleScene scene, Vector2 position, float value) : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Money");
            Value = (int)Math.Round(Math.Max(1f, value));

            // Size grows with the square root of the value. Value 100 gives 0.05 + 10/25 = 0.45,
            // so the scale is (0.405, 0.495) while falling.
            Scale = new Vector2(0.9f, 1.1f) * (0.05f + (float)Math.Sqrt(Value) / 25f);
            Gravity = 0.5f;

            DepthValue = 10 - GameEngine.Random.Next(20);
        }


        public override void Update(GameTime gameTime)
        {
            if (CheckOnGround() && Gravity != 0)
            {
                AudioPlayer.PlaySound("MoneyDrop", this);
                Gravity = 0;
                Speed = 0;
                // Landing undoes the 0.9 and 1.1 stretch. The coin is then moved down a tenth of
                // its frame height and lifted a unit at a time until CheckOnGround is false.
                Scale = new Vector2(Scale.X / 0.9f, Scale.Y / 1.1f);

                Position += new Vector2(0, Sprite.FrameHeight * 0.1f);

                while (CheckOnGround())
                    Position -= new Vector2(0, 1);
            }

            base.Update(gameTime);
        }


        public void Collide(Player player)
        {
            // The touching player's MoneyFindFactor sets the amount, and that same amount is added
            // to every player and shown as a floating label.
            int money = (int)Math.Round(Value * player.MoneyFindFactor);

            foreach (Player p in Scene.GetEntities(typeof(Player)))
                p.Money += money;

            AudioPlayer.PlaySound("Money", this);

            BattleScene.CreateFloating(new Vector2(Position.X, Position.Y - 25f)).SetText("$" + money);

            Destroy();
        }
    }
}
