using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TheDefender2.Tiles;
using TheDefender2.Tiles.Bullets;

namespace TheDefender2.Tiles
{
	/// <summary>
	/// A weapon.
	/// </summary>
	public class Weapon : Bullet
	{
		private const int BLUR_FADE_TIME = 7;

		private float length;
		/// <summary>
		/// Length of the sword.
		/// </summary>
		public float Length
		{
			get { return length; }
			set { length = value; }
		}

		private float weight;
		/// <summary>
		/// The weight of the weapon.
		/// </summary>
		public float Weight
		{
			get { return weight; }
			set { weight = value; }
		}

		private Vector2 head;

		private bool attached = true;
		/// <summary>
		/// Is the weapon attached to its owner?
		/// </summary>
		public bool Attached
		{
			get { return attached; }
			set { attached = value; }
		}

		private bool flying;
		/// <summary>
		/// Flying greedily towards the target?
		/// </summary>
		public bool Flying
		{
			get { return flying; }
			set { flying = value; }
		}

		private float flyingSpeed;
		/// <summary>
		/// Max speed at which the weapon can reach flying.
		/// </summary>
		public float FlyingSpeed
		{
			get { return flyingSpeed; }
			set { flyingSpeed = value; }
		}

		private bool swinging;

		private bool slam;
		/// <summary>
		/// The weapon slaming into the ground?
		/// </summary>
		public bool Slam
		{
			get { return slam; }
			set { slam = value; }
		}

		private int slamChange;
		/// <summary>
		/// Going up, preparing for the fall, slamming in the ground, or destroying the world?
		/// </summary>
		public int SlamChange
		{
			get { return slamChange; }
			set { slamChange = value; }
		}

		private bool abilityInUse;
		/// <summary>
		/// Using a weapon ability?
		/// </summary>
		public bool AbilityInUse
		{
			get { return abilityInUse; }
			set { abilityInUse = value; }
		}

		private float extraAngleGoto;
		/// <summary>
		/// Within a short while, execute extra angle.
		/// </summary>
		public float ExtraAngleGoto
		{
			get { return extraAngleGoto; }
			set { extraAngleGoto = value; }
		}

		private float extraAngle;
		/// <summary>
		/// The extra angle the weapon is twirling at its owner.
		/// </summary>
		public float ExtraAngle
		{
			get { return extraAngle; }
			set { extraAngle = value; }
		}

		private float spinningMultiplier = 1;
		/// <summary>
		/// The amount the thrown weapon is spinning. By default it's 1.
		/// </summary>
		public float SpinningMultiplier
		{
			get { return spinningMultiplier; }
			set { spinningMultiplier = value; }
		}

		private bool fireball;
		/// <summary>
		/// Fireballing!
		/// </summary>
		public bool Fireball
		{
			get { return fireball; }
			set { fireball = value; }
		}

		private bool lighting;
		/// <summary>
		/// Lightning bug... I mean lightning strike!
		/// </summary>
		public bool Lighting
		{
			get { return lighting; }
			set { lighting = value; }
		}

		private bool chainLighting;
		/// <summary>
		/// Chainsaw wait no... chainlighting!
		/// </summary>
		public bool ChainLighting
		{
			get { return chainLighting; }
			set { chainLighting = value; }
		}

		private bool lightFantastic;
		/// <summary>
		/// Throwing out lights IS FANTASTIC!!
		/// </summary>
		public bool LightFantastic
		{
			get { return lightFantastic; }
			set { lightFantastic = value; }
		}

		private Timer stopFlyingTimer;
		/// <summary>
		/// A timer to stop flying.
		/// </summary>
		public Timer StopFlyingTimer
		{
			get { return stopFlyingTimer; }
			private set { stopFlyingTimer = value; }
		}

		private Timer clearHitListTimer;
		/// <summary>
		/// A timer to clear the hit list.
		/// </summary>
		public Timer ClearHitListTimer
		{
			get { return clearHitListTimer; }
			set { clearHitListTimer = value; }
		}

