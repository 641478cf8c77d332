/*
 * A fixed boss part that cannot move, attack or be pushed back, and does not count as a kill. It
 * flings any player who touches it outside a stair, and when destroyed it doubles the move speed
 * of the first Hangten found in the scene.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
	public class HangtenHand : Enemy
	{
		public HangtenHand(BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.NoDrops)
		{
			Sprite = SpriteLibrary.Get("Enemies/HangtenHand");
			Life = 400;
			MoveSpeed = 0;
			Damage = 3;
			CooldownTime = 20;
			Move = false;
			AttackPossible = false;
			PushbackPossible = false;
			goThroughMovementImages = false;
			GoTowardsGotoAngle = false;
			moveTowardsImageAngle = false;
			SnapImageAngle = false;
			changeScaleY = false;
			updateGotoPoint = false;
			UnitDamageFactor = 0.6f;
			CountsAsKill = false;
			VariableSize = false;
			BossPart = true;
		}

		protected override void TouchingPlayer(Player player)
		{
			if (!player.GoingInStair)
			{
				player.Position -= new Vector2(0, 1);
				// (int)SpriteEffect is 0 for None, which aims the throw at PI/2 - 0.85*PI/2, up
				// and to the right; 2 for FlipVertically aims it up and to the left.
				float direction = (float)(Math.PI / 2) - (1 - (int)SpriteEffect) * (float)(Math.PI / 2) * 0.85f;
				player.SpeedVector += new Vector2((float)Math.Cos(direction) * 25, (float)-Math.Sin(direction) * 25);
			}
			base.TouchingPlayer(player);
		}

		protected override void OnDestroyed()
		{
			Hangten h = (Hangten)Scene.GetEntities(typeof(Hangten)).FirstOrDefault();
			if (h != null)
				h.MoveSpeed *= 2;
			base.OnDestroyed();
		}
	}
}
