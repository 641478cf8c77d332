/*
 * A harmless Ghost that starts invisible and gives no kill, reward or damage. It fades in while
 * away from players. It fades out and destroys itself once the nearest player is within
 * DissapearDistance or no player exists.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class GhostIllusion : Ghost
    {
        private float dissapearDistance;

        public float DissapearDistance
        {
            get { return dissapearDistance; }
            set { dissapearDistance = value; }
        }

        public GhostIllusion(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Alpha = 0;
            CountsAsKill = false;
            Worth = 0;
            Damage = 0;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Tile player = Scene.Nearest(Position, typeof(Player));
            // Distance is measured to a point 50 units above the player's position. At 0.1 per
            // update, a fully visible illusion is gone after 10 updates.
            if (player == null || Vector2.Distance(Position, player.Position - new Vector2(0, 50)) < DissapearDistance)
            {
                Alpha -= 0.1f;
                if (Alpha <= 0)
                {
                    Destroy();
                }
            }
            else if (Alpha < 1)
            {
                // Fading in is half as fast as fading out, at 0.05 per update.
                Alpha += 0.05f;
            }
        }
    }
}
