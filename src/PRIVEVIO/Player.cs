/*
 * Drives the player's actor in a turn-based grid dungeon. A mouse click is snapped to the nearest
 * lit, see-through tile and becomes one of four things: a wait, a potion throw, a ranged shot, or
 * an A* path stored in GameManager.path. FixedUpdate takes one step per turn from that path, or
 * from the auto-explore Dijkstra map, while energyBalance decides how many turns pass to the
 * enemies. Melee attacks, ranged shots and incoming hits share the same rule: an item's required
 * strength minus its upgrade level is compared with the player's strength. Health and XP are shown
 * in UI elements found by name in Start, so Start must run before Damage, AddHealth or UpdateXP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using MahjongChampions;
using Lean;

namespace PRIVEVIO
{
    /// <summary>
    /// Single player actor. It implements IDamageable so enemies attack it through Damage, and it
    /// extends MovingObject, whose AttemptMove, FinishedMove, CalculateSpeed and OnCantMove hooks
    /// it overrides.
    /// </summary>
    public class Player : MovingObject, IDamageable
    {
        public float restartLevelDelay = 1f;

        [Header("Audio")]
        public AudioClip audioMove1;

        public AudioClip audioMove2;
        public AudioClip audioAttack1;
        public AudioClip audioAttack2;

        [Header("Hands")]
        public Transform hand1;

        public Transform hand2;
        public GameObject hand1Object;
        public GameObject hand2Object;
        /// <summary>
        /// The HasItem flags are set and cleared together with hand1Item and hand2Item by EquipItem
        /// and RemoveEquippedItem. Code tests the flag before reading the item. Hand1 is used as
        /// the weapon slot, and hand2's item is treated as armor in CalculateSpeed and Damage.
        /// </summary>
        public bool hand1HasItem;
        public bool hand2HasItem;
        public InventoryItem hand1Item;
        public InventoryItem hand2Item;
        /// <summary>
        /// Weapon component of the equipped model, set only when the hand1 item is ranged;
        /// ShootRangedWeapon configures and fires it.
        /// </summary>
        public Weapon hand1RangedWeapon;

        private Text healthText;
        private Slider healthSlider;
        private Text xpText;
        private Slider xpSlider;

        /// <summary>
        /// World point under the mouse on the click plane. If the ray misses the plane, it keeps
        /// its previous value.
        /// </summary>
        private Vector3 targetPosition = Vector3.zero;
        private Plane plane;
        /// <summary>
        /// The plane is built on the first click rather than in Start, because it is placed using
        /// boardScript.playerOffset.
        /// </summary>
        private bool planeInit = true;
        public bool exitFound;

        [HideInInspector] public int numberOfMonstersKilled;

        /// <summary>
        /// XP needed to reach each level. xpLevels[level - 1] is where the current level starts and
        /// xpLevels[level] is the next threshold, so level must stay between 1 and 25. Example:
        /// level 2 with 30 XP fills the slider to (30 - 10) / (25 - 10) = 0.67.
        /// </summary>
        private int[] xpLevels = new int[] { 0, 10, 25, 45, 70, 100, 135, 175, 220, 270, 325, 385, 450, 520, 595, 675, 760, 850, 945, 1045, 1150, 1260, 1375, 1495, 1620, 1750 };
        /// <summary>
        /// Raises level-up and potion particles 6 units above the player's origin.
        /// </summary>
        private Vector3 particleOffset = new Vector3(0f, 6f, 0f);

        /// <summary>
        /// Singleton reference, set in Awake and cleared in OnDestroy only by the object that owns
        /// it.
        /// </summary>
        public static Player instance = null;

        /// <summary>
        /// While set, Damage forces the dodge roll to 0. FixedUpdate clears it when the player's
        /// next turn actually begins.
        /// </summary>
        public bool stunned;
        /// <summary>
        /// Shots and throws add to this: a plasma shot adds 0.25, a normal shot sets it to the
        /// bullet travel distance / 50, and a throw adds the flight time.
        /// </summary>
        [HideInInspector] public float moveDelay;
        [HideInInspector] public bool autoExplore;
        /// <summary>
        /// While set, the next map click chooses a throw target instead of a path, and walking onto
        /// items does not pick them up.
        /// </summary>
        [HideInInspector] public bool throwingPotion;
        /// <summary>
        /// Counts ConsumeTurn calls so that only every third one advances the turn counters.
        /// </summary>
        [HideInInspector] public int consumeTurnIndex;

        
        /// <summary>
        /// The first Player becomes the instance, and any later duplicate destroys its own
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        protected override void Start()
        {
            // Health is read from GameManager because OnDisable writes it back there, which
            // carries it across scene reloads.
            health = GameManager.instance.healthPoints;
            healthText = GameObject.Find("Text_Health").GetComponent<Text>();
            healthSlider = GameObject.Find("Slider_Health").GetComponent<Slider>();
            xpText = GameObject.Find("Text_XP").GetComponent<Text>();
            xpSlider = GameObject.Find("Slider_XP").GetComponent<Slider>();
            healthText.text = "HP:" + health.ToString();
            healthSlider.value = (float)health / maxHealth;
            xpText.text = "XP Level:" + level.ToString();
            // Fraction of the way through the current level. It needs level in 1..25 and xp at or
            // above xpLevels[level - 1].
            xpSlider.value = (float)(xp - xpLevels[level - 1]) / (xpLevels[level] - xpLevels[level - 1]);
            // Only mat1 is updated here. After each move, SendPlayerPositionToShader updates both
            // materials.
            GameManager.instance.mat1.SetVector("_PlayerPosition", transform.position);
            base.Start();
        }

        /// <summary>
        /// Stores current health so the next Player's Start can read it. This runs, for example,
        /// when FinishedMove disables the component on reaching the exit.
        /// </summary>
        private void OnDisable()
        {
            GameManager.instance.healthPoints = health;
        }

        private void SetTargetPosition()
        {
            if (planeInit)
            {
                // Horizontal plane through playerOffset * 1.25. Clicks are intersected at this
                // height, not at floor level.
                plane = new Plane(Vector3.up, GameManager.instance.boardScript.playerOffset * 1.25f);
                planeInit = false;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            float distance = 0f;

            if (plane.Raycast(ray, out distance))
            {
                targetPosition = ray.GetPoint(distance);
            }
        }

        protected override void Update()
        {
            // Clicks on UI elements are ignored, and any click cancels auto-explore.
            if (Input.GetMouseButtonDown(0))
            {
                if (IsPointerOverUIObject())
                    return;

                if (autoExplore)
                {
                    autoExplore = false;
                }

                SetTargetPosition();

                int xSize = GameManager.instance.boardScript.xSize;
                int ySize = GameManager.instance.boardScript.ySize;
                float tilesize = GameManager.instance.boardScript.tilesize_InWorldUnits;
                float shortestDistSqr = float.MaxValue;
                int xPosShortestDist = -1;
                int yPosShortestDist = -1;
                // Every tile is checked, but only tiles that are see-through and lit (lightmap
                // above 0) qualify. Tile (i, j) sits at world x = i * tilesize, z = j * tilesize.
                // Example: with tilesize 12, a click at (26, 0, 13) picks tile (2, 1), because its
                // squared distance is 4 + 1 = 5. On a tie, the strict comparison keeps the tile
                // found first.
                for (int i = 0; i < xSize; i++)
                {
                    for (int j = 0; j < ySize; j++)
                    {
                        if (GameManager.instance.canSeeThroughGridPosition(i, j) && GameManager.instance.lightmap[i, j] > 0f)
                        {
                            float xPos = i * tilesize;
                            float yPos = j * tilesize;
                            float xDist = targetPosition.x - xPos;
                            float yDist = targetPosition.z - yPos;
                            float distSqr = xDist * xDist + yDist * yDist;
                            if (shortestDistSqr > distSqr)
                            {
                                shortestDistSqr = distSqr;
                                xPosShortestDist = i;
                                yPosShortestDist = j;
                            }
                        }
                    }
                }

                // The indexes stay at -1 when no tile is lit and see-through, and then the click
                // does nothing.
                if (xPosShortestDist > -1 && yPosShortestDist > -1)
                {
                    FindPathAStar(xPosShortestDist, yPosShortestDist);
                }
            }

            base.Update();
        }

        private void FixedUpdate()
        {
            // The player acts only on its own turn, when no move is animating, outside setup, and
            // while no message canvas is shown.
            if (!GameManager.instance.playersTurn || moving || GameManager.instance.doingSetup || GameManager.instance.uiManagerScript.msgCanvas.activeSelf)
            {
                return;
            }

            // Energy added by moves and attacks is paid back here one unit per turn. Each positive
            // unit passes the turn to the enemies without the player acting, so a costlier action
            // means more skipped turns.
            if (energyBalance > 0)
            {
                energyBalance--;
                GameManager.instance.playersTurn = false;
                return;
            }

            if (GameManager.instance.enemyRangedAttackDelay > 0f)
            {
                // In FixedUpdate, Time.deltaTime is the fixed step. The player waits until an
                // enemy ranged attack's delay has run down.
                GameManager.instance.enemyRangedAttackDelay -= Time.deltaTime;
                return;
            }

            // A stun lasts only until the player's turn comes round again.
            if(stunned)
            {
                stunned = false;
                stunnedPE.SetActive(false);
            }

            int horizontal = 0;
            int vertical = 0;

            if (autoExplore)
            {
                // The map is rebuilt every step. Rebuilding can switch autoExplore off, which the
                // next check handles by skipping the turn.
                GameManager.instance.BuildAutoExploreDijkstra();

                if (!autoExplore)
                    return;

                int xSize = GameManager.instance.boardScript.xSize;
                int ySize = GameManager.instance.boardScript.ySize;
                int lowestDijkstraValue = GameManager.DMAX;
                // The test i * i != j * j keeps only the four orthogonal neighbours, in the order
                // (-1,0), (0,-1), (0,1), (1,0). The lowest map value wins, and ties go to the
                // earlier one. If every neighbour is at or above DMAX, no direction is chosen and
                // no move happens.
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i * i != j * j)
                        {
                            int xLoc = gridPosition.x + i;
                            int yLoc = gridPosition.y + j;
                            if (xLoc > -1 && yLoc > -1 && xLoc < xSize && yLoc < ySize)
                            {
                                int dijkstraValue = GameManager.instance.dijkstraAutoExplorePlayer[xLoc, yLoc];
                                if (dijkstraValue < lowestDijkstraValue)
                                {
                                    lowestDijkstraValue = dijkstraValue;
                                    horizontal = i;
                                    vertical = j;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The path is stored target-first, so the next step is the last element. It is
                // removed as it is used.
                int pathIndex = GameManager.instance.path.Count;
                if (pathIndex > 0)
                {
                    Coord pathGridPos = GameManager.instance.path[pathIndex - 1];
                    horizontal = pathGridPos.x - gridPosition.x;
                    vertical = pathGridPos.y - gridPosition.y;
                    GameManager.instance.path.RemoveAt(pathIndex - 1);
                }
            }


            // A step longer than one tile means the path no longer starts next to the player, so
            // the whole path is dropped and no turn is used.
            if (GameManager.fastAbs(horizontal) > 1)
            {
                GameManager.instance.path.Clear();
                return;
            }
            if (GameManager.fastAbs(vertical) > 1)
            {
                GameManager.instance.path.Clear();
                return;
            }

            // With no step to take, nothing happens and the turn is not spent.
            if (horizontal != 0 || vertical != 0)
            {
                // Turn counters advance before the move is tried, so a turn counts even when
                // AttemptMove returns false.
                IncrementTurnVariables();
                if(AttemptMove(horizontal, vertical))
                {
                    SoundManager.instance.RandomizeSfx(1f, audioMove1, audioMove2);
                    GameManager.instance.uiManagerScript.HideItemButton();
                }
            }
        }

        private void IncrementTurnVariables()
        {
            // Once the counter reaches 50, SpawnNewEnemies is called on every turn for as long as
            // the counter stays at or above 50.
            GameManager.instance.numberOfTurnsCompleted++;

            if (GameManager.instance.numberOfTurnsCompleted >= 50)
            {
                GameManager.instance.SpawnNewEnemies();
            }

            GameManager.instance.timeOnLevel++;
            // A report fires when timeOnLevel passes the duration. Each report raises the danger
            // count, and while the duration is above 20 it shrinks by the rate, is clamped at 20,
            // and the rate doubles. Example: duration 100 with rate 10 becomes 90, then 70 (rate
            // 20), then 30 (rate 40), then 20 (clamped from -50).
            if (GameManager.instance.timeOnLevel > GameManager.instance.scoutingReportDuration)
            {
                GameManager.instance.uiManagerScript.AddInfoText("ENEMY SCOUTS REPORT IN.");
                GameManager.instance.uiManagerScript.AddInfoText("Enemy attacks and defences against you are now more effective.");
                GameManager.instance.numberOfScoutingReportsCompleted++;
                if(GameManager.instance.scoutingReportDuration > 20)
                {
                    GameManager.instance.scoutingReportDuration -= GameManager.instance.scoutingReportDecreaseRate;
                    GameManager.instance.scoutingReportDuration = GameManager.instance.scoutingReportDuration >= 20 ? GameManager.instance.scoutingReportDuration : 20;
                    GameManager.instance.scoutingReportDecreaseRate *= 2;
                }
                SoundManager.instance.PlaySingle(GameManager.instance.scoutingReportClip);
                GameManager.instance.timeOnLevel = 0;
            }
            // Shows the turns left until the next report and a danger level equal to the number of
            // reports so far plus one.
            GameManager.instance.uiManagerScript.scoutingReportText.text = "SCOUTING REPORT IN:" + (GameManager.instance.scoutingReportDuration - GameManager.instance.timeOnLevel) + " TURNS  (DANGER LEVEL:" + (GameManager.instance.numberOfScoutingReportsCompleted + 1) + ")";
        }

        protected override bool AttemptMove(int xDir, int yDir)
        {
            return base.AttemptMove(xDir, yDir);
        }

        protected override void FinishedMove()
        {
            base.FinishedMove();
            // Field of view is recomputed from the new tile before the exit check.
            GameManager.instance.UpdateFOV(gridPosition.x, gridPosition.y);

            // Stepping onto the exit is refused while any boss lives. Otherwise the scene reloads,
            // and the collider and component are disabled so no further input or hits reach this
            // player.
            if (GameManager.instance.boardScript.levelGrid[gridPosition.x, gridPosition.y] == BoardManager.TileType.Exit)
            {
                if (GameManager.instance.numberOfBossesAlive > 0)
                {
                    GameManager.instance.uiManagerScript.AddInfoText("Boss Enemy has sealed the exit.");
                    GameManager.instance.uiManagerScript.AddInfoText("Kill the boss to unseal the exit.");
                }
                else
                {
                    Restart();
                    boxCollider3D.enabled = false;
                    enabled = false;
                    Debug.Log("Exit Found");
                    exitFound = true;
                }
            }
            SendPlayerPositionToShader();
        }

        protected override void CalculateSpeed()
        {
            // The Dijkstra map is rebuilt here, whenever move energy is charged.
            GameManager.instance.BuildDijkstra();
            float armorSpeedMod = 1f;
            // Armor heavier than the player's strength makes each move cost more: energy is
            // multiplied by 1.3 per missing point. Example: armor needing 5 with strength 3 gives
            // 1.3^2 = 1.69, so a moveEnergy of 10 costs 17.
            if (hand2HasItem)
            {
                int armorStrength = 0;
                if (hand2HasItem)
                {
                    // Each upgrade level lowers an item's effective strength requirement by one.
                    armorStrength = hand2Item.item.weaponRequiredStrength - hand2Item.upgradeLevel;
                }
                if (armorStrength > strength)
                {
                    armorSpeedMod = Mathf.Pow(1.3f, armorStrength - strength);
                }
            }

            energyBalance += Mathf.RoundToInt(moveEnergy * armorSpeedMod);
        }

        /// <summary>
        /// Melee attack against whatever blocked the move. It rolls damage from the player's attack
        /// and weapon, lets the target resolve the hit, wears the weapon, and charges attack
        /// energy.
        /// </summary>
        protected override void OnCantMove(IDamageable component)
        {
            int damageRoll = 0;
            
            int weaponStrength = 0;
            int accuracyRolls = accuracy;
            float delay = 1f;
            if (hand1HasItem)
            {
                // Without a weapon, delay stays 1 and accuracyRolls stays the player's base
                // accuracy.
                delay = hand1Item.item.delay;
                weaponStrength = hand1Item.item.weaponRequiredStrength - hand1Item.upgradeLevel;
                if (weaponStrength > strength)
                {
                    // With too heavy a weapon, the rolls times weaponAccuracy are divided by 1.5
                    // per missing point of strength, and the product is rounded.
                    accuracyRolls = Mathf.RoundToInt(accuracyRolls * hand1Item.item.weaponAccuracy/Mathf.Pow(1.5f, weaponStrength - strength));
                    // Too heavy a weapon also slows attacks, multiplying the delay by 1.2 per
                    // missing point of strength.
                    delay = hand1Item.item.delay * Mathf.Pow(1.2f, weaponStrength - strength);
                }
                else
                {
                    accuracyRolls = Mathf.RoundToInt(accuracyRolls * hand1Item.item.weaponAccuracy);
                }
            }


            // The range is base attack plus a weapon roll. That roll is a float between damage.x
            // and damage.y + 1, rounded, plus upgradeLevel - 1. Example: damage (2, 4) at upgrade
            // level 1 adds a value from 2 to 5.
            int attackRange = attack;

            if (hand1HasItem)
            {
                attackRange += Mathf.RoundToInt(UnityEngine.Random.Range(hand1Item.item.damage.x, hand1Item.item.damage.y + 1f)) + (hand1Item.upgradeLevel - 1);
                if(strength > weaponStrength)
                {
                    // The integer Random.Range excludes its maximum, so surplus strength adds 0 up
                    // to the full surplus.
                    attackRange += UnityEngine.Random.Range(0, strength - weaponStrength + 1);
                }
            }

            int k;
            // The damage roll is the average of accuracyRolls uniform draws from 0 to attackRange.
            // More rolls pull the result toward the middle of the range; no rolls give 0.
            for (k = 0; k < accuracyRolls; k++)
            {
                damageRoll += UnityEngine.Random.Range(0, attackRange + 1);
            }
            damageRoll = Mathf.RoundToInt((float)damageRoll / Mathf.Max(accuracyRolls, 1));
            SoundManager.instance.RandomizeSfx(1f, audioAttack1, audioAttack2);

            // The same GameManager.attackModifier also scales the player's block roll in Damage.
            damageRoll = Mathf.RoundToInt(damageRoll * GameManager.instance.attackModifier);
            // The attack roll is 0 to accuracyRolls - 1. When accuracyRolls is 0 or 1, it is
            // always 0.
            int damage = component.Damage(UnityEngine.Random.Range(0, accuracyRolls), damageRoll, entityName);
            // The weapon loses durability only when the target's returned damage is above -5. At 0
            // durability, it is removed from the inventory and unequipped.
            if(hand1HasItem && damage > -5)
            {
                hand1Item.durability--;
                if (hand1Item.durability <= 0)
                {
                    GameManager.instance.itemManagerScript.RemoveItemFromInventory(hand1Item);
                    GameManager.instance.uiManagerScript.AddInfoText(hand1Item.item.itemName + " was destroyed in battle");
                    RemoveEquippedItem(hand1Item);
                }
            }
            // Slower or too-heavy weapons make the attack cost more energy, and so more skipped
            // turns.
            energyBalance += Mathf.RoundToInt(attackEnergy * delay);
            // Attacking cancels any queued path so the player does not keep walking afterwards.
            if (GameManager.instance.path.Count > 0)
                GameManager.instance.path.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            // Touching an item triggers its interaction, unless a potion throw is in progress.
            if(!throwingPotion && other.tag == "Item")
            {
                other.GetComponent<ItemInteractable>().Interact();
            }
        }

        private bool CheckIfGameOver()
        {
            return health <= 0;
        }

        private void Restart()
        {
            // Reloads the active scene by build index through LevelTransition.
            LevelTransition.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex);
        }

        /// <summary>
        /// Resolves an incoming attack. It compares the attack roll with a dodge roll, subtracts a
        /// block roll, wears the armor, applies the damage, and ends the game at 0 health. It
        /// returns the damage after blocking: 0 for a dodge or a full block.
        /// </summary>
        public int Damage(int attackRoll, int damage, string name)
        {
            Debug.Log("Accuracy of Attack:" + attackRoll + "; Damage of Attack:" + damage);
            // Surplus strength over the armor's requirement adds to the dodge range, and each
            // missing point divides it by 1.5. Example: dodge 3 with armor needing 5 and strength
            // 3 gives 3 / 2.25, which rounds to 1.
            int dodgeRange = dodge;
            int armorStrength = 0;
            if(hand2HasItem)
            {
                armorStrength = hand2Item.item.weaponRequiredStrength - hand2Item.upgradeLevel;
                if (strength > armorStrength)
                {
                    dodgeRange += strength - armorStrength;
                }
                else if (strength < armorStrength)
                {
                    dodgeRange = Mathf.RoundToInt(dodgeRange / Mathf.Pow(1.5f, armorStrength - strength));
                }
            }
            GameObject infoMessage = Instantiate(GameManager.instance.textAttackInfoPrefab, transform.position, Camera.main.transform.rotation);
            TextMesh textMesh = infoMessage.GetComponent<TextMesh>();
            // The dodge roll is 0 to dodgeRange. A stunned player always rolls 0.
            int dodgeRoll = UnityEngine.Random.Range(0, dodgeRange + 1);
            if (stunned)
            {
                dodgeRoll = 0;
            }
            int defenseRoll = 0;
            int defenseRange = defense;
            if(hand2HasItem)
            {
                // Armor adds to defence the same way a weapon adds to attack: a rounded roll over
                // its damage range plus upgradeLevel - 1.
                defenseRange += Mathf.RoundToInt(UnityEngine.Random.Range(hand2Item.item.damage.x, hand2Item.item.damage.y + 1f)) + (hand2Item.upgradeLevel - 1);
            }
            defenseRoll += UnityEngine.Random.Range(0, defenseRange + 1);

            int blockRoll = Mathf.RoundToInt(defenseRoll * GameManager.instance.attackModifier);

            GameManager.instance.uiManagerScript.AddInfoText(name.ToUpper() + " - Acc:" + attackRoll + "; Dmg:" + damage + "; " + entityName.ToUpper() + " - Dodge:" + dodgeRoll + "; Def:" + blockRoll);

            // Ties go to the defender, so an attack roll of 0 is always dodged.
            if (attackRoll <= dodgeRoll)
            {
                damage = 0;
                GameManager.instance.uiManagerScript.AddInfoText(entityName + " dodged " + name);
                textMesh.text = "Dodge";
                textMesh.color = GameManager.instance.dodgeColor;
            }
            else
            {
                damage -= blockRoll;
                Debug.Log(damage);
                // When the block absorbs everything, an unarmored player still takes 1 damage
                // about a third of the time, while an armored player takes none.
                if (damage <= 0)
                {
                    //Give player some protection
                    if (!hand2HasItem && UnityEngine.Random.value <= 0.33f)
                    {
                        damage = 1;
                    }
                    else
                    {
                        damage = 0;
                    }
                }
                // Armor wears on every hit that is not dodged, even one it fully blocks.
                if(hand2HasItem)
                {
                    hand2Item.durability--;
                    if (hand2Item.durability <= 0)
                    {
                        GameManager.instance.itemManagerScript.RemoveItemFromInventory(hand2Item);
                        GameManager.instance.uiManagerScript.AddInfoText(hand2Item.item.itemName + " was destroyed in battle");
                        RemoveEquippedItem(hand2Item);
                    }
                }

                GameManager.instance.cameraFollowScript.shakeDuration = 0.5f;
                if (damage == 0)
                {
                    GameManager.instance.uiManagerScript.AddInfoText(entityName + " blocked attacked by " + name);
                }
                else
                {
                    GameManager.instance.uiManagerScript.AddInfoText(entityName + " was attacked by " + name);
                }
                if (damage == 0)
                {
                    textMesh.text = "Blocked";
                }
                else
                {
                    // The floating number is capped at remaining health, so it never shows more
                    // than was actually lost.
                    textMesh.text = "-" + (damage <= health ? damage.ToString() : health.ToString());
                }
                textMesh.color = GameManager.instance.attackColor;

                if (damage > 0)
                {
                    health = health - damage;

                    // Health is clamped at 0 so the UI never shows a negative value.
                    if (health < 0)
                    {
                        health = 0;
                    }
                    healthText.text = "HP:" + health.ToString();
                    healthSlider.value = (float)health / maxHealth;
                    Damage();
                    // The cause of death is stored on GameManager before GameOver is called.
                    if (CheckIfGameOver())
                    {
                        GameManager.instance.causeOfDeathStr = entityName + " was killed by " + name;
                        GameManager.instance.uiManagerScript.AddInfoText(GameManager.instance.causeOfDeathStr);
                        GameManager.instance.GameOver();
                    }
                }
            }
            return damage;
        }

        public void AddHealth(int healthRestored)
        {
            Debug.Log("Adding health");
            // Healing is capped at the missing health. Example: health 18 of 20 restored by 5 adds
            // only 2, and the popup shows +2HP.
            int healthAdded = healthRestored <= (maxHealth - health) ? healthRestored : maxHealth - health;
            health += healthAdded;
            healthText.text = "HP:" + health.ToString();
            healthSlider.value = (float)health / maxHealth;

            GameManager.instance.SpawnText("+" + healthAdded + "HP", transform.position, GameManager.instance.healthColor);
        }

        /// <summary>
        /// Replaces the model in the item's slot. Hand1 items also become the active weapon, and a
        /// ranged one caches its Weapon component. The previous InventoryItem is not unequipped
        /// here, only its model is destroyed.
        /// </summary>
        public void EquipItem(InventoryItem inventoryItem)
        {
            if (inventoryItem.item.equipOn == Item.EquipOn.Hand1)
            {
                Destroy(hand1Object);
            }
            else if(inventoryItem.item.equipOn == Item.EquipOn.Hand2)
            {
                Destroy(hand2Object);
            }
            if(inventoryItem.item.equipOn == Item.EquipOn.Hand1)
            {
                GameObject equippedItem = Instantiate(inventoryItem.item.itemPrefab, hand1.position, visualTransform.rotation);
                equippedItem.transform.parent = hand1;
                // For hand1, the handle offset is subtracted in local space after parenting. For
                // hand2, it is subtracted in world space before parenting.
                equippedItem.transform.localPosition -= inventoryItem.item.WeaponHandleOffset;
                hand1Object = equippedItem;
                hand1Item = inventoryItem;
                hand1HasItem = true;
                if (hand1Item.item.ranged)
                {
                    hand1RangedWeapon = equippedItem.GetComponent<Weapon>();
                }
            }
            else if(inventoryItem.item.equipOn == Item.EquipOn.Hand2)
            {
                GameObject equippedItem = Instantiate(inventoryItem.item.itemPrefab, hand2.position, visualTransform.rotation);
                equippedItem.transform.position -= inventoryItem.item.WeaponHandleOffset;                
                equippedItem.transform.parent = hand2;
                hand2Object = equippedItem;
                hand2Item = inventoryItem;
                hand2HasItem = true;
            }
            // Calls the method named Initialize on this component 0.25 seconds later.
            Invoke("Initialize", 0.25f);
        }

        /// <summary>
        /// Matches the item to a slot by itemIndex and clears only that one slot. Callers remove
        /// the item from the inventory themselves.
        /// </summary>
        public void RemoveEquippedItem(InventoryItem inventoryItem)
        {
            if (hand1Item != null && inventoryItem.itemIndex == hand1Item.itemIndex)
            {
                Destroy(hand1Object);
                hand1Item = null;
                hand1HasItem = false;
                hand1RangedWeapon = null;
            }
            else if (hand2Item != null && inventoryItem.itemIndex == hand2Item.itemIndex)
            {
                Destroy(hand2Object);
                hand2Item = null;
                hand2HasItem = false;
            }
        }

        private bool IsPointerOverUIObject()
        {
            // Raycasts every UI raycaster at the mouse position. Any hit counts as over UI.
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            return results.Count > 0;
        }

        /// <summary>
        /// Adds XP and raises the level by at most one per call, even if several thresholds are
        /// passed. Example: level 1 with 8 XP gaining 20 reaches 28, which makes level 2, though 28
        /// is also past 25. The level stops at 25, the last index of xpLevels.
        /// </summary>
        public void UpdateXP(int amountOfXPEarned)
        {
            xp += amountOfXPEarned;
            GameManager.instance.uiManagerScript.AddInfoText(entityName + " gained " + amountOfXPEarned + " amount of xp");
            if (xp >= xpLevels[level] && level < xpLevels.Length - 1)
            {
                level++;
                GameManager.instance.uiManagerScript.AddInfoText(entityName + " reached level " + level);
                // Max health grows by 5, but current health is not topped up.
                maxHealth += 5;
                dodge += 1;
                accuracy += 1;
                healthText.text = "HP:" + health.ToString();
                healthSlider.value = (float)health / maxHealth;
                // Particles come from the LeanPool pool, follow the player, and are returned to
                // the pool after 4 seconds.
                GameObject levelUpParticleGO = LeanPool.Spawn(GameManager.instance.levelUpParticles, transform.position + particleOffset, Quaternion.Euler(-90f, 0f, 0f));
                levelUpParticleGO.transform.parent = this.transform;
                LeanPool.Despawn(levelUpParticleGO, 4f);
                SoundManager.instance.PlaySingle(GameManager.instance.powerUPLevel);
            }
            // The score shown is total XP.
            GameManager.instance.uiManagerScript.scoreText.text = "SCORE:" + xp.ToString();
            xpText.text = "XP Level:" + level.ToString();
            xpSlider.value = (float)(xp - xpLevels[level - 1]) / (xpLevels[level] - xpLevels[level - 1]);
        }

        public void PotionOfStrengthConsumed()
        {
            GameObject potionOfStrengthParticleGO = LeanPool.Spawn(GameManager.instance.potionOfStrengthParticles, transform.position + particleOffset, Quaternion.Euler(-90f, 0f, 0f));
            potionOfStrengthParticleGO.transform.parent = this.transform;
            LeanPool.Despawn(potionOfStrengthParticleGO, 4f);
            SoundManager.instance.PlaySingle(GameManager.instance.powerUpPOS);
        }

        /// <summary>
        /// Spends a turn without moving: it charges one move's energy and ends the player's turn.
        /// Only every third call advances the turn and scouting counters; for example, calls 1 and
        /// 2 do nothing more, and call 3 resets the index and advances them.
        /// </summary>
        public void ConsumeTurn()
        {
            energyBalance += moveEnergy;
            GameManager.instance.playersTurn = false;
            consumeTurnIndex++;
            if(consumeTurnIndex % 3 == 0)
            {
                consumeTurnIndex = 0;
                IncrementTurnVariables();
            }
        }

        private void OnDestroy()
        {
            // A destroyed duplicate leaves the real instance in place.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Both shared materials receive the player's world position as _PlayerPosition.
        /// </summary>
        public void SendPlayerPositionToShader()
        {
            GameManager.instance.mat1.SetVector("_PlayerPosition", transform.position);
            GameManager.instance.mat2.SetVector("_PlayerPosition", transform.position);
        }

        public bool HasRangedWeapon()
        {
            return hand1HasItem && hand1Item.item.ranged;
        }

        /// <summary>
        /// Fires the equipped ranged weapon along a row or column, if it has bullets left. Unlike
        /// melee, it makes one damage roll instead of an average. It wears the weapon, charges
        /// attack energy, and ends the turn itself.
        /// </summary>
        public void ShootRangedWeapon(int xDir, int yDir, int distanceToTarget)
        {
            if(hand1HasItem && hand1Item.bullets > 0)
            {
                // Yaw is 90 * x + (90 - 90 * y) * y^2 plus rotationOffset: (1,0) gives 90, (-1,0)
                // gives -90, (0,1) gives 0 and (0,-1) gives 180, before the offset.
                visualTransform.localRotation = Quaternion.Euler(0f, 90 * xDir + (90 - 90 * yDir) * (yDir * yDir) + rotationOffset, 0f);
                int weaponStrength = 0;
                int attackRange = 0;
                int damageRoll = 0;
                if (hand1HasItem)
                {
                    weaponStrength = hand1Item.item.weaponRequiredStrength - hand1Item.upgradeLevel;
                    attackRange += Mathf.RoundToInt(UnityEngine.Random.Range(hand1Item.item.damage.x, hand1Item.item.damage.y + 1f)) + (hand1Item.upgradeLevel - 1);
                    if (strength > weaponStrength)
                    {
                        attackRange += UnityEngine.Random.Range(0, strength - weaponStrength + 1);
                    }
                }
                // A single uniform roll from 0 to attackRange, so ranged damage varies more than
                // averaged melee damage.
                damageRoll = UnityEngine.Random.Range(0, attackRange + 1);

                int accuracyRolls = accuracy;
                float delay = 1f;
                if (hand1HasItem)
                {
                    delay = hand1Item.item.delay;
                    if (weaponStrength > strength)
                    {
                        accuracyRolls = Mathf.RoundToInt(accuracyRolls * hand1Item.item.weaponAccuracy / Mathf.Pow(1.5f, weaponStrength - strength));
                        delay = hand1Item.item.delay * Mathf.Pow(1.2f, weaponStrength - strength);
                    }
                    else
                    {
                        accuracyRolls = Mathf.RoundToInt(accuracyRolls * hand1Item.item.weaponAccuracy);
                    }
                }

                damageRoll = Mathf.RoundToInt(damageRoll * GameManager.instance.attackModifier);
                // The projectile carries its own accuracy and damage, so they are resolved when it
                // arrives.
                hand1RangedWeapon.accuracy = UnityEngine.Random.Range(0, accuracyRolls);
                hand1RangedWeapon.damage = damageRoll;
                hand1RangedWeapon.weaponName = hand1Item.item.itemName;
                // Travel distance is the tile count times 12.
                hand1RangedWeapon.distanceToTravel = distanceToTarget * 12;
                Debug.Log("Distance to target: " + distanceToTarget * 12);
                hand1RangedWeapon.Fire();
                hand1Item.bullets--;
                // A plasma shot adds a fixed 0.25 seconds of delay. Other shots set the delay to
                // travel distance / 50, replacing any earlier value.
                if (hand1RangedWeapon.isPlasma)
                {
                    moveDelay += 0.25f;
                }
                else
                {
                    moveDelay = distanceToTarget * 12 / 50f;
                }
                hand1Item.durability--;
                if (hand1Item.durability <= 0)
                {
                    GameManager.instance.itemManagerScript.RemoveItemFromInventory(hand1Item);
                    GameManager.instance.uiManagerScript.AddInfoText(hand1Item.item.itemName + " was destroyed in battle");
                    RemoveEquippedItem(hand1Item);
                }
                energyBalance += Mathf.RoundToInt(attackEnergy * delay);
                GameManager.instance.playersTurn = false;
            }
        }

        /// <summary>
        /// Manhattan distance. Example: (1, 2) to (4, 0) is 3 + 2 = 5.
        /// </summary>
        protected int IntDistance(int x1, int y1, int x2, int y2)
        {
            int horizontal = Mathf.Abs(x1 - x2);
            int vertical = Mathf.Abs(y1 - y2);
            return horizontal + vertical;
        }

        /// <summary>
        /// Throws the item selected in the item manager at a tile. It flies along a curve, and on
        /// landing it affects any enemy on that tile. It then shows an impact effect for one
        /// second. The item leaves the inventory at launch.
        /// </summary>
        IEnumerator ThrowPotion(int targetXPos, int targetYPos)
        {
            Item potionThrown = GameManager.instance.itemManagerScript.itemToDescribe.item;

            // Throwing a weapon or armor empties the hand slot of that kind before the throw.
            if(potionThrown.type == ItemManager.ItemTypes.WEAPON)
            {
                if(hand1HasItem)
                {
                    RemoveEquippedItem(hand1Item);
                }
            }
            else if(potionThrown.type == ItemManager.ItemTypes.ARMOR)
            {
                if (hand2HasItem)
                {
                    RemoveEquippedItem(hand2Item);
                }
            }

            Vector3 throwStartPosition = hand1.position;
            if (potionThrown.type == ItemManager.ItemTypes.ARMOR)
            {
                throwStartPosition = hand2.position;
            }
            // The landing point is the tile's world position raised by playerOffset * 1.5.
            Vector3 targetPosition = new Vector3(targetXPos * GameManager.instance.boardScript.tilesize_InWorldUnits, 0f, targetYPos * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.playerOffset * 1.5f;
            GameObject potionToThrow = Instantiate(GameManager.instance.itemManagerScript.itemToDescribe.item.itemPrefab, throwStartPosition, Quaternion.identity);
            GameManager.instance.itemManagerScript.RemoveItemFromInventory(GameManager.instance.itemManagerScript.itemToDescribe);

            // Flight speed is 75 units per second, and the control points rise 6 units for every
            // 12 units of distance. Example: 36 units takes 0.48 seconds with control points 18
            // units up.
            float distanceToTarget = Vector3.Magnitude(targetPosition - throwStartPosition);
            float timeToTarget = distanceToTarget / 75f;
            Vector3 startControlPoint = throwStartPosition + new Vector3(0f, 6f * (distanceToTarget / 12f), 0f);
            Vector3 endControlPoint = targetPosition + new Vector3(0f, 6f * (distanceToTarget / 12f), 0f);

            moveDelay += timeToTarget;

            // t advances by frame time over flight time, so the flight lasts about timeToTarget
            // seconds however fast the frame rate is.
            for (float t = 0f; t < 1f; t += Time.deltaTime / timeToTarget)
            {
                potionToThrow.transform.position = GameManager.GetPointAlongCurve(throwStartPosition, startControlPoint, endControlPoint, targetPosition, t);
                yield return null;
            }
            int enemyIndex = -1;
            // The enemy is looked up only after landing, searching from the end of the list.
            // Setting i to -1 stops at the first match.
            for (int i = GameManager.instance.enemies.Count - 1; i > -1; i--)
            {
                if (GameManager.instance.enemies[i].gridPosition.x == targetXPos && GameManager.instance.enemies[i].gridPosition.y == targetYPos)
                {
                    enemyIndex = i;
                    i = -1;
                }
            }

            if(enemyIndex > -1)
            {
                if(potionThrown.type == ItemManager.ItemTypes.POTION)
                {
                    // A thrown potion has a 20% chance to apply its effect to the enemy, chosen by
                    // the potion's flag. Otherwise it hits for 1 or 2 damage, with the player's
                    // accuracy as the attack roll.
                    float effectRoll = UnityEngine.Random.value;
                    if(effectRoll <= 0.2f)
                    {
                        Enemy enemy = GameManager.instance.enemies[enemyIndex].GetComponent<Enemy>();
                        if(potionThrown.isPotionOfDisintegration)
                        {
                            enemy.Disintegrate();
                        }
                        else if(potionThrown.isPotionOfStrength)
                        {
                            enemy.Strengthen();
                        }
                        else if(potionThrown.isPotionOfHealing)
                        {
                            enemy.Heal();
                        }
                        else if(potionThrown.isPotionOfParalysis)
                        {
                            enemy.Stun();
                        }
                    }
                    else
                    {
                        string itemName;
                        if (!potionThrown.identified)
                        {
                            itemName = "Bottle of unidentified Potion";
                        }
                        else
                        {
                            itemName = "Bottle of " + potionThrown.itemName;
                        }
                        GameManager.instance.enemies[enemyIndex].GetComponent<IDamageable>().Damage(accuracy, UnityEngine.Random.Range(1, 3), itemName);
                    }
                }
                else
                {
                    // Any other thrown item always does 1 or 2 damage, named after the item.
                    GameManager.instance.enemies[enemyIndex].GetComponent<IDamageable>().Damage(accuracy, UnityEngine.Random.Range(1, 3), potionThrown.itemName);
                }
            }
            else
            {
                if(potionThrown.type == ItemManager.ItemTypes.POTION)
                {
                    if (potionThrown.identified)
                    {
                        GameManager.instance.uiManagerScript.AddInfoText("Bottle of " + potionThrown.itemName + " shatters");
                    }
                    else
                    {
                        GameManager.instance.uiManagerScript.AddInfoText("Bottle containing an unidentified potion shatters");
                    }
                }
                else
                {
                    GameManager.instance.uiManagerScript.AddInfoText(potionThrown.itemName + " shatters");
                }
            }
            // The throw mode is cancelled before the impact effect, and the projectile is snapped
            // to the target before it is destroyed.
            GameManager.instance.uiManagerScript.CancelPotionThrow();
            potionToThrow.transform.position = targetPosition;
            Destroy(potionToThrow);
            if(potionThrown.type == ItemManager.ItemTypes.POTION)
            {
                GameObject potionPE = Instantiate(potionThrown.potionExplosionPE, targetPosition, Quaternion.identity);
                yield return new WaitForSeconds(1f);
                Destroy(potionPE);
            }
            else
            {
                GameObject weaponPE = Instantiate(GameManager.instance.weaponExplosion, targetPosition, Quaternion.identity);
                yield return new WaitForSeconds(1f);
                Destroy(weaponPE);
            }
        }

        /// <summary>
        /// Turns a clicked tile into an action. The own tile waits a turn, and throw mode throws.
        /// An adjacent tile becomes a one-step path, and an enemy in line with a ranged weapon is
        /// shot. Anything else gets an A* path written to GameManager.path, target-first, for
        /// FixedUpdate to follow.
        /// </summary>
        public void FindPathAStar(int targetXPos, int targetYPos)
        {
            GameManager.instance.path.Clear();
            if (targetXPos == gridPosition.x && targetYPos == gridPosition.y)
            {
                GameManager.instance.uiManagerScript.AddInfoText("...");
                instance.ConsumeTurn();
                GameManager.instance.uiManagerScript.CancelPotionThrow();
                return;
            }
            int horizontal, vertical;
            // Throwing faces the player toward the target's sign direction and uses one turn
            // through ConsumeTurn. The throw then animates over later frames.
            if (throwingPotion)
            {
                horizontal = targetXPos - instance.gridPosition.x;
                vertical = targetYPos - instance.gridPosition.y;
                horizontal = horizontal == 0 ? 0 : (int)Mathf.Sign(horizontal);
                vertical = vertical == 0 ? 0 : (int)Mathf.Sign(vertical);
                visualTransform.localRotation = Quaternion.Euler(0f, 90 * horizontal + (90 - 90 * vertical) * (vertical * vertical) + rotationOffset, 0f);
                StartCoroutine(ThrowPotion(targetXPos, targetYPos));
                ConsumeTurn();
                return;
            }
            int playerDistance = IntDistance(gridPosition.x, gridPosition.y, targetXPos, targetYPos);
            if (playerDistance == 1)
            {
                GameManager.instance.path.Add(new Coord(targetXPos, targetYPos));
                return;
            }
            if (GameManager.instance.gotVisibleEnemies)
            {
                Coord targetCoord = new Coord(targetXPos, targetYPos);
                bool isSelectedATarget = false;
                for (int i = GameManager.instance.enemies.Count - 1; i > -1; i--)
                {
                    if (GameManager.instance.enemies[i].gridPosition == targetCoord)
                    {
                        isSelectedATarget = true;
                        i = -1;
                    }
                }
                // Only targets on the same row or column are shot. A diagonal enemy falls through
                // to pathfinding.
                if (isSelectedATarget && instance.HasRangedWeapon())
                {
                    horizontal = targetCoord.x - instance.gridPosition.x;
                    vertical = targetCoord.y - instance.gridPosition.y;
                    horizontal = horizontal == 0 ? 0 : (int)Mathf.Sign(horizontal);
                    vertical = vertical == 0 ? 0 : (int)Mathf.Sign(vertical);
                    if(horizontal == 0 || vertical == 0)
                    {
                        if(instance.hand1RangedWeapon.isPlasma)
                        {
                            // A plasma shot extends its travel to the farthest enemy lined up
                            // behind the target, within the radius. Example: radius 8, target 3
                            // away, enemies 1 and 4 tiles behind gives 3 + 4 = 7.
                            int rangeRemaining = GameManager.instance.radius - playerDistance;
                            int additionalDistance = 0;
                            for (int i = 0; i < rangeRemaining; i++)
                            {
                                int xPos = targetCoord.x + horizontal * (i + 1);
                                int yPos = targetCoord.y + vertical * (i + 1);
                                for (int j = GameManager.instance.enemies.Count - 1; j > -1; j--)
                                {
                                    if (GameManager.instance.enemies[j].gridPosition.x == xPos && GameManager.instance.enemies[j].gridPosition.y == yPos)
                                    {
                                        additionalDistance = i + 1;
                                    }
                                }
                            }
                            playerDistance += additionalDistance;
                        }
                        //Shoot player
                        instance.ShootRangedWeapon(horizontal, vertical, playerDistance);
                        return;
                    }
                }
            }

            // A* on the four-connected grid, with step cost 1 and Manhattan distance as the
            // estimate.
            AStarNode start = new AStarNode(gridPosition.x, gridPosition.y, 0, IntDistance(gridPosition.x, gridPosition.y, targetXPos, targetYPos));
            List<AStarNode> myOpenList = new List<AStarNode>();
            HashSet<AStarNode> myCloseList = new HashSet<AStarNode>();
            myOpenList.Add(start);

            int xSize = GameManager.instance.boardScript.xSize;
            int ySize = GameManager.instance.boardScript.ySize;
            int overFlow = 0;
            // At most 1000 nodes are expanded. If the limit is hit or the open list empties, the
            // path stays empty and the click does nothing.
            while (myOpenList.Count > 0 && overFlow < 1000)
            {
                overFlow++;
                // The open list is scanned in full for the lowest fCost, and ties are broken by
                // the lower hCost.
                AStarNode n = myOpenList[0];
                for(int index = 0; index < myOpenList.Count; index++)
                {
                    if (myOpenList[index].fCost < n.fCost || (myOpenList[index].fCost == n.fCost && myOpenList[index].hCost < n.hCost))
                    {
                        n = myOpenList[index];
                    }
                }
                myOpenList.Remove(n);
                myCloseList.Add(n);
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i * i != j * j)
                        {
                            int xLoc = n.position.x + i;
                            int yLoc = n.position.y + j;
                            if (xLoc > -1 && yLoc > -1 && xLoc < xSize && yLoc < ySize)
                            {
                                // The target is accepted before any walkability test, so a wall,
                                // enemy or exit tile can be the final step.
                                if (targetXPos == xLoc && targetYPos == yLoc)
                                {
                                    Debug.Log("Got here -- solution found");
                                    GameManager.instance.path.Add(new Coord(xLoc, yLoc));
                                    //Retrace my steps back to the start position
                                    while (n != start)
                                    {
                                        GameManager.instance.path.Add(n.position);
                                        n = n.parent;
                                    }
                                    return;
                                }

                                // Intermediate tiles must be see-through, not destructible objects
                                // and not the exit. The exit can only be reached as the final
                                // target.
                                if (GameManager.instance.canSeeThroughGridPosition(xLoc, yLoc) && GameManager.instance.boardScript.interactablesGrid[xLoc, yLoc] != BoardManager.DamageableTypes.DESTRUCTABLE_OBJECT && GameManager.instance.boardScript.levelGrid[xLoc, yLoc] != BoardManager.TileType.Exit)
                                {
                                    AStarNode c = new AStarNode(xLoc, yLoc, 0, 0);
                                    // If an equal node is already in the open list, it is reused,
                                    // so its cost and parent can be improved instead of adding a
                                    // duplicate.
                                    int cIndex = myOpenList.IndexOf(c);
                                    if (cIndex > -1)
                                    {
                                        c = myOpenList[cIndex];
                                    }
                                    if (!myCloseList.Contains(c))
                                    {
                                        int newGCost = n.gCost + 1;
                                        if (newGCost < c.gCost || cIndex == -1)
                                        {
                                            c.gCost = newGCost;
                                            c.hCost = IntDistance(c.position.x, c.position.y, targetXPos, targetYPos);
                                            c.parent = n;
                                            if (cIndex == -1)
                                            {
                                                myOpenList.Add(c);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
