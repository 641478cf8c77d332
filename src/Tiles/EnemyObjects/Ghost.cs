/*
 * Ghost enemy that rushes after contact. Touching a player raises MoveSpeed to 1.5 times
 * moveSpeedStart and arms a private timer with an alarm of 50, whose signal restores
 * moveSpeedStart, while a turnVulnerableTimer signal also applies the raised speed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// Whoooo... I'm a GHOST!
	/// </summary>
	public class Ghost : Enemy
	{
		private Timer resetMoveSpeedTimer;

		/// <summary>
		/// Whoooo... I'm a GHOST!
		/// </summary>
		public Ghost(Scenes.BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.Ghost)
		{
			Sprite = SpriteLibrary.Get("Enemies/Ghost");

			resetMoveSpeedTimer = new Timer(this, this);

			Life = 10;
			MoveSpeed = 5;
			Damage = 3;
			Weight = 50;
			CooldownTime = 30;
		}

		protected override void TouchingPlayer(Player player)
		{
			MoveSpeed = moveSpeedStart * 1.5f;
			updateGotoTimer.AlarmTime = 60;

			resetMoveSpeedTimer.AlarmTime = 50;
			resetMoveSpeedTimer.Start();

			base.TouchingPlayer(player);
		}

		public override void OnTimerSignal(Timer timer)
		{
			// Timers are matched by reference, and every signal is still passed on to the base
			// handler.
			if (timer == resetMoveSpeedTimer)
				MoveSpeed = moveSpeedStart;
			else if (timer == turnVulnerableTimer)
				MoveSpeed = moveSpeedStart * 1.5f;

			base.OnTimerSignal(timer);
		}
	}
}
