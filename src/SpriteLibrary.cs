using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace TheDefender2
{
	/// <summary>
	/// Loads all sprites and references them through a path string.  The sprite paths are relative to the "Sprites" folder.
	/// Each sprite has a natural origin that can be modified.  Each sprite also has a bounding box that represents a collision
	/// area the smallest rectangle that contains all collision pixels.
	/// </summary>
	public class SpriteLibrary
	{
		#region Enums

		/// <summary>
		/// What to modify when changing the origin of a sprite.
		/// </summary>
		public enum Change
		{
			X,
			Y
		}

		/// <summary>
		/// Starting point on the x or y axis.
		/// </summary>
		private enum OriginStart
		{
			Zero,
			Start,
			Middle,
			End
		}

		/// <summary>
		/// In relative to what when adjusting a sprite origin, useful for
		/// things like ratios and to translate the sprite to the image.
		/// </summary>
		public enum Relative
		{
			BoundingWidth,
			BoundingHeight,
			TextureWidth,
			TextureHeight,
		}
		#endregion

		#region Variables

		/// <summary>
		/// Locks control of nextToLoad counter.
		/// </summary>
		private readonly object locker = new object();

		/// <summary>
		/// Locks content loading and access to the sprite dictionaries.
		/// </summary>
		private readonly object syncLock = new object();

		/// <summary>
		/// Number of workers we are using
		/// </summary>
		private const int WORKERS = 4;

		/// <summary>
		/// The core worker threads
		/// </summary>
		private Thread[] loaderThreads = new Thread[WORKERS];

		/// <summary>
		/// Whether the threads have finished their work
		/// </summary>
		private AutoResetEvent[] workFinishedEvents = new AutoResetEvent[WORKERS];

		/// <summary>
		/// Number of threads finished.
		/// </summary>
		private int finishedThreads = 0;

		/// <summary>
		/// Which file is next to load.
		/// </summary>
		private int nextToCheck = 0;

		/// <summary>
		/// The processors we are trying to use
		/// </summary>
		private int[] affinityIds = { 1, 3, 4, 5 };

		/// <summary>
		/// A reference to the game.
		/// </summary>
		private Game engine;

		/// <summary>
		/// All sprites.  Index is the path of the sprite, relative to the "Sprites" folder, no extension.
		/// </summary>
		private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		/// <summary>
		/// Reverse of the dictionary above, so we can get the path from a sprite
		/// </summary>
		private Dictionary<Sprite, string> spritePaths = new Dictionary<Sprite, string>();

		/// <summary>
		/// Alpha above which a pixel counts as opaque when creating a mask.
		/// </summary>
		public const int ALPHA_THRESHOLD = 124;

		/// <summary>
		/// A list of data about how to load sprites.  The actual loading
		/// takes place after all the sprites have been listed for loading.
		/// </summary>
		private List<SpriteLoadingInformation> toLoad = new List<SpriteLoadingInformation>();

		#endregion

		#region Init

		
		public SpriteLibrary(Game engine)
		{
			this.engine = engine;
			// No sprite is represented by this image
			LoadSprite("NoSprite");
			LoadSprite("CursorWhite", OriginStart.Middle);
			// Used to do drawing special effects and such
			LoadSprite("Rectangle");
		}
		/// <summary>
		/// Load all the sprites.  Load speed benefits from being in PNG format.
		/// </summary>
		public void LoadContent()
		{
			LoadSprite("SoundSettingsIcon", OriginStart.Middle);
			LoadSprite("MusicSettingsIcon", OriginStart.Middle);
			LoadSprite("OffIcon", OriginStart.Middle);

			LoadSprite("Menu/Closer", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(170, Change.X), new OriginModification(170, Change.Y) });

			LoadSprite("Menu/SplitMoneyEvenlyBox", OriginStart.Zero, OriginStart.Zero, null, 2);
			LoadSprite("Menu/Difficulties", OriginStart.Zero, OriginStart.Zero, null, 3);
			LoadSprite("Menu/StartStates", OriginStart.Zero, OriginStart.Zero, null, 5);
			LoadSprite("NameTag", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(10, Change.Y) });

			LoadSprite("Player/Mask", OriginStart.Middle, OriginStart.End);
			LoadSprite("Player/Arm", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(56, Change.X), new OriginModification(21, Change.Y) }, 6);
			LoadSprite("Player/Body", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(15, Change.X), new OriginModification(40, Change.Y) }, 6);
			LoadSprite("Player/Cape", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(45, Change.X), new OriginModification(90, Change.Y) }, 6);
			LoadSprite("Player/CapeBackground", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(45, Change.X), new OriginModification(90, Change.Y) }, 6);
			LoadSprite("Player/Leg", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(27, Change.X), new OriginModification(10, Change.Y) }, 6);
			LoadSprite("Player/Weapon", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(55, Change.X), new OriginModification(213, Change.Y) }, 6,
				new Rectangle(0, 0, 100, 210));
			LoadSprite("Player/Shoulder", OriginStart.Middle);
			LoadSprite("Player/Aim", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(25, Change.X), new OriginModification(150, Change.Y) }, 2);
			LoadSprite("Player/ManaGlow", OriginStart.Middle, OriginStart.End);
			LoadSprite("HealingLight", OriginStart.Middle, OriginStart.Middle);
			LoadSprite("Castle", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(50, Change.X), new OriginModification(550, Change.Y) }, 1, new Rectangle(85, 115, 430, 60));
			LoadSprite("CastleTop", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(50, Change.X), new OriginModification(550, Change.Y) });
			LoadSprite("Stair", OriginStart.Zero, OriginStart.End,
				new[] { new OriginModification(50, Change.X) }, 2);
			LoadSprite("WatchfulEye", OriginStart.Middle, OriginStart.End);
			LoadSprite("Iris", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(5, Change.X), new OriginModification(13, Change.Y) });
			LoadSprite("Bar", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(20, Change.X), new OriginModification(40, Change.Y) }, 3);
			LoadSprite("TopBar", OriginStart.Zero, OriginStart.Zero, null, 2);
			LoadSprite("AbilityImage", OriginStart.Middle, OriginStart.End, null, 14);
			LoadSprite("AbilityTextBackground", OriginStart.Middle, OriginStart.Start);
			LoadSprite("Money", OriginStart.Middle, OriginStart.End);
			LoadSprite("Tree", OriginStart.Middle, OriginStart.End, new[] { new OriginModification(-10, Change.Y) });
			LoadSprite("CheapSheep", OriginStart.Middle, OriginStart.End, null, 2);
			LoadSprite("Clouds", OriginStart.Middle, OriginStart.End, null, 3);
			LoadSprite("Butterfly", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(15, Change.X), new OriginModification(20, Change.Y) }, 4);
			LoadSprite("HelpBackground", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(125, Change.X), new OriginModification(15, Change.Y) });
			LoadSprite("Tombstone", OriginStart.Middle, OriginStart.End);
			LoadSprite("ResurrectLight", OriginStart.Middle, OriginStart.End);
			LoadSprite("Moon", OriginStart.Middle);
			LoadSprite("Blood", OriginStart.Middle);
			LoadSprite("Dirt", OriginStart.Middle);
			LoadSprite("GhostPart", OriginStart.Middle);
			LoadSprite("Wave", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(125, Change.X), new OriginModification(50, Change.Y) });
			LoadSprite("BossTexts", OriginStart.Middle, OriginStart.Zero,
				new[] { new OriginModification(60, Change.Y) }, 1, 5);
			LoadSprite("WaveNumbers", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(35, Change.X), new OriginModification(50, Change.Y) }, 10);
			LoadSprite("ShoppingTime", OriginStart.Middle);
			LoadSprite("Numbers", OriginStart.Middle, OriginStart.End, null, 10);
			LoadSprite("Immune", OriginStart.Middle, OriginStart.End);
			LoadSprite("EndingSequence", OriginStart.Zero, OriginStart.Zero, null, 4);
			LoadSprite("Logo", OriginStart.Middle);
			LoadSprite("Shop/Ready", OriginStart.Middle, OriginStart.Middle);
			LoadSprite("Shop/AttributeBackground");
			LoadSprite("Shop/Buttons", OriginStart.Middle, OriginStart.Middle, null, 4);
			LoadSprite("Shop/InfoBox", OriginStart.Start, OriginStart.Start, null, 2);
			LoadSprite("Shop/InfoBoxLarge", OriginStart.Start, OriginStart.Start, null, 2);
			LoadSprite("Shop/StatsNames", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Shop/TabPointer", OriginStart.Middle, OriginStart.End);
			LoadSprite("Shop/MedalTitles", OriginStart.Zero, OriginStart.Zero, null, 1, 12);
			LoadSprite("Shop/Medals", OriginStart.Middle, OriginStart.Middle, null, 1, 13);
			// Projectiles
			LoadSprite("Bullets/Fireball", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(250, Change.X), new OriginModification(50, Change.Y) });
			LoadSprite("Bullets/LeapFlame", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(10, Change.X), new OriginModification(150, Change.Y) });
			LoadSprite("Bullets/Lighting", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(-50, Change.X), new OriginModification(112, Change.Y) });
			LoadSprite("Bullets/ShockWave", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(50, Change.X), new OriginModification(250, Change.Y) });
			LoadSprite("Bullets/ChainLighting", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(3, Change.X), new OriginModification(53, Change.Y) });
			LoadSprite("Bullets/LightFantastic", OriginStart.Zero, OriginStart.Middle);
			LoadSprite("Bullets/LightingShield", OriginStart.Middle, OriginStart.Middle);
			LoadSprite("Bullets/Brightling", OriginStart.Middle, OriginStart.Middle);
			LoadSprite("Bullets/Arrow", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(20, Change.X), new OriginModification(35, Change.Y) }, 2, new Rectangle(15, 10, 10, 5));
			LoadSprite("Bullets/CannonBolt", OriginStart.Middle, OriginStart.End);
			LoadSprite("SoundWave", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(30, Change.X), new OriginModification(75, Change.Y) });

			// Units
			LoadSprite("Units/Archer", OriginStart.Middle, OriginStart.End);
			LoadSprite("Units/ArcherBow", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(46, Change.X), new OriginModification(23, Change.Y) }, 4);
			LoadSprite("Units/Cannon", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(55, Change.X), new OriginModification(20, Change.Y) }, 2);
			LoadSprite("Units/Wizard", OriginStart.Middle, OriginStart.End);
			LoadSprite("Units/WizardArm", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(68, Change.X), new OriginModification(78, Change.Y) });

			// Enemies
			LoadSprite("Enemies/Ghost", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Nightmare", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Handsy", OriginStart.Middle, OriginStart.End,
				new[] { new OriginModification(5, Change.X) }, 2);
			LoadSprite("Enemies/Spite", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(70, Change.X), new OriginModification(50, Change.Y) }, 3);
			LoadSprite("Enemies/Spiteling", OriginStart.Middle, OriginStart.Middle, null, 2);
			LoadSprite("Enemies/Stinger", OriginStart.Middle);
			LoadSprite("Enemies/Stiggy", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(35, Change.X), new OriginModification(45, Change.Y) }, 3);
			LoadSprite("Enemies/StiggyEgg", OriginStart.Middle);
			LoadSprite("Enemies/Turtlo", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Faddy", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Shady", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Telephony", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(45, Change.X), new OriginModification(90, Change.Y) }, 3);
			LoadSprite("Ring", OriginStart.Middle);
			LoadSprite("Enemies/Phasey", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Biffy", OriginStart.Middle, OriginStart.Middle, null, 3);
			LoadSprite("Enemies/Walker", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(65, Change.X), new OriginModification(160, Change.Y) }, 2);
			LoadSprite("Enemies/WalkerLeg", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(25, Change.X), new OriginModification(50, Change.Y) }, 3);
			LoadSprite("Enemies/Hangten", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(150, Change.X), new OriginModification(65, Change.Y) }, 4);
			LoadSprite("Enemies/HangtenArm", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(25, Change.X), new OriginModification(37, Change.Y) });
			LoadSprite("Enemies/HangtenHand", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(35, Change.X), new OriginModification(85, Change.Y) });
			LoadSprite("Enemies/Soucanze", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(100, Change.X), new OriginModification(100, Change.Y) }, 2);
			LoadSprite("Enemies/SoucanzeEye", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(20, Change.X), new OriginModification(27, Change.Y) });
			LoadSprite("Enemies/SoucanzeEyeIris", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(-1, Change.X), new OriginModification(7, Change.Y) });
			LoadSprite("Glow", OriginStart.Middle);
			LoadSprite("Enemies/Lazor", OriginStart.Start, OriginStart.Middle);
			LoadSprite("Laser", OriginStart.Middle, OriginStart.End);
			LoadSprite("Enemies/Enorm", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(100, Change.X), new OriginModification(200, Change.Y) }, 4);
			LoadSprite("Enemies/Poison", OriginStart.Start, OriginStart.Middle);

			LoadSprite("Enemies/TheMuunPlate", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(250, Change.X), new OriginModification(40, Change.Y) });
			LoadSprite("Enemies/TheMuunBody", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(50, Change.X), new OriginModification(275, Change.Y) });
			LoadSprite("Enemies/TheMuunHead", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(250, Change.X), new OriginModification(345, Change.Y) }, 4, 1,
				new Rectangle(150, 150, 200, 225));
			LoadSprite("Enemies/TheMuunEye", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(250, Change.X), new OriginModification(345, Change.Y) });
			LoadSprite("Enemies/TheMuunIris", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(5, Change.X), new OriginModification(17, Change.Y) });
			LoadSprite("Enemies/TheMuunShoulder", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(75, Change.X), new OriginModification(110, Change.Y) });
			LoadSprite("Enemies/TheMuunArm", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(75, Change.X), new OriginModification(100, Change.Y) });
			LoadSprite("Enemies/TheMuunArmBall", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(75, Change.X), new OriginModification(75, Change.Y) });
			LoadSprite("Enemies/TheMuunHand", OriginStart.Zero, OriginStart.Zero,
				new[] { new OriginModification(20, Change.X), new OriginModification(75, Change.Y) });

			// Effects
			LoadSprite("Darkness", OriginStart.Middle);

			// Load everything that hasn't been loaded.
			foreach (string folderPath in GetFolders())
			{
				foreach (string spritePath in GetTexturesInFolder(folderPath))
				{
					if (toLoad.Any(x => x.SpritePath == spritePath) == false)
						LoadSprite(spritePath);
				}

				foreach (string spritePath in GetTexturesInFolder(""))
				{
					if (toLoad.Any(x => x.SpritePath == spritePath) == false)
						LoadSprite(spritePath);
				}
			}
			// Spawn worker threads
			for (int i = 0; i < WORKERS; i++)
			{
				//make a loop-local copy
				int workerIndex = i;
				loaderThreads[i] = new Thread(() => { LoadSprites(workerIndex); });
				workFinishedEvents[i] = new AutoResetEvent(false);
				loaderThreads[i].IsBackground = true;
				loaderThreads[i].Start();
			}
		}


		public bool IsFinishedLoading
		{
			get
			{
				lock(locker)
				{
					return finishedThreads == WORKERS;
				}
			}
		}
		/// <summary>
		/// Returns one file to load.
		/// </summary>
		private int GetNextToCheck()
		{
			int next;
			lock (locker)
			{
				next = nextToCheck;
				nextToCheck += 1;
			}
			return next;
		}

		/// <summary>
		/// Worker loop that loads queued sprites until none are left.
		/// </summary>
		private void LoadSprites(int workerIndex)
		{
#if XBOX
			Thread.CurrentThread.SetProcessorAffinity(new[] { affinityIds[workerIndex] });
#endif

			int next;
			while ((next = GetNextToCheck()) < toLoad.Count)
			{
				AddSprite(toLoad[next]);
			}
			workFinishedEvents[workerIndex].Set();
			lock(locker)
			{
				finishedThreads += 1;
			}
		}
		/// <summary>
		/// Returns the names of the folders in the sprites folder.
		/// </summary>
		private List<string> GetFolders()
		{
			List<string> folders = new List<string>();

			// Start with a section of code that makes sure we have the right info loaded
			DirectoryInfo dir = new DirectoryInfo(engine.Content.RootDirectory + "/Sprites");
			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException();
			}

			DirectoryInfo[] dirs = dir.GetDirectories("*");

			// Convert the array to a list
			foreach (DirectoryInfo subDir in dirs)
			{
				folders.Add(subDir.FullName.Substring(subDir.FullName.IndexOf("Sprites") + 8).Replace('\\', '/'));
			}

			return folders;
		}

		/// <summary>
		/// Returns a list of all files in a folder.  Relative to the "Sprites" folder.
		/// </summary>
		private List<string> GetTexturesInFolder(string folderPath)
		{
			List<string> textures = new List<string>();

			// Start with a section of code that makes sure we have the right info loaded
			DirectoryInfo dir = new DirectoryInfo(engine.Content.RootDirectory + "/Sprites/" + folderPath);
			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException();
			}

			FileInfo[] files = dir.GetFiles("*.xnb");

			foreach (FileInfo file in files)
			{
				string name = file.Name.Replace(".xnb", "");

				if (folderPath.Equals(""))
					textures.Add(name);
				else
					textures.Add(folderPath + "/" + name);
			}

			return textures;
		}

		/// <summary>
		/// Create a sprite and add it to the sprite list.  Also determines the origin, bounds of the
		/// collision area, and edits the bounding area geometry.
		/// </summary>
		private void AddSprite(SpriteLoadingInformation info)
		{
			// Content loading must not run on more than one thread at a time
			Texture2D texture2D;
			lock (syncLock)
			{
				texture2D = engine.Content.Load<Texture2D>("Sprites/" + info.SpritePath);
			}

			// Get the collision rectangle based on the pixel data in the texture and whether or not
			// we are using the natural area or a specified area.
			Rectangle collisionArea;
			if (info.BoundingBoxArea == Sprite.MINIMAL_BOUNDING_BOX)
			{
				collisionArea = Sprite.GetMinimalBoundingBox(texture2D,
					new Rectangle(0, 0, texture2D.Width / info.StripColumns, texture2D.Height / info.StripRows));
			}
			else
			{
				collisionArea = Sprite.GetMinimalBoundingBox(texture2D, info.BoundingBoxArea);
			}

			int originXPos = 0;
			int originYPos = 0;

			// Update the origin based on how we want the xPos and yPos to start
			switch (info.OriginStartX)
			{
				case OriginStart.Start:
					originXPos = collisionArea.X;
					break;
				case OriginStart.Middle:
					originXPos = collisionArea.X + collisionArea.Width / 2;
					break;
				case OriginStart.End:
					originXPos = collisionArea.X + collisionArea.Width;
					break;
			}
			switch (info.OriginStartY)
			{
				case OriginStart.Start:
					originYPos = collisionArea.Y;
					break;
				case OriginStart.Middle:
					originYPos = collisionArea.Y + collisionArea.Height/2;
					break;
				case OriginStart.End:
					originYPos = collisionArea.Y + collisionArea.Height;
					break;
			}

			// Update the position of the origin based on the modifications to make.
			if (info.OriginModifications != null)
			{
				foreach (OriginModification mod in info.OriginModifications)
				{
					if (mod.ChangeVariable == Change.X)
					{
						if (mod.Relative == Relative.BoundingWidth)
						{
							originXPos += (int)(mod.ChangePercent * collisionArea.Width) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.BoundingHeight)
						{
							originXPos += (int)(mod.ChangePercent * collisionArea.Height) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.TextureWidth)
						{
							originXPos += (int)(mod.ChangePercent * texture2D.Width) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.TextureHeight)
						{
							originXPos += (int)(mod.ChangePercent * texture2D.Height) + mod.ChangeValue;
						}
					}
					else if (mod.ChangeVariable == Change.Y)
					{
						if (mod.Relative == Relative.BoundingWidth)
						{
							originYPos += (int)(mod.ChangePercent * collisionArea.Width) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.BoundingHeight)
						{
							originYPos += (int)(mod.ChangePercent * collisionArea.Height) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.TextureWidth)
						{
							originYPos += (int)(mod.ChangePercent * texture2D.Width) + mod.ChangeValue;
						}
						else if (mod.Relative == Relative.TextureHeight)
						{
							originYPos += (int)(mod.ChangePercent * texture2D.Height) + mod.ChangeValue;
						}
					}
				}
			}

			// Add the sprite to the list
			{
				Sprite sprite = new Sprite(texture2D, new Vector2(originXPos, originYPos), info.BoundingBoxArea, info.StripColumns, info.StripRows);
				info.SpritePath = info.SpritePath.ToLower();
				lock (syncLock)
				{
					sprites.Add(info.SpritePath, sprite);
					spritePaths.Add(sprite, info.SpritePath);
				}
			}
		}

		/// <summary>
		/// Loads a sprite by its path (relative to the "Sprites" folder, color palette, and origin.  Also sets the boundscollision area.
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY, OriginModification[] mods,
			int columns, int rows, Rectangle boundingBoxArea)
		{
			if (sprites.ContainsKey(spritePath.ToLower())) throw new InvalidOperationException("The sprite has already been loaded.");

			SpriteLoadingInformation info = new SpriteLoadingInformation()
			{
				SpritePath = spritePath,
				OriginStartX = originStartX,
				OriginStartY = originStartY,
				OriginModifications = mods,
				StripColumns = columns,
				StripRows = rows,
				BoundingBoxArea = boundingBoxArea
			};
			toLoad.Add(info);
		}
		/// <summary>
		/// Loads a sprite by its path (relative to the "Sprites" folder, color palette, and origin.  Also sets the boundscollision area.
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY, OriginModification[] mods,
			int frames,
			Rectangle boundingBoxArea)
		{
			LoadSprite(spritePath, originStartX, originStartY, mods, frames, 1, boundingBoxArea);
		}
		/// <summary>
		/// Loads a sprite by its path (relative to the "Sprites" folder, color palette, and origin.  Also sets the boundscollision area.
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY, OriginModification[] mods, int columns, int rows)
		{
			LoadSprite(spritePath, originStartX, originStartY, mods, columns, rows, Sprite.MINIMAL_BOUNDING_BOX);
		}

		/// <summary>
		/// Same as above but has default bound size
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY, OriginModification[] mods, int frames)
		{
			LoadSprite(spritePath, originStartX, originStartY, mods, frames, 1, Sprite.MINIMAL_BOUNDING_BOX);
		}
		/// <summary>
		/// Same as above but has default bound size
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY, OriginModification[] mods)
		{
			LoadSprite(spritePath, originStartX, originStartY, mods, 1, Sprite.MINIMAL_BOUNDING_BOX);
		}

		/// <summary>
		/// Same as above but has default bound size
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStartX, OriginStart originStartY)
		{
			LoadSprite(spritePath, originStartX, originStartY, new OriginModification[0]);
		}
		/// <summary>
		/// Same as above but has default bound size
		/// </summary>
		private void LoadSprite(string spritePath, OriginStart originStart)
		{
			LoadSprite(spritePath, originStart, originStart);
		}

		/// <summary>
		/// Same as above but has default bound size
		/// </summary>
		private void LoadSprite(string spritePath)
		{
			LoadSprite(spritePath, OriginStart.Zero);
		}

		/// <summary>
		/// Converts a sprite texture from a rgba palette to a white palette.
		/// </summary>
		private Texture2D CreateMask(Texture2D texture)
		{
			Color[] data2D = new Color[texture.Width * texture.Height];
			texture.GetData(data2D);

			// Set non-alpha pixels to pure white
			for (int i = 0; i < data2D.Length; i++)
			{
				if (data2D[i].A > ALPHA_THRESHOLD)
				{
					data2D[i] = Color.White;
				}
				else
				{
					data2D[i] = Color.Transparent;
				}

			}

			// Create a new texture with the modified data
			Texture2D mask = new Texture2D(engine.GraphicsDevice, texture.Width, texture.Height);
			mask.SetData(data2D);

			return mask;
		}

		/// <summary>
		/// Returns the sprite loaded from the given path.
		/// </summary>
		public Sprite Get(string path)
		{
			if (sprites.Keys.Contains(path.ToLower())) return sprites[path.ToLower()];
			throw new IndexOutOfRangeException("No sprite found with the path: " + path);
		}

		public string GetPath(Sprite sprite)
		{
			string path;
			spritePaths.TryGetValue(sprite, out path);
			if (path == null) throw new IndexOutOfRangeException("Cannot find a the sprite you're looking for.");
			return path;
		}

		private struct OriginModification
		{
			public int ChangeValue;
			public float ChangePercent;
			public Change ChangeVariable;
			public Relative Relative;

			public OriginModification(int changeValue, Change changeVariable)
			{
				ChangeValue = changeValue;
				ChangeVariable = changeVariable;
				Relative = Relative.BoundingWidth;
				ChangePercent = 0;
			}

			public OriginModification(float changePercent, Change changeVariable, Relative relative)
			{
				ChangePercent = changePercent;
				ChangeVariable = changeVariable;
				Relative = relative;
				ChangeValue = 0;
			}
		}
		private struct SpriteLoadingInformation
		{
			public string SpritePath;
			public OriginStart OriginStartX;
			public OriginStart OriginStartY;
			public OriginModification[] OriginModifications;
			public int StripColumns;
			public int StripRows;
			public Rectangle BoundingBoxArea;
		}
		#endregion
	}
}
