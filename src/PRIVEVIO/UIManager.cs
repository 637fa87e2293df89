/*
 * Drives the game's screen UI from shared singleton state: it reads GameManager, Player,
 * HighScoreManager, SoundManager and the item manager, and writes text, sliders, panels and
 * minimap tiles. Message panels share one canvas. ShowMsgPanel opens a panel, refreshing the
 * inventory or stats first, and HideMsgPanel closes the first active panel and then either hides
 * the canvas or reopens another panel. The info log keeps a rolling list of messages and mirrors
 * it newest-first onto a fixed array of Text rows. SetupMinimap must run as a coroutine before
 * UpdateMinimap, since it builds the tile grid that UpdateMinimap indexes, and it finishes level
 * setup by clearing doingSetup and building the Dijkstra map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PRIVEVIO
{
    /// <summary>
    /// Fields are assigned in the Inspector. Awake reads the inventory slots and the sound levels
    /// through them, so inventoryParent, both sliders and SoundManager.instance must exist by then.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        // --------------------------------------------------------------------
        // Main game UI elements
        // --------------------------------------------------------------------

        [Header("Overlay Canvas")]
        public GameObject overlayCanvas;
        public Text levelNumberText;
        public Text tipText;
        /// <summary>
        /// Hidden by ShowGameOverScreen so that the game-over panel takes its place on the same
        /// overlay canvas.
        /// </summary>
        public GameObject preLevelPanel;

        [Header("Game Over")]
        public GameObject gameOverPanel; // Panel that displays when the game ends
        /// <summary>
        /// Filled with LEVEL plus the current level number when the game ends.
        /// </summary>
        public Text gameOverLevelText;
        public Text gameOverDescText;

        // Highscore Panel
        public GameObject highscorePanel;
        /// <summary>
        /// Written only when HighScoreManager reports a placing; see ShowGameOverScreen.
        /// </summary>
        public Text highscoreText;

        /// <summary>
        /// Rows of the scrolling info log. Index 0 is the top row and shows the newest message, and
        /// later rows sit lower and fade. The array length caps how many messages infoTextList
        /// keeps.
        /// </summary>
        public Text[] infoTextArray;

        [Header("Info Text")]
        public float infoTextYOffset = 10f;                    // Y difference between each info text
    
        /// <summary>
        /// Applied to every row in SetUpInfoText.
        /// </summary>
        public int infoTextSize = 20;                          // Text size for info texts
        /// <summary>
        /// Messages in arrival order, oldest first. AddInfoText drops the oldest once the count
        /// reaches infoTextArray.Length.
        /// </summary>
        private List<string> infoTextList = new List<string>();

        [Header("Canvas Level Number Text")]
        public Text miniLevelNumberText;                       // Level number in top right corner

        // --------------------------------------------------------------------
        // Msg Canvas
        // --------------------------------------------------------------------
        [Header("Msg Canvas")]
        public GameObject msgCanvas;
        /// <summary>
        /// ShowMsgPanel and HideMsgPanel index this array directly, so the array order must match
        /// the indices callers pass, such as 3 from OnItemUseButton and 4 from ShowItemDescription.
        /// </summary>
        public GameObject[] msgPanels;                         // 0 = Menu, 1 = Stats , 2 = Keybindings , 3 = Inventory , 4 = Item Description

        // --------------------------------------------------------------------
        // Minimap stuff
        // --------------------------------------------------------------------

        [Header("Minimap")]
        public RectTransform minimapParent;
        public GameObject minimap_WallTilePrefab;
        public GameObject minimap_GroundTilePrefab;
        /// <summary>
        /// SetupMinimap makes one clone of this prefab per call, and UpdateMinimap moves it.
        /// </summary>
        public GameObject minimap_PlayerTilePrefab;
        /// <summary>
        /// One entry per board cell, sized xSize by ySize in SetupMinimap. Empty cells stay
        /// null, and UpdateMinimap skips them on the same test.
        /// </summary>
        private GameObject[,] minimap;
        /// <summary>
        /// The player-marker clone under minimapParent; each SetupMinimap destroys and recreates
        /// it.
        /// </summary>
        private Transform minimapPlayerTile;
        /// <summary>
        /// Entrance and exit colours are set once in SetupMinimap, while the item, health, obstacle
        /// and ground colours are reapplied on each UpdateMinimap.
        /// </summary>
        public Color startTileMinimapColor;
        public Color endTileMinimapColor;
        public Color itemMinimapColor;
        public Color healthMinimapColor;
        public Color temporaryObstacleMinimapColor;
        public Color groundMinimapColor;
        [HideInInspector]
        public float minimapTileSize = 40f;
        /// <summary>
        /// Area the minimap is fitted into. SetupMinimap scales the map so its tighter side fills
        /// 90% of this and centres it.
        /// </summary>
        private Vector2 minimapPanelSize = new Vector2(1200f, 900f);

        // --------------------------------------------------------------------
        // Player Screen Stats
        // --------------------------------------------------------------------

        [Header("Player Stats")]
        public Text playerAccuracy;
        public Text playerAttack;
        public Text playerStrength;
        public Text playerArmor;
        public Text playerDodge;
        public Text playerHealthMiniText;
        /// <summary>
        /// Receives health divided by maxHealth in UpdatePlayerHealth.
        /// </summary>
        public Slider playerHealthSlider;

        // --------------------------------------------------------------------
        // Item pickup button
        // --------------------------------------------------------------------

        [Header("Item Pickup Button")]
        public GameObject itemPickupButton;
        /// <summary>
        /// Resized in ShowItemButton so the sprite's longer side is 168 units and its aspect ratio
        /// is kept.
        /// </summary>
        public Image itemPickupButtonImage;

        // --------------------------------------------------------------------
        // Inventory stuffs
        // --------------------------------------------------------------------

        [Header("Inventory")]
        public Transform inventoryParent;
        /// <summary>
        /// Collected once in Awake from inventoryParent's children; UpdateInventory fills them in
        /// order from the inventory list.
        /// </summary>
        private ItemSlots[] itemSlots;
        /// <summary>
        /// Hidden by UpdateInventory while an identification or upgrade scroll is waiting for a
        /// target item.
        /// </summary>
        public GameObject inventoryCloseButton;

        // --------------------------------------------------------------------
        // Item Description stuffs
        // --------------------------------------------------------------------

        [Header("Item Description")]
        public Image itemImage;
        public Text itemDescriptionTitleText;
        public Text itemDescriptionTypeText;
        public Text itemDescriptionText;
        public Text itemDamageText;
        public Text itemRequiredStrengthText;
        /// <summary>
        /// Index 0 is use or equip, 1 is discard or remove, and 2 is throw, as set in
        /// ShowItemDescription. itemUseButtonsText holds the labels of buttons 0 and 1.
        /// </summary>
        public Button[] itemUseButtons;
        public Text[] itemUseButtonsText;

        // --------------------------------------------------------------------
        // Potion throwing stuffs
        // --------------------------------------------------------------------

        [Header ("Potion Throwing Panel")]
        public GameObject potionThrowingPanel;

        // --------------------------------------------------------------------
        // Music and Sound sliders
        // --------------------------------------------------------------------

        [Header("Music Sound Settings")]
        public Slider musicSlider;
        /// <summary>
        /// Initialised from the first effects source only. SetSoundEffectsVolume then writes this
        /// slider's value to every source.
        /// </summary>
        public Slider soundSlider;

        // --------------------------------------------------------------------
        // Score text
        // --------------------------------------------------------------------

        [Header("Score Text")]
        public Text scoreText;

        // --------------------------------------------------------------------
        // Exploring buttons
        // --------------------------------------------------------------------

        [Header("Explore Buttons")]
        public GameObject autoExploreButton;
        public GameObject goToExitButton;

        // --------------------------------------------------------------------
        // Scouting report text
        // --------------------------------------------------------------------

        [Header("Scouting Report Text")]
        public Text scoutingReportText;

        void Awake()
        {
            // The overload without includeInactive skips inactive objects, so only active slots
            // are found, in hierarchy order; that order is the order UpdateInventory assigns items
            // in.
            itemSlots       = inventoryParent.GetComponentsInChildren<ItemSlots>();
            musicSlider.value = SoundManager.instance.musicSource.volume;
            // Only efxSources[0] is read. This matches SetSoundEffectsVolume, which writes one
            // value to all effects sources.
            soundSlider.value = SoundManager.instance.efxSources[0].volume;
        }

        /// <summary>
        /// Shows the overlay with the given level label and a random tip. The integer Random.Range
        /// excludes its upper bound, so any index from 0 to tips.Length - 1 can be picked, and tips
        /// needs at least one entry.
        /// </summary>
        public void SetLevelNumberText(string text)
        {
            overlayCanvas.SetActive(true);
            levelNumberText.text = text;
            tipText.text = GameManager.instance.tips[Random.Range(0, GameManager.instance.tips.Length)].ToUpper();
        }

        public void HideOverlayCanvas()
        {
            overlayCanvas.SetActive(false);
        }

        /// <summary>
        /// Replaces the pre-level panel with the game-over panel and fills in the level, the cause
        /// of death and the player's XP as the score.
        /// </summary>
        public void ShowGameOverScreen()
        {
            preLevelPanel.SetActive(false);
            gameOverPanel.SetActive(true);

            gameOverLevelText.text = "LEVEL " + GameManager.instance.level;
            gameOverDescText.text = GameManager.instance.causeOfDeathStr.ToUpper() + System.Environment.NewLine + "YOU SCORED " + Player.instance.xp + " ALONG THE WAY";

            // IsHighScore returns a zero-based place, or -1 when the score did not place. The
            // cause string is passed upper-cased, the same form that is displayed.
            int placed = HighScoreManager.instance.IsHighScore(Player.instance.xp, GameManager.instance.causeOfDeathStr.ToUpper());
            if (placed > -1)
            {
                // Suffix for the one-based rank. Place 0 shows 1st, 1 shows 2nd and 2 shows 3rd; 3
                // or more keep th, so place 4 shows 5th.
                string postFix = "th";
                if (placed == 2)
                {
                    postFix = "rd";
                }
                else if (placed == 1)
                {
                    postFix = "nd";
                }
                else if (placed == 0)
                {
                    postFix = "st";
                }

                highscorePanel.SetActive(true);
                highscoreText.text = "YOU PLACED " + (placed + 1) + postFix + " ON THE HIGHSCORE LIST";
            }
            
            // SetupMinimap hides the overlay canvas at the end of setup, so it is turned back on
            // here.
            overlayCanvas.SetActive(true);
        }

        /// <summary>
        /// Stacks the rows downward from row 0 and fades them from opaque white to 10% alpha.
        /// </summary>
        public void SetUpInfoText()
        {
            Color startColor = new Color(1f, 1f, 1f, 1f);
            Color endColor = new Color(1f, 1f, 1f, 0.1f);
      
            for (int i = 0; i < infoTextArray.Length; i ++)
            {
                // Row 0's position is read on every pass, and row 0 itself gets offset 0, so it
                // stays put and anchors the others. With an offset of 10, row 3 lands 30 units
                // below it.
                Vector3 pos = infoTextArray[0].rectTransform.localPosition;
                infoTextArray[i].rectTransform.localPosition = new Vector3(pos.x, pos.y - (i * infoTextYOffset), pos.z);
                // Alpha falls linearly across the rows. With 5 rows, row i gets t = i / 4, so row
                // 2 sits halfway between 1 and 0.1 alpha, at 0.55.
                infoTextArray[i].color = Color.Lerp(startColor, endColor, i / (float)(infoTextArray.Length - 1));
                infoTextArray[i].fontSize = infoTextSize;
            }
        }

        /// <summary>
        /// Empties both the rows and the backing list, so the next AddInfoText starts from an empty
        /// log.
        /// </summary>
        public void ClearInfoText()
        {
            for (int i = 0; i < infoTextArray.Length; i++)
            {
                infoTextArray[i].text = string.Empty;
            }
            infoTextList.Clear();
        }

        /// <summary>
        /// Appends a message and redraws every filled row, newest first.
        /// </summary>
        public void AddInfoText(string infoText)
        {
            // When the list already holds one message per row, the oldest is dropped first, so the
            // list never grows past infoTextArray.Length.
            if (infoTextList.Count == infoTextArray.Length)
            {
                infoTextList.RemoveAt(0);
            }

            infoTextList.Add(infoText);

            // The list is walked backwards so that row 0 gets the newest message. Adding D to a
            // full three-row log of A, B, C leaves the list as B, C, D and the rows as D, C, B.
            // Rows beyond the list count keep what they held, which is empty after ClearInfoText.
            int j = 0;
            for (int i = infoTextList.Count - 1; i > -1; i --)
            {
                infoTextArray[j].text = infoTextList[i];
                j ++;
            }
        }

        /// <summary>
        /// Opening any panel first cancels a pending throw, so aiming mode and the throwing panel
        /// do not stay on under a menu.
        /// </summary>
        public void ShowMsgPanel(int msgPanelIndex)
        {
            CancelPotionThrow();

            if (!msgCanvas.activeSelf)
            {
                msgCanvas.SetActive(true);
            }

            // The inventory and stats panels are refreshed before they appear; other indices
            // simply open.
            if (msgPanelIndex == 3) // Inventory Panel
            {
                UpdateInventory();
            }
            else if (msgPanelIndex == 1) // Stats panel
            {
                UpdatePlayerStats();
            }

            // Panels that are already open are left as they are, which is why ShowItemDescription
            // calls HideMsgPanel first.
            msgPanels[msgPanelIndex].SetActive(true);
        }

        /// <summary>
        /// The default of -1 closes the canvas. Any other value reopens that panel index;
        /// OnItemUseButton uses this to return to the inventory (3).
        /// </summary>
        public void HideMsgPanel(int openPrevPanelIndex = -1)
        {
            // The click sound plays on every call, including calls from code rather than from a
            // button.
            SoundManager.instance.PlayButtonClick(true);
            for (int i = 0; i < msgPanels.Length; i++)
            {
                if (msgPanels[i].activeSelf)
                {
                    msgPanels[i].SetActive(false);
                    // Setting i to the length ends the loop, so only the first active panel in
                    // array order is closed.
                    i = msgPanels.Length;
                }
            }

            if (openPrevPanelIndex == -1)
            {
                msgCanvas.SetActive(false);
            }
            else
            {
                // ShowMsgPanel also cancels any throw and refreshes the inventory or stats for
                // indices 3 and 1.
                ShowMsgPanel(openPrevPanelIndex);
            }
        }

        /// <summary>
        /// Computes the displayed stats from the player's base values, adjusted by the main-hand
        /// item and the off-hand item.
        /// </summary>
        public void UpdatePlayerStats()
        {
            Debug.Log("Update Player Stats");

            // Accuracy
            int accuracy = Player.instance.accuracy;
            // If we are using a weapon
            if (Player.instance.hand1HasItem)
            {
                // Each upgrade level lowers the effective strength requirement by one, so a weapon
                // needing 14 at upgrade 2 counts as 12.
                int weaponRequiredStrength = Player.instance.hand1Item.item.weaponRequiredStrength - Player.instance.hand1Item.upgradeLevel;
                // If the required str is more than our strength, the power of the weapon is going to be diluted 
                if (weaponRequiredStrength > Player.instance.strength)
                {
                    // This formula rapidly dilutes the power the weapon when our strength is lower than the requirement
                    accuracy = Mathf.RoundToInt(accuracy * Player.instance.hand1Item.item.weaponAccuracy / Mathf.Pow(1.5f, weaponRequiredStrength - Player.instance.strength));
                }
                else
                {
                    // With enough strength, accuracy is the base value times the weapon's factor:
                    // base 10 and factor 1.2 give 12. When the player is short of strength, the
                    // same product is divided by 1.5 per missing point, so being 2 points short
                    // gives 12 / 2.25, which rounds to 5.
                    accuracy = Mathf.RoundToInt(accuracy * Player.instance.hand1Item.item.weaponAccuracy);
                }
            }
            playerAccuracy.text = accuracy.ToString();


            // Attack
            int attack = Player.instance.attack;
            // If we are using a weapon
            if (Player.instance.hand1HasItem)
            {
                // Attack adds the weapon's top damage (damage.y, rounded) and its upgrade level,
                // then one point per strength point above the effective requirement; there is no
                // penalty below it. Base 2, damage.y 6, upgrade 1, requirement 10 - 1 = 9 and
                // strength 12 give 2 + 7 + 3 = 12.
                attack += Mathf.RoundToInt(Player.instance.hand1Item.item.damage.y) + Player.instance.hand1Item.upgradeLevel;
                // Add the difference between the weapon required str and our strength
                int weaponRequiredStrength = Player.instance.hand1Item.item.weaponRequiredStrength - Player.instance.hand1Item.upgradeLevel;
                if (Player.instance.strength > weaponRequiredStrength)
                {
                    attack += Player.instance.strength - weaponRequiredStrength;
                }
            }
            // Attack, and armour below, are scaled by GameManager.attackModifier before rounding;
            // strength is shown unscaled.
            playerAttack.text = Mathf.RoundToInt(attack * GameManager.instance.attackModifier).ToString();


            // Strength
            playerStrength.text = Player.instance.strength.ToString();

            // Armor
            playerArmor.text = Mathf.RoundToInt(Player.instance.defense * GameManager.instance.attackModifier).ToString();

            // Dodge
            int dodge = Player.instance.dodge;
            // Stays 0 when there is no off-hand item, and dodge then shows the base value.
            int requiredStrength = 0;
            // If we using a shield
            if (Player.instance.hand2HasItem)
            {
                // The off-hand item uses the same requirement rule as the weapon: each upgrade
                // level lowers it by one.
                requiredStrength = Player.instance.hand2Item.item.weaponRequiredStrength - Player.instance.hand2Item.upgradeLevel;
                // Add the different in our str to the shield required str
                if (Player.instance.strength > requiredStrength)
                {
                    dodge += Player.instance.strength - requiredStrength;
                }
                else if (Player.instance.strength < requiredStrength)
                {
                    // Each spare strength point adds one to dodge, and each missing point divides
                    // dodge by 1.5. Dodge 9 with two points missing gives 9 / 2.25 = 4.
                    dodge = Mathf.RoundToInt(dodge / Mathf.Pow(1.5f, (requiredStrength - Player.instance.strength)));
                }
            }
            playerDodge.text = dodge.ToString();
        }

        public void UpdatePlayerHealth()
        {
            playerHealthMiniText.text = "HP:" + Player.instance.health;
            // The cast makes this a float division, so 15 health of 20 gives 0.75 rather than 0.
            playerHealthSlider.value = Player.instance.health / (float)Player.instance.maxHealth;
        }

        /// <summary>
        /// Reveals each non-empty cell once GameManager.visitedTiles marks it, recolours it from
        /// the board contents, and moves the player marker. It indexes the grid SetupMinimap built
        /// for the current board.
        /// </summary>
        public void UpdateMinimap()
        {
            int xSize = GameManager.instance.boardScript.xSize;
            int ySize = GameManager.instance.boardScript.ySize;
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    // This is the same Empty test SetupMinimap uses, so on an unchanged board
                    // minimap[x, y] holds a tile whenever this branch runs.
                    if (GameManager.instance.boardScript.levelGrid[x,y] != BoardManager.TileType.Empty) //If there a tile in board at location
                    {
                        // If we have visites this tile
                        if (GameManager.instance.visitedTiles[x, y])
                        {
                            minimap[x, y].SetActive(true);
                            // itemsOnBoard holds -1 for no item. Item id 0 gets the health colour
                            // and any other id gets the general item colour, and item colours take
                            // priority over the obstacle and floor colours.
                            int itemID = GameManager.instance.itemsOnBoard[x, y];
                            // If there is an item here
                            if (itemID > -1)
                            {
                                Debug.Log(itemID);
                                // Health Item
                                if (itemID == 0)
                                {
                                    minimap[x, y].GetComponent<Image>().color = healthMinimapColor;
                                    Debug.Log("Setting Health minimap colors");
                                }
                                else
                                {
                                    minimap[x, y].GetComponent<Image>().color = itemMinimapColor;
                                }
                            }
                            // Check if this is not a wall
                            else if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle)
                            {
                                // A destructible object on open floor shows the obstacle colour.
                                // Otherwise plain floor is set back to the ground colour, which
                                // restores a tile whose item or obstacle is gone. Entrance and
                                // exit are skipped so they keep the colours SetupMinimap gave
                                // them.
                                if (GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT)
                                {
                                    minimap[x, y].GetComponent<Image>().color = temporaryObstacleMinimapColor;
                                }
                                else if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Entrance && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Exit)
                                {
                                    minimap[x, y].GetComponent<Image>().color = groundMinimapColor;
                                }
                            }
                        }
                        else
                        {
                            // Unvisited cells are hidden again, so a tile's visibility follows
                            // visitedTiles on every call.
                            minimap[x, y].SetActive(false);
                        }
                    }
                }
            }

            // Move mini player sprite to current position
            minimapPlayerTile.localPosition = new Vector3(Player.instance.gridPosition.x * minimapTileSize, Player.instance.gridPosition.y * minimapTileSize, 0f);
        }

        /// <summary>
        /// Coroutine that rebuilds the minimap for the current board one column per frame, then
        /// fits it into the panel and finishes level setup. It must be started with StartCoroutine;
        /// the steps after the loop run only once every column is built.
        /// </summary>
        public IEnumerator SetupMinimap()
        {
            // Move parent transform back to starting position so it computes correctly
            minimapParent.localScale = Vector3.one;
            // Scale and offset are reset first so the clones are placed in unscaled local units,
            // which the fit below relies on.
            minimapParent.anchoredPosition = Vector3.zero;

            // Clean the minimap of any previous minimap sprites
            if (minimap != null)
            {
                // Tiles from the previous level are destroyed, hidden ones included, before the
                // array is replaced with one sized to the new board.
                for (int x = 0; x < minimap.GetLength(0); x++)
                {
                    for (int y = 0; y < minimap.GetLength(1); y++)
                    {
                        if (minimap[x, y] != null)
                        {
                            Destroy(minimap[x, y]);
                        }
                    }
                }

                if (minimapPlayerTile != null)
                {
                    Destroy(minimapPlayerTile.gameObject);
                }
            }

            int xSize = GameManager.instance.boardScript.xSize;
            int ySize = GameManager.instance.boardScript.ySize;
            minimap = new GameObject[xSize, ySize];

            float maxX = float.MinValue;
            float maxY = float.MinValue;

            // Stays at (0, 0) if no Entrance tile is found; when there are several, the last one
            // in scan order wins.
            Coord playerPosition = new Coord(0, 0);
            for (int x = 0; x < xSize; x ++)
            {
                for (int y = 0; y < ySize; y ++)
                {
                    if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty) //If there a tile in board at location
                    {
                        // If this is the player's transform
                        if (GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Entrance)
                        {
                            playerPosition.x = x;
                            playerPosition.y = y;
                        }

                        float posX = (x) * minimapTileSize;
                        float posY = (y) * minimapTileSize;

                        if (posX > maxX)
                        {
                            maxX = posX;
                        }
                        if (posY > maxY)
                        {
                            maxY = posY;
                        }
                        
                        // Permanent obstacles use the wall prefab, as walls do. Every other
                        // non-empty type, entrance and exit included, uses the ground prefab.
                        bool isWall = GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Wall || GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.PermanentObstacle;

                        // This position becomes the local position once SetParent runs with
                        // worldPositionStays false, so tile (3, 2) ends up at (120, 80) under
                        // minimapParent with 40-unit tiles.
                        GameObject tileClone = Instantiate(!isWall ? minimap_GroundTilePrefab : minimap_WallTilePrefab, new Vector3(posX, posY, 0f), Quaternion.identity);
                        if (GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Entrance)
                        {
                            tileClone.GetComponent<Image>().color = startTileMinimapColor;
                        }
                        else if (GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Exit)
                        {
                            tileClone.GetComponent<Image>().color = endTileMinimapColor;
                        }

                        tileClone.transform.SetParent(minimapParent, false);
                        // Tiles start hidden; UpdateMinimap reveals the visited ones.
                        tileClone.SetActive(false);
                        minimap[x, y] = tileClone;
                    }
                }
                // Yields after each column, spreading tile creation over xSize frames.
                yield return null;
            }

            // The marker starts on the Entrance cell found during the scan.
            minimapPlayerTile = Instantiate(minimap_PlayerTilePrefab, new Vector3(playerPosition.x * minimapTileSize, playerPosition.y * minimapTileSize, 0f), Quaternion.identity).transform;
            minimapPlayerTile.SetParent(minimapParent, false);

            // Half a tile is added so the extent reaches past the outermost tile position. With
            // 40-unit tiles and a last column at 1160, maxX becomes 1180.
            maxX += minimapTileSize * 0.5f;
            maxY += minimapTileSize * 0.5f;

            // Calculate scale factor
            float parentScale = 1f;
            // The map is scaled by its tighter axis to 90%. A map 2000 wide and 1000 tall gives
            // ratios of 1.67 and 1.11, so the x branch runs and the scale is 1200 / 2000 * 0.9 =
            // 0.54.
            if ((maxX / minimapPanelSize.x) < (maxY / minimapPanelSize.y))
            {
                parentScale = (minimapPanelSize.y / maxY) * 0.9f;
            }
            else
            {
                parentScale = (minimapPanelSize.x / maxX) * 0.9f;
            }

            maxX *= parentScale;
            maxY *= parentScale;

            // The scaled extent is centred in the panel: a scaled width of 1080 gives an x offset
            // of (1200 - 1080) / 2 = 60.
            float xOffset = (minimapPanelSize.x - maxX) * 0.5f;
            float yOffset = (minimapPanelSize.y - maxY) * 0.5f;

            minimapParent.anchoredPosition = new Vector3(xOffset, yOffset, 0f);
            minimapParent.localScale = new Vector3(parentScale, parentScale, 1f);

            miniLevelNumberText.text = "LEVEL " + GameManager.instance.level;

            // Setup finishes in this order: the overlay is hidden, doingSetup is cleared, then the
            // player's shader position, the Dijkstra map and the visible enemies are refreshed for
            // the new level.
            HideOverlayCanvas();
            GameManager.instance.doingSetup = false;
            Player.instance.SendPlayerPositionToShader();
            // Build the Dijkstra map
            GameManager.instance.BuildDijkstra(false);
            GameManager.instance.CalculateVisibleEnemies();
        }

        /// <summary>
        /// Records the item and its scene object in the item manager for OnItemButtonClicked to
        /// use, then shows the pickup button with the item's sprite.
        /// </summary>
        public void ShowItemButton(Item item, GameObject itemGameObject)
        {
            GameManager.instance.itemManagerScript.itemLastInteractedWith = item;
            GameManager.instance.itemManagerScript.itemGameObjectLastInteractedWith = itemGameObject;

            itemPickupButton.SetActive(true);
            itemPickupButtonImage.sprite = item.itemImage;
            itemPickupButtonImage.enabled = true;

            // Fits the sprite to 168 units on its longer side, so a 64 by 32 sprite is drawn at
            // 168 by 84.
            if (item.itemImage.rect.width > item.itemImage.rect.height)
            {
                float ratio = item.itemImage.rect.height / item.itemImage.rect.width;
                itemPickupButtonImage.rectTransform.sizeDelta = new Vector2(168f, 168f * ratio);
            }
            else
            {
                float ratio = item.itemImage.rect.width / item.itemImage.rect.height;
                itemPickupButtonImage.rectTransform.sizeDelta = new Vector2(168f * ratio, 168f);
            }
        }

        public void HideItemButton()
        {
            // Clearing both references leaves OnItemButtonClicked with no item to act on until
            // ShowItemButton runs again.
            GameManager.instance.itemManagerScript.itemLastInteractedWith = null;
            GameManager.instance.itemManagerScript.itemGameObjectLastInteractedWith = null;

            itemPickupButton.SetActive(false);
            itemPickupButtonImage.sprite = null;
            itemPickupButtonImage.enabled = false;
        }

        public void OnItemButtonClicked()
        {
            // A false result means the inventory is full. The item then stays on the board and the
            // button stays visible.
            if (GameManager.instance.itemManagerScript.AddItemToInventory(GameManager.instance.itemManagerScript.itemLastInteractedWith))
            {
                // Unidentified scrolls and potions are announced by their unidentifiedName and
                // other items by itemName; ranged weapons get no message.
                if (GameManager.instance.itemManagerScript.itemLastInteractedWith.type == ItemManager.ItemTypes.SCROLL && !GameManager.instance.itemManagerScript.itemLastInteractedWith.identified)
                {
                    AddInfoText("A mysterious Scroll with the letters " + GameManager.instance.itemManagerScript.itemLastInteractedWith.unidentifiedName + " inscribed on it is added to the inventory");
                }
                else if (GameManager.instance.itemManagerScript.itemLastInteractedWith.type == ItemManager.ItemTypes.POTION && !GameManager.instance.itemManagerScript.itemLastInteractedWith.identified)
                {
                    AddInfoText("A mysterious Potion with the letters " + GameManager.instance.itemManagerScript.itemLastInteractedWith.unidentifiedName + " inscribed on it is added to the inventory");
                }
                else if (!(GameManager.instance.itemManagerScript.itemLastInteractedWith.type == ItemManager.ItemTypes.WEAPON && GameManager.instance.itemManagerScript.itemLastInteractedWith.ranged))
                {
                    AddInfoText(GameManager.instance.itemManagerScript.itemLastInteractedWith.itemName + " added to the inventory");
                }

                // The board object is destroyed before HideItemButton clears the reference to it.
                Destroy(GameManager.instance.itemManagerScript.itemGameObjectLastInteractedWith);
                HideItemButton();

                SoundManager.instance.PlaySingle(GameManager.instance.pickupItem, 1f);
            }
            else
            {
                AddInfoText("Inventory full! Item could not be added to the inventory.");
            }
        }

        public void UpdateInventory()
        {
            // The close button is hidden while either scroll's static ITEM_IN_USE flag is set, so
            // the inventory stays open until a target is chosen.
            inventoryCloseButton.SetActive(!(ScrollOfIdentificationEffect.ITEM_IN_USE || ScrollOfUpgradeEffect.ITEM_IN_USE));

            // Slots beyond the inventory count are cleared, so removed items disappear; inventory
            // entries beyond the slot count are not shown.
            for (int i = 0; i < itemSlots.Length; i ++)
            {
                if (i < GameManager.instance.itemManagerScript.inventory.Count)
                {
                    itemSlots[i].AssignItem(GameManager.instance.itemManagerScript.inventory[i]);
                }
                else
                {
                    itemSlots[i].ClearSlot();
                }
            }
        }

        /// <summary>
        /// Fills the description panel for itemToDescribe, chooses which action buttons appear and
        /// how they are labelled, then replaces the open panel with panel 4.
        /// </summary>
        public void ShowItemDescription()
        {
            Item item = GameManager.instance.itemManagerScript.itemToDescribe.item;

            if (item.type == ItemManager.ItemTypes.WEAPON)
            {
                itemDamageText.gameObject.SetActive(true);
                // The upgrade level adds to the top of the damage range and subtracts from the
                // strength requirement. damage.y 5.6 rounds to 6, so upgrade 2 shows 0 - 8.
                itemDamageText.text = "WEAPON DAMAGE: 0 - " + (Mathf.RoundToInt(item.damage.y) + GameManager.instance.itemManagerScript.itemToDescribe.upgradeLevel);
                itemRequiredStrengthText.text = "REQUIRED STRENGTH: " + (item.weaponRequiredStrength - GameManager.instance.itemManagerScript.itemToDescribe.upgradeLevel);
                itemRequiredStrengthText.gameObject.SetActive(true);
            }
            else if (item.type == ItemManager.ItemTypes.ARMOR)
            {
                itemDamageText.gameObject.SetActive(true);
                itemDamageText.text = "DAMAGE ABSORBTION: 0 - " + (Mathf.RoundToInt(item.damage.y) + GameManager.instance.itemManagerScript.itemToDescribe.upgradeLevel);
                itemRequiredStrengthText.text = "REQUIRED STRENGTH: " + (item.weaponRequiredStrength - GameManager.instance.itemManagerScript.itemToDescribe.upgradeLevel);
                itemRequiredStrengthText.gameObject.SetActive(true);
            }
            else
            {
                itemDamageText.gameObject.SetActive(false);
                itemRequiredStrengthText.gameObject.SetActive(false);
            }

            // Only scrolls and potions can show as unidentified. Their title is then the
            // unidentifiedName and the description text is blanked below.
            bool unidentified = false;
            if (item.type == ItemManager.ItemTypes.SCROLL || item.type == ItemManager.ItemTypes.POTION)
            {
                if (!item.identified)
                {
                    itemDescriptionTitleText.text = item.unidentifiedName;
                    unidentified = true;
                }
                else
                {
                    itemDescriptionTitleText.text = item.itemName;
                }
            }
            else
            {
                itemDescriptionTitleText.text = item.itemName;
            }

            itemImage.sprite = item.itemImage;
            // Same fit as the pickup button, using 110 units for the longer side.
            if (item.itemImage.rect.width > item.itemImage.rect.height)
            {
                float ratio = item.itemImage.rect.height / item.itemImage.rect.width;
                itemImage.rectTransform.sizeDelta = new Vector2(110f, 110f * ratio);
            }
            else
            {
                float ratio = item.itemImage.rect.width / item.itemImage.rect.height;
                itemImage.rectTransform.sizeDelta = new Vector2(110f * ratio, 110f);
            }


            if (!unidentified)
            {
                itemDescriptionTypeText.text = item.type.ToString();
                itemDescriptionText.text = item.itemDescription;
                // Showing the delay if it is a weapon or armor
                if (item.type == ItemManager.ItemTypes.WEAPON || item.type == ItemManager.ItemTypes.ARMOR)
                {
                    // Weapon and armour descriptions gain a SPEED line, taken from item.delay,
                    // after a blank line.
                    itemDescriptionText.text += System.Environment.NewLine + System.Environment.NewLine + "SPEED:" + item.delay;
                }
            }
            else
            {
                itemDescriptionTypeText.text = item.type.ToString();
                itemDescriptionText.text = string.Empty;
            }

            // Button 1 (discard) is hidden for items of type NONE.
            if (item.type == ItemManager.ItemTypes.NONE)
            {
                itemUseButtons[1].gameObject.SetActive(false);
            }
            else
            {
                itemUseButtons[1].gameObject.SetActive(true);
            }

            // Show the throw button for potions, weapons and armor
            if (item.type == ItemManager.ItemTypes.POTION || item.type == ItemManager.ItemTypes.WEAPON || item.type == ItemManager.ItemTypes.ARMOR)
            {
                itemUseButtons[2].gameObject.SetActive(true);
            }
            else
            {
                itemUseButtons[2].gameObject.SetActive(false);
            }

            itemUseButtonsText[0].text = "USE";
            itemUseButtonsText[1].text = "DISCARD";
            // Non-consumables read EQUIP. When already equipped, button 0 is hidden and discard is
            // relabelled REMOVE, which OnItemDiscardButton treats as unequipping.
            if (!item.isConsumable)
            {
                if (GameManager.instance.itemManagerScript.itemToDescribe.equipped)
                {
                    itemUseButtons[0].gameObject.SetActive(false);
                    itemUseButtonsText[1].text = "REMOVE";
                }
                else
                {
                    itemUseButtons[0].gameObject.SetActive(true);
                    itemUseButtonsText[0].text = "EQUIP";
                }
            }
            else
            {
                itemUseButtons[0].gameObject.SetActive(true);
            }
            // HideMsgPanel closes the open panel and the canvas, and ShowMsgPanel reopens the
            // canvas with panel 4.
            HideMsgPanel();
            ShowMsgPanel(4);
        }

        public void OnItemUseButton()
        {
            // Consumables run Use and are removed from the inventory; other items are equipped
            // through both Player and the item manager.
            if (GameManager.instance.itemManagerScript.itemToDescribe.item.isConsumable)
            {
                GameManager.instance.itemManagerScript.itemToDescribe.item.Use();
                GameManager.instance.itemManagerScript.RemoveItemFromInventory(GameManager.instance.itemManagerScript.itemToDescribe);
            }
            else
            {
                Player.instance.EquipItem(GameManager.instance.itemManagerScript.itemToDescribe);
                GameManager.instance.itemManagerScript.EquipCurrentItem();
            }

            // After use, an identification or upgrade scroll whose static ITEM_IN_USE flag is set
            // is waiting for a target item. In that case the inventory (panel 3) is reopened and
            // no turn is consumed yet; any other use closes the menus and consumes a turn.
            bool itemInUse = false;
            for (int i = 0; i < GameManager.instance.itemManagerScript.itemToDescribe.item.itemEffects.Length; i++)
            {
                if (GameManager.instance.itemManagerScript.itemToDescribe.item.itemEffects[i].GetType() == typeof(ScrollOfIdentificationEffect) && ScrollOfIdentificationEffect.ITEM_IN_USE
                    || GameManager.instance.itemManagerScript.itemToDescribe.item.itemEffects[i].GetType() == typeof(ScrollOfUpgradeEffect) && ScrollOfUpgradeEffect.ITEM_IN_USE)
                {
                    itemInUse = true;
                }
            }

            if (itemInUse)
            {
                HideMsgPanel(3);
            }
            else
            {
                HideMsgPanel();
                Player.instance.ConsumeTurn();
            }
        }

        public void OnItemDiscardButton()
        {
            // Equipped items are only unequipped and stay in the inventory, while unequipped items
            // are removed. Either way a turn is consumed.
            if (GameManager.instance.itemManagerScript.itemToDescribe.equipped)
            {
                Player.instance.RemoveEquippedItem(GameManager.instance.itemManagerScript.itemToDescribe);
                GameManager.instance.itemManagerScript.itemToDescribe.equipped = false;
            }
            else
            {
                GameManager.instance.itemManagerScript.RemoveItemFromInventory(GameManager.instance.itemManagerScript.itemToDescribe);
            }
            HideMsgPanel();
            Player.instance.ConsumeTurn();
        }

        public void OnThrowPotion()
        {
            // Weapons and armour are equipped first if they are not already, so the item that gets
            // thrown is the equipped one.
            if (GameManager.instance.itemManagerScript.itemToDescribe.item.type == ItemManager.ItemTypes.WEAPON || GameManager.instance.itemManagerScript.itemToDescribe.item.type == ItemManager.ItemTypes.ARMOR)
            {
                // If item selected is not equipped, equip it first
                if (!GameManager.instance.itemManagerScript.itemToDescribe.equipped)
                {
                    Player.instance.EquipItem(GameManager.instance.itemManagerScript.itemToDescribe);
                    GameManager.instance.itemManagerScript.EquipCurrentItem();
                }
            }

            Player.instance.throwingPotion = true;
            // Any pending movement path is cleared when throwing mode starts.
            GameManager.instance.path.Clear();

            // HideMsgPanel without an argument does not call ShowMsgPanel, so it does not cancel
            // the throw just set. Opening a panel after this point would cancel it.
            HideMsgPanel();
            potionThrowingPanel.SetActive(true);
        }

        /// <summary>
        /// Called by ShowMsgPanel each time a panel opens, and it also leaves throwing mode.
        /// </summary>
        public void CancelPotionThrow()
        {
            Player.instance.throwingPotion = false;
            potionThrowingPanel.SetActive(false);
        }

        public void SetMusicVolume(float value)
        {
            SoundManager.instance.musicSource.volume = value;
        }

        /// <summary>
        /// Writes the same value to every effects source; Awake reads the slider back from source
        /// 0.
        /// </summary>
        public void SetSoundEffectsVolume(float value)
        {
            for (int i = 0; i < SoundManager.instance.efxSources.Length; i++)
            {
                SoundManager.instance.efxSources[i].volume = value;
            }
        }
    }
}
