/*
 * Draws a shop panel that previews the owner's character from separate body-part sprites, each
 * picked by one of the owner's image indices. Scale or position changes recompute a cached figure
 * scale and anchor, which Draw uses to place every part relative to the panel. Each public extra
 * field is subtracted from the red and blue channels of its parts' colour, so a nonzero value
 * shifts those parts toward green.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class ItemsShop : ShopPart
    {
        public int armExtra;
        public int feetExtra;
        public int bodyExtra;
        public int headExtra;
        public int weaponExtra;

        private Sprite armSprite;
        private Sprite legSprite;
        private Sprite bodySprite;
        private Sprite capeSprite;
        private Sprite capeBackgroundSprite;
        private Sprite weaponSprite;
        private Sprite shoulderSprite;

        private Vector2 playerPosition;
        private Vector2 playerScale;

        public ItemsShop(Scene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            Sprite = SpriteLibrary.Get("Shop/ItemsBackground");
            Scale = new Vector2(0.5f);
            bodySprite = SpriteLibrary.Get("Player/Body");
            armSprite = SpriteLibrary.Get("Player/Arm");
            legSprite = SpriteLibrary.Get("Player/Leg");
            capeSprite = SpriteLibrary.Get("Player/Cape");
            capeBackgroundSprite = SpriteLibrary.Get("Player/CapeBackground");
            weaponSprite = SpriteLibrary.Get("Player/Weapon");
            shoulderSprite = SpriteLibrary.Get("Player/Shoulder");
        }

        protected override void OnScaleChange()
        {
            // The figure is drawn at twice the panel scale, so the constructor's 0.5 gives 1.
            // Position is recomputed next because its offset also depends on Scale.
            playerScale = Scale * 2;
            OnPositionChanged();
            base.OnScaleChange();
        }

        protected override void OnPositionChanged()
        {
            // The anchor sits at (450, 400) in unscaled panel units; at scale 0.5 that is 225
            // right and 200 down from Position.
            playerPosition = Position + new Vector2(450, 400) * Scale;
            base.OnPositionChanged();
        }

        public override void Draw(GameTime gameTime)
        {
            // SpriteEffects.None (0) gives 1 and FlipHorizontally (1) gives -1, so horizontal
            // offsets and arm tilts mirror with the sprite.
            int xDirection = 1 - (int)SpriteEffect * 2;
            // At a right angle the cosine terms are about zero and the sines are 1, so each arm is
            // lifted 20 scaled units straight up.
            float armAngle = MathHelper.PiOver2;
            // Each part gets a slightly smaller depth than the panel and the part before it,
            // fixing their layering; the cape background and cape both use the head image index.
            SpriteBatch.Draw(capeBackgroundSprite.Texture, new Vector2(playerPosition.X, playerPosition.Y - 45 * playerScale.Y), capeBackgroundSprite.GetSourceRectangle(Owner.HeadImage), new Color(1 - headExtra, 1, 1 - headExtra, Alpha), 0, capeBackgroundSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000001f);
            // Back arm: moved 3 units against the facing direction and tilted -0.125 radians.
            SpriteBatch.Draw(armSprite.Texture, new Vector2(playerPosition.X - 3 * xDirection * playerScale.X + (float)Math.Cos(armAngle) * 20 * playerScale.X, playerPosition.Y - 55 * playerScale.Y - (float)Math.Sin(armAngle) * 20 * playerScale.Y), armSprite.GetSourceRectangle(Owner.ArmImage), new Color(1 - armExtra, 1, 1 - armExtra, Alpha), -0.125f * xDirection, armSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000002f);
            SpriteBatch.Draw(legSprite.Texture, new Vector2(playerPosition.X - 5 * xDirection * playerScale.X, playerPosition.Y - 45 * playerScale.Y), legSprite.GetSourceRectangle(Owner.FeetImage), new Color(1 - feetExtra, 1, 1 - feetExtra, Alpha), 0, legSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000003f);
            SpriteBatch.Draw(legSprite.Texture, new Vector2(playerPosition.X + 5 * xDirection * playerScale.X, playerPosition.Y - 40 * playerScale.Y), legSprite.GetSourceRectangle(Owner.FeetImage), new Color(1 - feetExtra, 1, 1 - feetExtra, Alpha), 0, legSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000004f);
            SpriteBatch.Draw(bodySprite.Texture, new Vector2(playerPosition.X, playerPosition.Y - 45 * playerScale.Y), bodySprite.GetSourceRectangle(Owner.BodyImage), new Color(1 - bodyExtra, 1, 1 - bodyExtra, Alpha), 0, bodySprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000005f);
            SpriteBatch.Draw(capeSprite.Texture, new Vector2(playerPosition.X, playerPosition.Y - 45 * playerScale.Y), capeSprite.GetSourceRectangle(Owner.HeadImage), new Color(1 - headExtra, 1, 1 - headExtra, Alpha), 0, capeSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000006f);
            // The weapon's offset and -0.25 rotation ignore xDirection, so it does not mirror with
            // the figure.
            SpriteBatch.Draw(weaponSprite.Texture, new Vector2(playerPosition.X - 30 * playerScale.X, playerPosition.Y - 60 * playerScale.Y), weaponSprite.GetSourceRectangle(Owner.WeaponImage), new Color(1 - weaponExtra, 1, 1 - weaponExtra, Alpha), -0.25f, weaponSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000007f);
            // Front arm: lowest depth, 5 units lower than the back arm, with a steeper -0.35 tilt.
            SpriteBatch.Draw(armSprite.Texture, new Vector2(playerPosition.X + (float)Math.Cos(armAngle) * 20 * playerScale.X, playerPosition.Y - 50 * playerScale.Y - (float)Math.Sin(armAngle) * 20 * playerScale.Y), armSprite.GetSourceRectangle(Owner.ArmImage), new Color(1 - armExtra, 1, 1 - armExtra, Alpha), -0.35f * xDirection, armSprite.GetOrigin(SpriteEffect), playerScale, SpriteEffect, Depth - 0.0000009f);
            base.Draw(gameTime);
        }
    }
}