		/// <summary>
		/// Where the player is aiming using the right joystick, the head of the weapon
		/// should be facing that way now!
		/// </summary>
		public float AimDirection
		{
			//      Somewhat real direction + grabbity offset.... Yeah yeah, dumb comment, yeah right. It's not dumb, you'll see in a second
			get { return (-Player.Aim - Tile.HALF_PI) * (1 - ((int)Player.SpriteEffect * 2)); }
		}

		private Sprite aimSprite;

		private Sprite readySprite;
		private float readyGlow;
		private float readyAlpha;
		private int readyGlowChangeValue = 1;

		/// <summary>
		/// Ring buffers of the last BLUR_FADE_TIME attack angles, used for the motion trail.
		/// </summary>
		private float[] blurAngle = new float[BLUR_FADE_TIME];
		private float[] blurAlpha = new float[BLUR_FADE_TIME];
		private int blurPointer;

		/// <summary>
		/// A weapon.
		/// </summary>
		public Weapon(Scenes.BattleScene scene, Vector2 position, Player player)
			: base(scene, position, player)
		{
			Sprite = SpriteLibrary.Get("Player/Weapon");
			aimSprite = SpriteLibrary.Get("Player/Aim");
			readySprite = SpriteLibrary.Get("Player/ManaGlow");
			FrameSpeed = 0;

			head = position;

			StopFlyingTimer = new Timer(GameEngine, this);
			ClearHitListTimer = new Timer(GameEngine, this);

			// Never get detached from the player, even thru all the wild world of warcraft
			player.PositionChanged += Reattach;

			destroyOnHit = false;
			MultipleTargets = true;
			HitTargetOnce = true;
			ExistTime = -1;
			CooldownTime = 0;

			HitSound = "Hit";

			HelpFunctions.Fill(blurAngle, Angle);
			HelpFunctions.Fill(blurAlpha, 0);

			// Runs one update at once so position and head are set before the first draw.
			Update(null);
		}

		/// <summary>
		/// Reattachment
		/// </summary>
		private void Reattach(Tile sender)
		{
			float ar = Player.ArmAngle;
			// The factor (1 - 2 * effect) is 1 unflipped and -1 flipped horizontally, mirroring
			// offsets to the facing side.
			float ang = Tile.HALF_PI + Player.BodyAngle * -(1 - ((int)Player.SpriteEffect * 2));
			// Anchor point: 50 above the player, 20 along the body angle, then 30 back along the
			// arm.
			float ox = Player.Position.X +
				(float)Math.Cos(ang) * 20 -
				(float)Math.Cos(ar) * 30 * (1 - ((int)Player.SpriteEffect * 2));
			float oy = Player.Position.Y - 50 -
				(float)Math.Sin(ang) * 20 +
				(float)Math.Sin(ar) * 30;

			// The anchor is always computed but applied only while attached.
			if (attached)
				Position = new Vector2(ox, oy);
		}

		public override void  OnTimerSignal(Timer timer)
		{
			// The stop timer ends the outbound flight, and the return phase begins next update.
			if (timer == stopFlyingTimer)
				flying = false;
			else if (timer == ClearHitListTimer)
				ClearHitList();

			base.OnTimerSignal(timer);
		}

