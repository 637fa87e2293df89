namespace PRIVEVIO {
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using MahjongChampions;

	/// <summary>
	/// Scene-persistent singleton that owns the run: hero setup, per-level init, turn hand-off
	/// between player and enemies, FOV and Dijkstra distance maps.
	/// </summary>
	public class GameManager : MonoBehaviour {
		public static GameManager instance;
		public BoardManager boardScript;
		public EnemyManager enemyManagerScript;
		public ItemManager itemManagerScript;
		public UIManager uiManagerScript;

		[Header("Player Prefab")]
		public static CharacterDefinition characterDefinition;                //Holds the character prefab that the player has selected in the main menu
		public GameObject playerTile;
		public GameObject player;
		public float attackModifier;
		public float utilityModifier;
		public float luckModifier;
		public int healthPoints = 20;

		[Header("Potion Prefabs")]
		public List<GameObject> potionPrefabs;
		public List<Sprite> potionIcons;
		public List<GameObject> potionExplosions;

		[Header("Active Scroll Variables")]
		public bool scrollOfChallengeRead = false;
		public bool scrollOfVengeanceRead = false;

		[Header("Attack UI Variables")]
		public GameObject textAttackInfoPrefab;

		[Header("UI Variables")]
		public Color dodgeColor;
		public Color attackColor;
		public Color healthColor;

		[Header("Debug Variable")]
		public bool debug;

		[HideInInspector]
		public CameraFollow cameraFollowScript;

		[Header("Voxel particles")]
		public GameObject voxelPS;
		[HideInInspector]
		public int numberOfPotionsOfStrengthSpawned = 0;

		[Header("Unidentified Names")]
		public string[] unidentifiedNames;

		[Header("Player Particles")]
		public GameObject potionOfStrengthParticles;
		public GameObject levelUpParticles;
		public GameObject levelCompletedParticles;
		public GameObject itemSparkleParticles;

		[Header("Object Materials")]
		public Material mat1;
		public Material mat2;
		public Material normalMaterial;
		public Material damageMaterial;
		public Material criticalMaterial;

		[HideInInspector]
		public List<TileObject> tileObjectList;              //Holds all of the tile objects spawned on the current level.

		[HideInInspector]
		public bool playersTurn = true;                     //Boolean to check if it's players turn, hidden in inspector but public.
		public float turnDelay = .1f;                       //Delay between each Player turn.				

		[Header("FOV Variables")]
		public int radius = 8;

		[HideInInspector]
		public List<Enemy> enemies = new List<Enemy>();     ///Holds a list of the enemies in the level.

		[HideInInspector]
		public float levelInitTime;
		[HideInInspector]
		public float levelInitDelay = 2f;
		[HideInInspector]
		public int level;                                   //Current level number, expressed in game as "LEVEL 1".
		[HideInInspector]
		public int numberOfEnemiesSpawned;
		private bool enemiesMoving;                         //Boolean to check if enemies are moving.
		[HideInInspector]
		public bool doingSetup;                             //Boolean to check if we're setting up board, prevent Player from moving during setup.

		[HideInInspector]
		public int numberOfEnemiesMoving;                   //Counter that counts the number of enemies that are currently active
		[HideInInspector]
		public string causeOfDeathStr = string.Empty;				//String containing the cause of death for the player;

		[HideInInspector]
		public List<Coord> path = new List<Coord>();

		[HideInInspector]
		public int[,] dijkstraPlayer;				//Dijkstra map
		[HideInInspector]
		public int[,] dijkstraAutoExplorePlayer;	//Dijkstra map of unvisited tiles
		[HideInInspector]
		public bool[,] dijkstraVisitedTiles;				//Boolean if tile has been visited during map generation
		[HideInInspector]
		public int[,] itemsOnBoard;
		public const int DMAX = 100000;

		[Header("Blocking Layer")]
		public LayerMask blockingLayer;

		[HideInInspector]
		public bool gotVisibleEnemies;
		[HideInInspector]
		public int numberOfBossesAlive;

		[Header("Dungeon Themes")]
		public PRIVEVIODungeonTheme[] dungeonThemes;

		[HideInInspector]
		public bool foundExit;
		[HideInInspector]
		public Coord exitCoord;
		[HideInInspector]
		public bool allTilesVisited;

		[Header("Music")]
		public AudioClip mainMenuMusic;
		public AudioClip gameMusic;
		public AudioClip powerUpPOS;
		public AudioClip powerUPLevel;
		public AudioClip pickupItem;
		[Header("Audio")]
		public AudioClip audioPlayerDie;

		[Header("Tips")]
		public string[] tips;

		[Header("Weapon Explosion")]
		public GameObject weaponExplosion;

		[HideInInspector]
		public float enemyRangedAttackDelay;

		[Header("Scouting Report Variables")]
		public int timeOnLevel;
		public int numberOfScoutingReportsCompleted = 0;
		public int startingScoutingReportDuration = 120;
		public int scoutingReportDuration = 60;
		public int scoutingReportDecreaseRate = 1;
		public int numberOfTurnsCompleted = 0;

		[Header("Scouting Report Sound")]
		public AudioClip scoutingReportClip;

		/// <summary>
		/// Octant transform table read as four rows of eight: row 0 is xx, row 1 xy, row 2 yx, row
		/// 3 yy, indexed by octant in CalculateFOV.
		/// </summary>
		int[] mult = {
            1,0,0,-1,-1,0,0,1,
            0,1,-1,0,0,-1,1,0,
            0,1,1,0,0,-1,-1,0,
            1,0,0,1,-1,0,0,-1
        };

		[HideInInspector]
		public float[,] lightmap;
		public bool[,] visitedTiles;

		//List used for dijkstra algorithm
		private List<Coord> toVisitTiles = new List<Coord>();

		//Awake is always called before any Start functions
		void Awake() {
			//Check if instance already exists
			if (instance == null)
				//if not, set instance to this
				instance = this;
			//If instance already exists and it's not this:
			else if (instance != this) {
				//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
				Destroy(gameObject);
				// Return so the duplicate does not create a second player or restart music before
				// being destroyed.
				return;
			}

			//Sets this to not be destroyed when reloading scene
			DontDestroyOnLoad(gameObject);

			//To start a new run, reset the dungeon level counter.
			level = 0;

			//Start game music
			SoundManager.instance.musicSource.clip = gameMusic;
			SoundManager.instance.musicSource.Play();

			//set tile prefab to selected character
			playerTile = characterDefinition.characterPrefab;
			//set attack modifier
			attackModifier = 0.5f + 0.5f * (characterDefinition.strength / 3f);
			//set utility modifier
			utilityModifier = 0.5f + 0.5f * (characterDefinition.Utility / 3f);
			//set luck modifier
			luckModifier = 0.5f + 0.5f * (characterDefinition.Luck / 3f);

			//Create the player
			player = Instantiate(playerTile);
			player.transform.parent = transform;
			player.GetComponent<TileObject>().isVisible = true;
			player.GetComponent<Player>().entityName = characterDefinition.characterName;
			enemies = new List<Enemy>();

			//Get a component reference to the attached BoardManager script
			boardScript = GetComponent<BoardManager>();
			enemyManagerScript = GetComponent<EnemyManager>();
			itemManagerScript = GetComponent<ItemManager>();

			//Potion manager
			for (int i = 0; i < itemManagerScript.items.Length; i++) {
				if (itemManagerScript.items[i].type == ItemManager.ItemTypes.POTION) {
					int j = UnityEngine.Random.Range(0, potionPrefabs.Count);
					itemManagerScript.items[i].itemPrefab = potionPrefabs[j];
					itemManagerScript.items[i].itemImage = potionIcons[j];
					itemManagerScript.items[i].potionExplosionPE = potionExplosions[j];
					// Removing the chosen entry keeps two potions from sharing a look, and
					// consumes the inspector lists for this run.
					potionPrefabs.RemoveAt(j);
					potionIcons.RemoveAt(j);
					potionExplosions.RemoveAt(j);
				}
			}

			//Set identified to false for all potions and scrolls
			for (int i = 0; i < itemManagerScript.items.Length; i++) {
				if (itemManagerScript.items[i].type == ItemManager.ItemTypes.SCROLL || itemManagerScript.items[i].type == ItemManager.ItemTypes.POTION)
					itemManagerScript.items[i].identified = false;
			}
			//assign shuffled names
			unidentifiedNames = Utility.ShuffleArray(unidentifiedNames, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
			int unknownNameIndex = 0;
			for (int i = 0; i < itemManagerScript.items.Length; i++) {
				if (itemManagerScript.items[i].type == ItemManager.ItemTypes.SCROLL || itemManagerScript.items[i].type == ItemManager.ItemTypes.POTION) {
					itemManagerScript.items[i].unidentifiedName = unidentifiedNames[unknownNameIndex];
					unknownNameIndex++;
				}
			}

			uiManagerScript = GetComponent<UIManager>();
			uiManagerScript.SetUpInfoText();
			uiManagerScript.ClearInfoText();

			tileObjectList = new List<TileObject>();
		}

		//Initializes the game for each level.
		void InitGame() {
			//Get PRIVEVIODungeon theme
			int index = (instance.level - 1) / 5;
			if(index > dungeonThemes.Length - 1) {
				index = UnityEngine.Random.Range(0, dungeonThemes.Length);
			}
			boardScript.dungeonTheme = dungeonThemes[index];

			//reset stuff
			instance.foundExit = false;
			instance.uiManagerScript.goToExitButton.SetActive(false);
			this.allTilesVisited = false;
			tileObjectList.Clear();
			TileObject.INDEX = 0;
			GC.Collect();
			numberOfEnemiesSpawned = 0;
			scrollOfChallengeRead = false;

			// Blocks FixedUpdate from running the enemy turn until setup completes.
			doingSetup = true;
			levelInitTime = Time.realtimeSinceStartup;

			//Set level number text
			uiManagerScript.SetLevelNumberText("LEVEL " + level);

			//Clear any Enemy objects in our List to prepare for next level.
			RemoveAllEnemies();

			//Set up the board for the current level.
			boardScript.SetupScene(level);

			//scouting report mechanics
			timeOnLevel = 0;
			scoutingReportDuration = startingScoutingReportDuration;
			numberOfScoutingReportsCompleted = 0;
			scoutingReportDecreaseRate = 1;
			numberOfTurnsCompleted = 0;
			Player.instance.consumeTurnIndex = 0;
			uiManagerScript.scoutingReportText.text = "SCOUTING REPORT IN:" + scoutingReportDuration + " TURNS (DANGER LEVEL:1)";
		}


		private void FixedUpdate() {
			// Enemy turn runs only while it is not the player's turn, setup is over and no message
			// is showing.
			if (playersTurn || doingSetup || uiManagerScript.msgCanvas.activeSelf)
				return;

			//wait for player anim to finish
			if (Player.instance.moveDelay > 0) {
				Player.instance.moveDelay -= Time.deltaTime;
				return;
			}


			// Enemies are told to move once per turn; later frames only wait on
			// numberOfEnemiesMoving reaching zero.
			if (!enemiesMoving) {
				//allow enemies to move
				for (int i = 0; i < enemies.Count; i++) {
					enemies[i].MoveEnemy();
				}
				enemiesMoving = true;
			}

			//wait for all enemies to move
			if (numberOfEnemiesMoving > 0) {
				return;
			}
			//wait for all moving characters to move
			gotVisibleEnemies = false;
			for (int i = enemies.Count - 1; i > -1; i--)
				if (enemies[i].isVisible) {
					gotVisibleEnemies = true;
					break;
				}
			playersTurn = true;
			enemiesMoving = false;
		}

		IEnumerator MoveEnemies() {
			enemiesMoving = true;

			//wait for player anim to finish
			if (Player.instance.moveDelay > 0)
				yield return new WaitForSeconds(Player.instance.moveDelay);
			Player.instance.moveDelay = 0;

			//allow enemies to move
			for (int i = 0; i < enemies.Count; i++) {
				enemies[i].MoveEnemy();
			}
			//wait for all enemies to move
			while (numberOfEnemiesMoving > 0) yield return null;

			//wait for all moving characters to move
			playersTurn = true;
			enemiesMoving = false;
		}

		//Adds some enemies to game
		public void AddEnemyToList(Enemy enemyScript, bool cullInactive = false) {
			enemies.Add(enemyScript);
			if (cullInactive)
				RemoveInactiveEnemiesFromList();
		}

		public void RemoveInactiveEnemiesFromList() {
			for (int j = enemies.Count - 1; j > -1; j--) {
				if (!enemies[j].gameObject.activeSelf) {
					enemies.RemoveAt(j);
				}
			}

		}

		//Removes a specific enemy if it dies
		public void RemoveEnemyFromList(int enemyIndex) {
			// Index is an enemy's spawn id, not its list position; only the first match is
			// removed, as j = -1 ends the loop.
			for (int j = enemies.Count - 1; j > -1; j--) {
				Enemy script = enemies[j];
				if (script.enemyIndex == enemyIndex) {
					script.RemoveFromTileList();
					//Remove them from Enemies List.
					enemies.RemoveAt(j);
					j = -1;
				}
			}
		}

		//Clears all the enemies in our current level
		public void RemoveAllEnemies() {
			//Clear the list.
			enemies.Clear();
		}

		//Called when main character dies
		public void GameOver() {
			//Disable this GameManager.
			enabled = false;
			SoundManager.instance.PlaySingle(audioPlayerDie, 1f);
			Player.instance.gameObject.SetActive(false);
			uiManagerScript.ShowGameOverScreen();
		}

		/// <summary>
		/// Each scene load advances the level, so the first load after Awake (level 0) starts level
		/// 1.
		/// </summary>
		void OnLevelWasLoaded(int levelIndex) {
			level++;
			//Call InitGame to initialize our level.
			InitGame();
		}

		#region FOV

		private void ClearLightmap() {
			for (int x = 0; x < boardScript.xSize; x++) {
				for (int y = 0; y < boardScript.ySize; y++) {
					lightmap[x, y] = 0f;
				}
			}
		}

		/// <summary>
		/// Lit tiles become visited permanently; static objects are toggled by light while moving
		/// objects stay active and only relight.
		/// </summary>
		public void UpdateFOV(int heroX, int heroY) {
			ClearLightmap();
			CalculateFOV(heroX, heroY);
			for (int x = 0; x < boardScript.xSize; x++) {
				for (int y = 0; y < boardScript.ySize; y++) {
					if (lightmap[x, y] > 0.0f) {
						visitedTiles[x, y] = true;
					}
				}
			}
			for (int j = 0; j < tileObjectList.Count; j++) {
				if (!tileObjectList[j].isMovingObject) {
					Coord pos = tileObjectList[j].gridPosition;
					if (lightmap[pos.x, pos.y] > 0.0f) { //tile is visible
						tileObjectList[j].gameObject.SetActive(true);
						tileObjectList[j].UpdateLighting();
					} else { //the tile is invisible
						tileObjectList[j].gameObject.SetActive(false);
					}
				} else {
					tileObjectList[j].UpdateLighting();
				}
			}
		}

		private void CalculateFOV(int hx, int hy) {
			for (int octant = 0; octant < 8; octant++) {
				CalculateOctant(hx, hy, 1, 1.0f, 0.0f, radius,
					mult[octant], mult[8 + octant],
					mult[16 + octant], mult[24 + octant], 0);
			}
		}

		/// <summary>
		/// Recursive shadowcasting over one octant; start and end are slopes narrowing as walls are
		/// found, and each wall hit spawns a deeper scan of the row beyond it.
		/// </summary>
		private void CalculateOctant(int cx, int cy, int row, float start, float end, int radius,
				int xx, int xy, int yx, int yy, int id) {
			// The hero's own tile is always lit, even when the octant exits early on an empty
			// slope range.
			lightmap[cx, cy] = 1.0f;
			float newStart = 0.0f;
			// Slope window has closed (start below end), so nothing further in this octant is
			// visible.
			if (start < end) {
				return;
			}
			float radius_squared = radius * radius;
			for (int j = row; j < radius + 1; j++) {
				int dx = -j - 1;
				int dy = -j;
				bool blocked = false;
				while (dx <= 0) {
					dx += 1;
					int X = cx + dx * xx + dy * xy;
					int Y = cy + dx * yx + dy * yy;
					if (X > -1 && Y > -1 && X < boardScript.xSize && Y < boardScript.ySize) {
						// Slopes of the cell's left and right edges; the 0.5 offsets treat each
						// cell as a unit square centred on its grid point.
						float l_slope = (dx - 0.5f) / (dy + 0.5f);
						float r_slope = (dx + 0.5f) / (dy - 0.5f);
						if (start < r_slope) {
							continue;
						} else if (end > l_slope) {
							break;
						} else {
							//NOTE - USING THE DELIBERATELY INEFFICIENT VERSION
							//THAT CHECKS THE FULL RADIUS EVEN IF WE ALREADY HAVE
							//obstacles BLOCKING VIEW. WE CAN OPTIMISE IT BY NOT
							//PERFORMING THE DISTANCE CALCULATION IN CASES WHERE
							//WE'RE ALREADY BLOCKED
							if ((dx * dx + dy * dy) < radius_squared) {
								float distance = (dx * dx + dy * dy) / (1f * radius_squared);
								// Brightness falls off with squared distance; at 0.8 of radius
								// squared it reaches zero, e.g. radius 8 and dx*dx+dy*dy 52 gives
								// 1 - 1.25*0.8125, about -0.016, clamped to 0.
								float brightness = 1.0f - (1.25f * distance);
								// Near-zero light counts as unlit so UpdateFOV neither reveals nor
								// marks such tiles visited.
								if (brightness < 0.05f) {
									brightness = 0f;
								}
								lightmap[X, Y] = brightness;
							}
							if (blocked) {//previous cell was a blocking one
								// Still in shadow: walls keep pushing the start slope, and the
								// first open cell resumes scanning from it.
								if (boardScript.levelGrid[X, Y] == BoardManager.TileType.Wall || boardScript.levelGrid[X, Y] == BoardManager.TileType.PermanentObstacle) {//hit a wall
									newStart = r_slope;
									continue;
								} else {
									blocked = false;
									start = newStart;
								}
							} else {
								if (boardScript.levelGrid[X, Y] == BoardManager.TileType.Wall || boardScript.levelGrid[X, Y] == BoardManager.TileType.PermanentObstacle) {//hit a wall within sight line
									// A wall on the last row casts no shadow worth recursing into,
									// since nothing lies beyond the radius.
									if (j < radius) {
										blocked = true;
										CalculateOctant(cx, cy, j + 1, start, l_slope, radius, xx, xy, yx, yy, id + 1);
										newStart = r_slope;
									}
								}
							}
						}
					}
				}
				// Row ended on a wall; the remaining visible region was handed to the recursive
				// call.
				if (blocked) { //bottom of row is a wall, so can't continue
					break;
				}
			}
		}
		#endregion

		public void GoToMainMenu() {
			Camera.main.GetComponent<CameraFollow>().initialized = false;
			Camera.main.GetComponent<CameraFollow>().t = null;
			Destroy(gameObject);
			LevelTransition.instance.MoveToScene(1);
			SoundManager.instance.PlayButtonClick(true);
			SoundManager.instance.musicSource.clip = mainMenuMusic;
			SoundManager.instance.musicSource.Play();
		}

		public void SpawnText(string text, Vector3 position, Color color) {
			GameObject go = Instantiate(textAttackInfoPrefab, position, Camera.main.transform.rotation);
			TextMesh tm = go.GetComponent<TextMesh>();
			tm.text = text;
			tm.color = color;
		}

		#region Dijkstra and Hizli Trigonometri
		public bool GotEnemiesThatNeedDijkstra() {
			for (int i = 0; i < enemies.Count; i++) {
				if (enemies[i].WithinDijkstraRange()) return true;
			}
			return false;
		}

		/// <summary>
		/// Breadth-first flood of step counts from the given tiles, or from the player when none
		/// given; unreachable tiles keep DMAX. Skipped when no enemy is in range unless forced.
		/// </summary>
		public void BuildDijkstra(bool forceBuild = false, params Coord[] tiles) {
			if (!GotEnemiesThatNeedDijkstra() && !forceBuild)
				return;

			int xLimit = instance.boardScript.xSize;
			int yLimit = instance.boardScript.ySize;
			if (dijkstraVisitedTiles == null)
				dijkstraVisitedTiles = new bool[xLimit, yLimit];

			for (int i = 0; i < xLimit; ++i) {
				for (int j = 0; j < yLimit; ++j) {
					dijkstraPlayer[i, j] = DMAX;
					dijkstraVisitedTiles[i, j] = false;
				}
			}

			toVisitTiles.Clear();

			// Every seed tile starts at distance zero, so the map holds the distance to the
			// nearest seed.
			if (tiles.Length > 0) {
				for (int i = 0; i < tiles.Length; i++) {
					Coord tile = tiles[i];
					toVisitTiles.Add(tile);
					dijkstraVisitedTiles[tile.x, tile.y] = true;
					dijkstraPlayer[tile.x, tile.y] = 0;
				}
			} else {
				toVisitTiles.Add(Player.instance.gridPosition);
				dijkstraVisitedTiles[Player.instance.gridPosition.x, Player.instance.gridPosition.y] = true;
				dijkstraPlayer[Player.instance.gridPosition.x, Player.instance.gridPosition.y] = 0;
			}

			while (toVisitTiles.Count > 0) {
				Coord tile = toVisitTiles[0];
				toVisitTiles.RemoveAt(0);
				int dist = dijkstraPlayer[tile.x, tile.y];

				for (int i = -1; i <= 1; i++) {
					for (int j = -1; j <= 1; j++) {
						// Keeps only the four orthogonal neighbours; diagonals and the centre have
						// i*i equal to j*j.
						if (i * i != j * j) {
							int x = tile.x + i;
							int y = tile.y + j;
							if (x > -1
								&& y > -1
								&& x < xLimit
								&& y < yLimit
								&& !dijkstraVisitedTiles[x, y] //tile has not been visited
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
								&& instance.boardScript.interactablesGrid[x, y] != BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT) {
								Coord c = new Coord(x, y);
								dijkstraPlayer[x, y] = dist + 1;
								toVisitTiles.Add(c);
								dijkstraVisitedTiles[x, y] = true;
							}
						}
					}
				}
			}
		}

		private static int SortDijkstra(Coord c1, Coord c2) {
			return instance.dijkstraPlayer[c1.x, c1.y].CompareTo(instance.dijkstraPlayer[c2.x, c2.y]);
		}

		public void CalculateVisibleEnemies() {
			gotVisibleEnemies = false;
			for (int i = enemies.Count - 1; i > -1; i--)
				if (enemies[i].isVisible) {
					gotVisibleEnemies = true;
					break;
				}
		}

		/// <summary>
		/// Walks the distance map downhill from the target back to the player; path ends up ordered
		/// target first, player-adjacent tile last.
		/// </summary>
		public void FindPathTo(Coord position) {
			if (Player.instance.autoExplore) {
				Player.instance.autoExplore = false;
			}
			//clear path
			path.Clear();

			//if position is same as player, just wait
			if (position == Player.instance.gridPosition) {
				instance.uiManagerScript.AddInfoText("...");
				Player.instance.ConsumeTurn();
				return;
			} else {
				// Rebuilt from where the player stands now: a map built before an enemy came into
				// view is stale, and its path would start from an old tile.
				BuildDijkstra(true);
			}

			int xLimit = instance.boardScript.xSize;
			int yLimit = instance.boardScript.ySize;

			int playerDist = IntSqrDistanceToPlayer(position.x, position.y);

			// Squared distance 1 means an orthogonal neighbour, so the path is just the target.
			if (playerDist == 1) {
				//add the destination to path
				path.Add(new Coord(position.x, position.y));
				return;
			}

			if (instance.gotVisibleEnemies) {
				bool enemyOccupiesTile = false;
				for (int i = enemies.Count - 1; i > -1; i--) {
					if (enemies[i].gridPosition == position) {
						enemyOccupiesTile = true;
						break;
					}
				}
				if (enemyOccupiesTile) {
					if (Player.instance.HasRangedWeapon()) {
						int vx = position.x - Player.instance.gridPosition.x;
						int vy = position.y - Player.instance.gridPosition.y;
						vx = (vx == 0) ? 0 : (int)Mathf.Sign(vx);
						vy = (vy == 0) ? 0 : (int)Mathf.Sign(vy);
						// Ranged shots only travel along a row or column.
						if (vx == 0 || vy == 0) { //shoot an arrow
							playerDist = fastAbs(position.x - Player.instance.gridPosition.x) + fastAbs(position.y - Player.instance.gridPosition.y); //in tiles
							//plasma backpierce
							if (Player.instance.hand1RangedWeapon.isPlasma) {
								// Plasma range extends to the furthest enemy lying behind the
								// target within the remaining radius.
								int remainingRange = radius - playerDist;
								int backPierceBonusRange = 0;
								for (int i = 0; i < remainingRange; i++) {
									int x = position.x + vx * (1 + i);
									int y = position.y + vy * (1 + i);
									for (int j = enemies.Count - 1; j > -1; j--) {
										if (enemies[j].gridPosition.x == x && enemies[j].gridPosition.y == y) {
											backPierceBonusRange = (i + 1);
										}
									}
								}
								playerDist += backPierceBonusRange;
							}
							Player.instance.ShootRangedWeapon(vx, vy, playerDist);
							return;
						}
					}
				}
			}

			// Destructible objects are excluded from the flood, so they are allowed as targets
			// here and reached via a neighbour.
			if (instance.dijkstraPlayer[position.x, position.y] < DMAX ||
				instance.boardScript.interactablesGrid[position.x, position.y] == BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT) {
				//get a path
				int mindist = DMAX;
				int x, y;

				//add the destination to path
				path.Add(new Coord(position.x, position.y));

				int minplayerDist;
				int px = position.x;
				int py = position.y;
				while (mindist > 0) {
					minplayerDist = Int32.MaxValue;
					int bestX = -1, bestY = -1;
					for (x = -1; x <= 1; x++) {
						for (y = -1; y <= 1; y++) {
							if (x * x != y * y) {
								int newX = px + x;
								int newY = py + y;
								if (newX > -1 && newY > -1 && newX < xLimit && newY < yLimit) {
									// The exit tile is never stepped through as an intermediate
									// tile, only as a destination or as the player's own tile.
									if (instance.dijkstraPlayer[newX, newY] < mindist && (instance.boardScript.levelGrid[newX, newY] != BoardManager.TileType.Exit || instance.dijkstraPlayer[newX, newY] == 0)) {
										mindist = instance.dijkstraPlayer[newX, newY];
										bestX = newX;
										bestY = newY;
										minplayerDist = IntSqrDistanceToPlayer(newX, newY);
									} else if (instance.dijkstraPlayer[newX, newY] == mindist && mindist < DMAX) {
										int newplayerDist = IntSqrDistanceToPlayer(newX, newY);
										if (newplayerDist < minplayerDist) {
											bestX = newX;
											bestY = newY;
											minplayerDist = newplayerDist;
										}
									}
								}
							}
						}
					}
					// No neighbour had a lower distance, so the target cannot be reached.
					if (bestX == -1 && bestY == -1) {
						//couldn't find a path
						path.Clear();
						return;
					} else {
						px = bestX;
						py = bestY;
						//add the destination to path
						path.Add(new Coord(bestX, bestY));
					}
				}
				Debug.Log(path.Count);
			}
		}

		protected int IntSqrDistanceToPlayer(int gridX, int gridY) {
			int dX = gridX - Player.instance.gridPosition.x;
			int dY = gridY - Player.instance.gridPosition.y;
			return dX * dX + dY * dY;
		}

		public static int fastAbs(int v) {
			// Branch-free absolute value: v >> 31 is -1 for negatives, 0 otherwise; int.MinValue
			// stays negative.
			return (v ^ (v >> 31)) - (v >> 31);
		}

		public static int fastFloor(float v) {
			return (int)v;
		}

		/// <summary>
		/// Bresenham line test; blocking tiles only fail the check when they are neither endpoint.
		/// </summary>
		public bool CanSee(int x0, int y0, int x1, int y1) {
			bool steep = fastAbs(y1 - y0) > fastAbs(x1 - x0);

			int temp;
			// Steep lines swap axes so x always advances one cell per step.
			if (steep == true) {
				temp = x0;
				x0 = y0;
				y0 = temp;
				temp = x1;
				x1 = y1;
				y1 = temp;
			}
			if (x0 > x1) //is the line drawn from left to right?
			{
				temp = x0; //swap points so we draw from left to right
				x0 = x1;
				x1 = temp;
				temp = y0;
				y0 = y1;
				y1 = temp;
			}

			int deltax = x1 - x0;
			int deltay = fastAbs(y1 - y0);
			int error = fastFloor(deltax / 2.0f);
			int y = y0;
			int ystep;
			if (y0 < y1)
				ystep = 1;
			else
				ystep = -1;

			for (int x = x0; x < x1 + 1; x++) {
				if (steep) {
					// Coordinates were swapped for steep lines, so they are swapped back when
					// checking the grid.
					if (!canSeeThroughGridPosition(y, x)) {
						if (y != y0 || x != x0) {
							if (y != y1 || x != x1)
								return (false);
						}
					}
				} else {
					if (!canSeeThroughGridPosition(x, y)) {
						if (y != y0 || x != x0) {
							if (y != y1 || x != x1)
								return (false);
						}
					}

				}
				error -= deltay;
				if (error < 0) {
					y += ystep;
					error += deltax;
				}
			}
			return true;
		}

		public bool canSeeThroughGridPosition(int x, int y) {
			if (instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Empty ||
				instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Wall ||
				instance.boardScript.levelGrid[x, y] == BoardManager.TileType.PermanentObstacle)
				return false;
			return true;
		}
		#endregion

		//Calculates the path from the players position to the exit.
		//Note it ignores player and enemies, assuming they will move
		//out of the way
		public void GoToExit() {
			FindPathTo(exitCoord);
		}

		public void AutoExplore() {
			if (allTilesVisited) {
				instance.uiManagerScript.AddInfoText("All tiles visited. Auto explore complete");
				return;
			}
			Player.instance.autoExplore = true;
		}

		/// <summary>
		/// Multi-source flood from every reachable unvisited tile, giving each tile its distance to
		/// the nearest unexplored one.
		/// </summary>
		public void BuildAutoExploreDijkstra() {
			int xLimit = instance.boardScript.xSize;
			int yLimit = instance.boardScript.ySize;
			if (dijkstraVisitedTiles == null)
				dijkstraVisitedTiles = new bool[xLimit, yLimit];

			for (int i = 0; i < xLimit; ++i) {
				for (int j = 0; j < yLimit; ++j) {
					dijkstraAutoExplorePlayer[i, j] = DMAX;
					dijkstraVisitedTiles[i, j] = false;
				}
			}

			toVisitTiles.Clear();

			//add all unvisited tiles to toVisitTiles first
			allTilesVisited = true;
			for (int i = 0; i < xLimit; i++) {
				for (int j = 0; j < yLimit; j++) {
					if (instance.boardScript.levelGrid[i, j] != BoardManager.TileType.Empty
						&& instance.boardScript.levelGrid[i, j] != BoardManager.TileType.Wall
						&& instance.boardScript.levelGrid[i, j] != BoardManager.TileType.PermanentObstacle
						&& instance.boardScript.interactablesGrid[i, j] != BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT
						&& instance.boardScript.levelGrid[i, j] != BoardManager.TileType.Exit
						&& !instance.visitedTiles[i, j]) {
						toVisitTiles.Add(new Coord(i, j));
						dijkstraVisitedTiles[i, j] = true;
						dijkstraAutoExplorePlayer[i, j] = 0;
						allTilesVisited = false;
					}
				}
			}

			if (allTilesVisited) {
				Player.instance.autoExplore = false;
				instance.uiManagerScript.AddInfoText("All tiles visited. Auto explore complete");
				return;
			}

			while (toVisitTiles.Count > 0) {
				Coord tile = toVisitTiles[0];
				toVisitTiles.RemoveAt(0);
				int dist = dijkstraAutoExplorePlayer[tile.x, tile.y];

				for (int i = -1; i <= 1; i++) {
					for (int j = -1; j <= 1; j++) {
						if (i * i != j * j) {
							int x = tile.x + i;
							int y = tile.y + j;
							if (x > -1
								&& y > -1
								&& x < xLimit
								&& y < yLimit
								&& !dijkstraVisitedTiles[x, y] //tile has not been visited
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
								&& instance.boardScript.interactablesGrid[x, y] != BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT
								&& instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Exit) {
								Coord c = new Coord(x, y);
								dijkstraAutoExplorePlayer[x, y] = dist + 1;
								toVisitTiles.Add(c);
								dijkstraVisitedTiles[x, y] = true;
							}
						}
					}
				}
			}
		}

		//Spawn new enemies on non boss levels only
		public void SpawnNewEnemies() {
			//Only spawn enemies on non boss levels
			if (boardScript.IsBossLevel()) {
				instance.numberOfTurnsCompleted = 0;
				return;
			}

			instance.numberOfTurnsCompleted = 0;

			// Enemy cap is 3 to 5 plus level mod 5, so it rises within each theme block then
			// resets.
			int limit = UnityEngine.Random.Range(3, 6) + instance.level % 5;


			int missingEnemies = limit - enemies.Count;
			if (missingEnemies > 0) {
				List<Coord> spawnPositions = new List<Coord>();
				//populate potential spawn positions
				int xLimit = instance.boardScript.xSize;
				int yLimit = instance.boardScript.ySize;

				for (int x = 0; x < xLimit; x++) {
					for (int y = 0; y < yLimit; y++) {
						if (boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
							&& boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
							&& boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
							&& boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL
							&& lightmap[x, y] <= 0) {
							spawnPositions.Add(new Coord(x, y));
						}
					}
				}

				//now randomly add bowmen to spawn positions
				for (int i = 0; i < missingEnemies; i++) {
					int index = UnityEngine.Random.Range(0, spawnPositions.Count);
					Coord coord = spawnPositions[index];
					spawnPositions.RemoveAt(index);
					//instantiate bowman
					GameObject go = Instantiate(instance.enemyManagerScript.GetEnemyPrefab(level));
					go.transform.position = new Vector3(coord.x * boardScript.tilesize_InWorldUnits, 0.0f, coord.y * boardScript.tilesize_InWorldUnits) + boardScript.enemyOffset;
					go.transform.parent = boardScript.dungeonParent;
					Enemy script = go.GetComponent<Enemy>();
					script.enemyIndex = instance.numberOfEnemiesSpawned;
					instance.numberOfEnemiesSpawned++;
					script.gridPosition = new Coord(coord.x, coord.y);
					// Marks the tile occupied so later spawns and movement treat it as an enemy.
					boardScript.interactablesGrid[coord.x, coord.y] = BoardManager.DamageableTypes.ENEMY;
				}

			}
		}

		#region Maths
		/// <summary>
		/// Cubic Bezier point; t is clamped, so 0 returns p0 and 1 returns p3.
		/// </summary>
		public static Vector3 GetPointAlongCurve(Vector3 p0,
												Vector3 p1, Vector3 p2, Vector3 p3, float t) {
			t = Mathf.Clamp01(t);
			float OneMinusT = 1.0f - t;
			return
				OneMinusT * OneMinusT * OneMinusT * p0 +
				3.0f * OneMinusT * OneMinusT * t * p1 +
				3.0f * OneMinusT * t * t * p2 +
				t * t * t * p3;
		}
		#endregion
	}

}
