/*
 * Shows a border tile for a shop: it starts hidden, and each update makes it visible at the shop's
 * alpha only while the shop owner's building view is not visible.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Border : Tile
    {
        private Shop shop;
        public Shop Shop
        {
            get { return shop; }
            private set { shop = value; }
        }

        public Border(BattleScene scene, Vector2 position, Shop shop)
            : base(scene, position)
        {
            Shop = shop;
            Sprite = base.SpriteLibrary.Get("Border");
            DepthValue = -500;
            InterfaceItem = true;
            Visible = false;
        }

        public override void Update(GameTime gameTime)
        {
            // The owner is mapped to a player number to choose which building view to check.
            if (!shop.BattleScene.BuildingViews[shop.BattleScene.GetPlayerNumber(shop.Owner)].Visible)
            {
                Alpha = Shop.Alpha;
                Visible = true;
            }
            else
            {
                Visible = false;
            }
            base.Update(gameTime);
        }
    }
}