		public override void Update(GameTime gameTime)
		{
			// Update fade
			if (Attack)
			{
				blurAngle[blurPointer] = Angle;
				// WeaponSpeed 0.1 gives no trail and 0.3 or more gives full alpha.
				blurAlpha[blurPointer] = Math.Min((Player.WeaponSpeed - 0.1f) * 5, 1);

				blurPointer = ++blurPointer % BLUR_FADE_TIME;
			}

			for (int i = 0; i < BLUR_FADE_TIME; i++)
				blurAlpha[i] = HelpFunctions.MoveTowards(blurAlpha[i], 0, 1f / BLUR_FADE_TIME);

			if (Player != null && !Player.IsDestroyed)
			{
				// Damage 20 and weight 50 give 5 + 10 - 5 = 10. Never below 0.
				Pushback = Math.Max(0, 5 + Damage / 2 - weight / 10);

				// I can attack if my owner is attacking and I'm not out of his sword sheath
				Attack = Player.Attacking || !Attached;
				FrameIndex = Player.WeaponImage;

				// If we're attached, move with me my boy
				// Instead of moving with player, move and rotate with the player's arm console adapter bewlew!!..
				// GRROOOOOOARR!!!!
				float ar = Player.ArmAngle;
				float ang = Tile.HALF_PI + Player.BodyAngle * -(1 - ((int)Player.SpriteEffect * 2));
				// Same anchor as Reattach, used here as the return target when detached.
				float ox = Player.Position.X +
					(float)Math.Cos(ang) * 20 -
					(float)Math.Cos(ar) * 30 * (1 - ((int)Player.SpriteEffect * 2));
				float oy = Player.Position.Y - 50 -
					(float)Math.Sin(ang) * 20 +
					(float)Math.Sin(ar) * 30;

				if (attached)
				{
					Reattach(Player);
					SpriteEffect = Player.SpriteEffect;
					swinging = Player.WeaponSwinging;

					if (slam)
					{
						// Movehead towards 0
						if (ar != 0)
						{
							// Moves the arm angle toward 0 by 0.25 per update, snapping to 0
							// within 0.25.
							ar -= 0.25f * Math.Sign(ar);
							if (Math.Abs(ar) <= 0.25f)
								ar = 0;
						}

						// Slam stages: 1 raises the arm to -1.4, 2 swings down to π/4, 3 waits for
						// ground or a grab, then strikes.
						if (slamChange == 1)
						{
							if (Player.ArmAngle > -1.4f)
								Player.ArmAngle -= 0.175f * Player.SpellCastSpeedFactor;
							else
								slamChange = 2;
						}
						else if (slamChange == 2)
						{
							if (Player.ArmAngle < MathHelper.PiOver4)
								Player.ArmAngle += 0.35f;
							else
								slamChange = 3;
						}
						else if (slamChange == 3)
						{
							if (Player.OnGround || Player.Grabbed)
							{
								BattleScene.Shake += Player.Strength * 2;
								slam = false;
								AudioPlayer.PlaySound("Slam", this, 0.85f + Math.Min(0.15f, Player.Strength / 250));

								// I FUCKING CREATED A SHOCKWAVE YOU GUYS DIE!
								for (int i = 0; i < 2; i++)
								{
									ShockWave shockWave = new ShockWave(BattleScene, Player.Position, Player);
									shockWave.Damage = Player.Strength * 3;
									// Strength 10 gives damage 30, so MaxScale is multiplied by
									// 1.25.
									shockWave.MaxScale *= 0.5f + shockWave.Damage / 40;
									shockWave.Pushback = 20 + Player.Strength;

									if (i == 0)
									{
										shockWave.SpriteEffect = SpriteEffects.FlipHorizontally;
										shockWave.Direction = -Tile.HALF_PI;
									}
									else
										shockWave.Direction = Tile.HALF_PI;

									shockWave.Speed = 5 + Player.Strength / 2 + Math.Abs(Player.MoveSpeedX);
									shockWave.DepthValue = Player.DepthValue;
								}

								abilityInUse = false;
								Player.AbilityInUse = false;
							}
						}
					}
					else
						ar = Player.ArmAngle;

					Angle = ar * (-1 + ((int)Player.SpriteEffect * 2));
				}
				else
				{
					swinging = true;
					// Positive flyingSpeed means outbound: it accelerates while flying, then
					// decelerates. Negative means returning: it speeds up by 0.5 until -15, then
					// by 0.1.
					if (flying)
					{
						flyingSpeed += 0.25f * Player.SpellCastSpeedFactor;

						Speed = flyingSpeed;
					}
					else if (flyingSpeed > 0)
					{
						flyingSpeed -= 0.5f * Player.SpellCastSpeedFactor;

						Speed = flyingSpeed;
					}
					else
					{
						if (flyingSpeed > -15)
							flyingSpeed -= 0.5f * Player.SpellCastSpeedFactor;
						else
							flyingSpeed -= 0.1f * Player.SpellCastSpeedFactor;

						Vector2 gotoLocation = new Vector2(ox, oy);

						// Snaps onto the arm when within one step, so it never overshoots.
						if (Vector2.Distance(Position, gotoLocation) <= -flyingSpeed)
						{
							Position = gotoLocation;
							float angleDifference = Math.Abs(Player.ArmAngle * (1 - ((int)Player.SpriteEffect * 2)) - Angle) % MathHelper.TwoPi;
							// Reattaches only once its rotation also lines up with the arm, or the
							// arm reversed.
							if (angleDifference <= -flyingSpeed * 2.5 ||
								(Math.Abs(angleDifference - Math.PI) <= -flyingSpeed * 2.5 && Math.Abs(angleDifference - Math.PI) >= flyingSpeed * 2.5))
							{
								attached = true;
								Player.AbilityInUse = false;
								Speed = 0;
							}
						}
						else
						{
							Speed = -flyingSpeed;
							Direction = HelpFunctions.Angle(Position, gotoLocation);
						}
					}

					// Clear the hit list to opponents
					if (FlyingSpeed >= -0.25f * Player.SpellCastSpeedFactor && FlyingSpeed < 0.25f * Player.SpellCastSpeedFactor)
						ClearHitList();

					// Update wandering sword angle (I drew this myself, so I know why it's like this)
					Angle -= flyingSpeed * 0.04f * spinningMultiplier;
				}

				// Update extra angle
				if (extraAngle < extraAngleGoto)
				{
					extraAngle += 0.1f * Player.SpellCastSpeedFactor;
				}
				else if (extraAngle >= extraAngleGoto)
				{
					if (extraAngleGoto > 0)
					{
						// Shoot the fireball!!
						if (Fireball)
						{
							AudioPlayer.PlaySound("Fireball", this);

							// FIREBALLLLL!!!!!!! :D
							Fireball fireball = new Fireball(BattleScene, head, Player);
							fireball.Damage *= Player.SpellDamageFactor;
							fireball.Pushback = 10 + Damage / 2;
							fireball.ExistTime = 25;
							fireball.ScaleMax = Player.SpellDamageFactor - 0.65f;
							fireball.Speed = 25;
							fireball.Direction = AimDirection;

							// Directions above π are drawn flipped vertically.
							if (fireball.Direction > Math.PI)
								fireball.SpriteEffect = SpriteEffects.FlipVertically;

							fireball.Angle = fireball.Direction - Tile.HALF_PI;

							Fireball = false;
							Player.AbilityInUse = false;
							abilityInUse = false;
							extraAngleGoto = 0;
						}

						// LIGHTING!!!
						if (Lighting)
						{
							AudioPlayer.PlaySound("Lighting", this);

							Lighting strike = new Lighting(BattleScene, head, Player);
							strike.Damage *= Player.SpellDamageFactor;
							strike.Angle = AimDirection - Tile.HALF_PI;

							Lighting = false;
							Player.AbilityInUse = false;
							abilityInUse = false;
							extraAngleGoto = 0;
						}

						if (ChainLighting)
						{
							AudioPlayer.PlaySound("Lighting", this);

							ChainLighting chainLighting = new ChainLighting(BattleScene, head, Player);
							chainLighting.Damage *= Player.SpellDamageFactor;
							// Chains grow with the square root of the damage factor, truncated. A
							// factor of 4 doubles them.
							chainLighting.Chains = (int)(chainLighting.Chains * Math.Sqrt(Player.SpellDamageFactor));
							chainLighting.Angle = AimDirection - Tile.HALF_PI;

							ChainLighting = false;
							Player.AbilityInUse = false;
							abilityInUse = false;
							extraAngleGoto = 0;
						}

						if (LightFantastic)
						{
							if (!GameEngine.Input.Get(Input.CastSpell, InputState.Down, Player.Index) ||
								Player.Mana < GameEngine.GetAbility(Player.Ability).ManaCost)
							{
								LightFantastic = false;
								Player.AbilityInUse = false;
								abilityInUse = false;
								extraAngleGoto = 0;
							}
							else
							{
								AudioPlayer.PlaySound("LightFantastic", this);

								for (int i = 0; i < 4; i++)
								{
									LightFantastic lf = new LightFantastic(BattleScene, head, Player);
									lf.Damage *= Player.SpellDamageFactor;
									lf.ExistTime = 25;
									lf.ScaleMax = Player.SpellDamageFactor - 0.5f;
									lf.Speed = 25;
									// Each light is spread randomly within ±0.4 radians of the
									// aim.
									lf.Direction = AimDirection - 0.4f + (float)GameEngine.Random.NextDouble() * 0.8f;
									lf.Angle = lf.Direction - Tile.HALF_PI;
								}

								Player.Mana -= GameEngine.GetAbility(Abilities.LightFantastic).ManaCost;
								GameEngine.GetPlayerInfo(Player.Index).ManaUsed += GameEngine.GetAbility(Abilities.LightFantastic).ManaCost;
							}
						}
					}
					// Once the goto is reached, the extra twirl decays back to 0.
					extraAngle = Math.Max(0, extraAngle - 0.1f * Player.SpellCastSpeedFactor);
				}

				Angle -= extraAngle * (1 - ((int)Player.SpriteEffect * 2));

				// Gotta update that head!
				ar = Angle - Tile.HALF_PI;
				// The head is the blade tip, `length` along the drawn angle. Spells fired above
				// used the previous update's head.
				head = Position + new Vector2((float)Math.Cos(ar) * length, (float)Math.Sin(ar) * length);
			}

			// Update the ready sprite :)
			readyGlow += 0.05f * readyGlowChangeValue;

			// The glow ping-pongs between 0 and 1, taking 20 updates each way.
			if (readyGlow >= 1) readyGlowChangeValue = -1;
			else if (readyGlow <= 0) readyGlowChangeValue = 1;

			if (Player.Mana >= GameEngine.GetAbility(Player.Ability).ManaCost)
				readyAlpha = HelpFunctions.MoveTowards(readyAlpha, 1, 0.05f);
			else
				readyAlpha = HelpFunctions.MoveTowards(readyAlpha, 0, 0.1f);

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// The main sprite sits in front of the charge glow, and blur marks step further back
			// by index.
			SpriteBatch.Draw(Sprite.Texture, Position, Sprite.GetSourceRectangle(FrameIndex),
				HelpFunctions.ChangeAlpha(Blending, Player.Alpha), Angle, Sprite.GetOrigin(SpriteEffect),
				Scale, SpriteEffect, Player.Depth - 0.0000007f);

			// Draw blur marks
			for (int i = 0; i < BLUR_FADE_TIME; i++)
				SpriteBatch.Draw(Sprite.Texture, Position, Sprite.GetSourceRectangle(FrameIndex),
					HelpFunctions.ChangeAlpha(Blending, Player.Alpha * blurAlpha[i]), blurAngle[i], Sprite.GetOrigin(SpriteEffect),
					Scale, SpriteEffect, Player.Depth - 0.0000008f - 0.0000001f * i);

			// Only draw charge lights if owner is charging
			if (Player.WeaponCharge > 0)
				SpriteBatch.Draw(Sprite.Texture, Position, Sprite.GetSourceRectangle(FrameIndex),
					HelpFunctions.ChangeAlpha(GameEngine.GetColor(Player.Index), Player.WeaponCharge / 200), Angle,
					Sprite.GetOrigin(SpriteEffect),	Scale * (1 + Player.WeaponCharge / 200), SpriteEffect,
					Player.Depth - 0.0000008f);

			// The aim marker shows only while attached, 65 above the player. It is bright when the
			// ability is affordable and faint otherwise.
			if (attached)
			{
				SpriteBatch.Draw(aimSprite.Texture, new Vector2(Player.Position.X, Player.Position.Y - 65),
					aimSprite.GetSourceRectangle(0), HelpFunctions.ChangeAlpha(GameEngine.GetColor(Player.Index),
						Player.Mana >= GameEngine.GetAbility(Player.Ability).ManaCost ? 0.85f : 0.15f),
					AimDirection, aimSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Tile.GetDepth(-95));
			}
		}
	}
}
