/*
 * Marks a tile belonging to one player's shop; it starts hidden and disabled, is flagged as an
 * interface item and carries a UseAlpha value that defaults to 1.
 */
using Microsoft.Xna.Framework;

namespace TheDefender2.Tiles
{
	public class ShopPart : Tile
	{
		private Player owner;
		public Player Owner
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

        private float useAlpha = 1f;
        public float UseAlpha
        {
            get
            {
                return useAlpha;
            }
            set
            {
                useAlpha = value;
            }
        }

		public ShopPart(Scene scene, Vector2 position, Player owner)
			: base(scene, position)
		{
			Owner = owner;
			Visible = false;
			Enabled = false;

            InterfaceItem = true;
		}
	}
}
