/*
 * Keeps an object at a fixed offset from the tile it is attached to, so it follows that tile as it
 * moves and turns. Setting AttachedTo records the current distance, the direction from the tile to
 * this object, and the tile's angle at that moment. It then subscribes ReAttach to the tile's
 * AngleChanged and PositionChanged events, and ReAttach rebuilds the position from those recorded
 * values.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Attachable : BrightnessObject
    {
        #region properties
        public Tile AttachedTo
        {
            get => this.attachedTo;
            set
            {
                // Unsubscribe from the previous tile first, so it no longer moves this object.
                // Assigning null only detaches.
                if (this.attachedTo != null)
                {
                    this.attachedTo.AngleChanged -= this.ReAttach;
                    this.attachedTo.PositionChanged -= this.ReAttach;
                }
                this.attachedTo = value;
                if (this.AttachedTo != null)
                {
                    this.attachedStartAngle = this.AttachedTo.Angle;
                    // Subtracting Pi reverses the direction from this object toward the tile, so
                    // ReAttach can step outward from the tile.
                    this.attachedAngle = HelpFunctions.Angle(this.Position, this.AttachedTo.Position) - MathHelper.Pi;
                    this.attachedDistance = Vector2.Distance(this.Position, this.AttachedTo.Position);
                    this.AttachedTo.AngleChanged += this.ReAttach;
                    this.AttachedTo.PositionChanged += this.ReAttach;
                }
            }
        }

        private float attachedStartAngle;
        private float attachedAngle;
        private float attachedDistance;
        #endregion
        private Tile attachedTo;

        #region construction
        public Attachable(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
        }

        private void ReAttach(Tile sender)
        {
            // The recorded direction is rotated by how far the tile has turned since attaching;
            // the distance stays fixed. Example: after a 0.5 rad turn of the tile, this object
            // swings 0.5 rad around it.
            this.Position = HelpFunctions.GetPosition(this.AttachedTo.Position, this.AttachedTo.Angle - this.attachedStartAngle + this.attachedAngle, this.attachedDistance);
        }
        #endregion
    }
}
