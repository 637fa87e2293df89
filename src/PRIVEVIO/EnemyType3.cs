using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    /// <summary>
    /// An armoured variant of the Leaper: same facing rule, plus armour that stops small hits until
    /// one hit is large enough.
    /// </summary>
    public class EnemyType3 : Enemy
    {
        [Header("Armored GameObject")]
        public GameObject armoredHead = null;
        public GameObject unArmoredHead = null;
        public int damageNeededToRemoveArmor;

        [Header("Enemy to Spawn On Death")]
        public bool spawnEnemiesOnDeath = false;
        public GameObject spawnEnemyOnDeathPrefab = null;


        /// <summary>
        /// Armour is lost for good on the first hit meeting damageNeededToRemoveArmor.
        /// </summary>
        [HideInInspector]     public bool armored = true;


        private int prevXDir = 0;
        private int prevYDir = 0;


        /// <summary>
        /// Makes a move decision.
        /// </summary>
    	protected override bool MakeMoveDecision()
        {
            int _xDir = 0;
            int _yDir = 0;

            int distanceToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

            bool hasMoved = false;

            // If enemy 2 is adjacent player and pointing in the right direction, cast to do an attack.
            if (distanceToPlayer == 1)
            {
                _xDir = Player.instance.gridPosition.x - gridPosition.x;
                _yDir = Player.instance.gridPosition.y - gridPosition.y;

                Debug.Log("Attack player");

                //Check to see if it wants to attack. **Unique for enemy 2**
                if (_xDir == prevXDir && _yDir == prevYDir)
                {
                    CastTo(_xDir, _yDir);

                    // Set rotationOffset.
                    visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);
                }
                else
                {
                    // Set rotationOffset.
                    visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);
                }

                prevXDir = _xDir;
                prevYDir = _yDir;
            }
            else if (distanceToPlayer <= playerSensingRange * playerSensingRange || GameManager.instance.scrollOfChallengeRead) //If player is close or is under scroll challenge effect, check for an path to the player.
            {
                int bestDist = int.MaxValue;

                if (inTerrorTurns > -1) // If affected by scare scroll, just calculate the dist for the move that takes the enemy furthest away.
                {
                    bestDist = -int.MaxValue;
                }

                // Evaluate all tiles that enemy can go to to get to player and
                // see which one has the shortest path.
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i * i != j * j) // Is either one, but not both.
                        {
                            int x = gridPosition.x + i;
                            int y = gridPosition.y + j;

                            // Check if there's an open floor at that spot and if it's a valid target.
                            if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL) // If there's an open gridspace for the enemy to move to.
                            {
                                hasMoved = true;

                                int currentDist = IntDistanceToPlayer(x, y);

                                // Check if we're affected by scare scroll. If so, only care about the furthest away tile.
                                if (inTerrorTurns > -1)
                                {
                                    if (currentDist > bestDist)
                                    {
                                        bestDist = currentDist;

                                        _xDir = i;
                                        _yDir = j;
                                    }
                                }
                                else if (currentDist < bestDist)
                                {
                                    bestDist = currentDist;

                                    _xDir = i;
                                    _yDir = j;
                                }
                            }
                        }
                    }
                }
            }
            else // Otherwise have the enemy take a random walk.
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i * i != j * j) // Is either one, but not both.
                        {
                            int x = gridPosition.x + i;
                            int y = gridPosition.y + j;

                            // Check if there's an open floor at that spot.
                            if (x > -1 && y > -1 &&
                            x < GameManager.instance.boardScript.xSize && y < GameManager.instance.boardScript.ySize &&
                            GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL) // If there's an open gridspace for the enemy to move to.
                            {
                                hasMoved = true;
                                _xDir = i;
                                _yDir = j;

                                if (Random.value > 0.5f)
                                {
                                    j = 2;
                                    i = 2;
                                }
                            }
                        }
                    }
                }
            }

            if (hasMoved) // If it's able to move.
            {
                //Check to see if it wants to attack. **Unique for enemy 2**
                if (_xDir == prevXDir && _yDir == prevYDir)
                {
                    MoveIn(_xDir, _yDir);

                    if (inTerrorTurns > -1) // Decrement fear timer.
                    {
                        inTerrorTurns--;
                    }

                    // Set rotationOffset.
                    visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);

                    prevXDir = _xDir;
                    prevYDir = _yDir;

                    return true;
                }
                else
                {
                    // Set rotationOffset.
                    visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);

                    prevXDir = _xDir;
                    prevYDir = _yDir;

                    return false;
                }
            }
            else // If it's NOT able to move.
            {
                return false;
            }
        }

        /// <summary>
        /// Handles death.
        /// It spawns more enemies if needed.
        /// </summary>
        protected override void PreDeath()
        {
            // Base death handling runs before the spawns.
            base.PreDeath();

            // Spawn more enemies on death.
            if (spawnEnemiesOnDeath)
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i * i != j * j) // Is either one, but not both.
                        {
                            Coord coord = new Coord(gridPosition.x + i, gridPosition.y + j);
                            if (coord.x > -1 && coord.y > -1 && coord.x < GameManager.instance.boardScript.xSize && coord.y < GameManager.instance.boardScript.ySize)
                            {
                                if (GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.Empty
                                    && GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.Wall
                                    && GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.PermanentObstacle
                                    && GameManager.instance.boardScript.interactablesGrid[coord.x, coord.y] == BoardManager.DamageableTypes.NULL)
                                {
                                    GameObject newEnemy = Instantiate(spawnEnemyOnDeathPrefab);
                                    newEnemy.transform.position = new Vector3(coord.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, coord.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.enemyOffset;
                                    newEnemy.transform.parent = GameManager.instance.boardScript.dungeonParent;

                                    Enemy newEnemyScript = newEnemy.GetComponent<Enemy>();
                                    newEnemyScript.enemyIndex = GameManager.instance.numberOfEnemiesSpawned;
                                    GameManager.instance.numberOfEnemiesSpawned++;
                                    newEnemyScript.gridPosition = new Coord(coord.x, coord.y);
                                    GameManager.instance.boardScript.interactablesGrid[coord.x, coord.y] = BoardManager.DamageableTypes.ENEMY;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deals damage to the agent and handles stuff like floating text, etc.
        /// Returns damage inflicted.
        /// </summary>
        public override int Damage(int attackRoll, int damage, string name)
        {
            // Random.Range with ints excludes the top, so the roll is 0..dodge−1; an attack roll
            // at or under it is a miss.
            int dodgeRoll = Random.Range(0, dodge);

            if (attackRoll <= dodgeRoll)
            {
                damage = 0;
            }

            // The defence cut is 0..defense inclusive and applies even to a miss, so damage can go
            // negative.
            int dmgReduction = Random.Range(0, defense + 1);
            damage -= dmgReduction;

            GameObject textInfo = Instantiate(GameManager.instance.textAttackInfoPrefab, transform.position, Camera.main.transform.rotation);
            TextMesh textMesh = textInfo.GetComponent<TextMesh>();

            // Armored enemy ignores dmgs below a certain amount.
            if (armored && damage < damageNeededToRemoveArmor)
            {
                damage = 0;
            }
            else
            {
                // Any hit at or above the threshold breaks the armour and goes through in the same
                // hit.
                armored = false;
                armoredHead.SetActive(false);
                unArmoredHead.SetActive(true);
            }

            // Zero or negative damage, from a miss, defence or armour, is all shown as a dodge.
            if (damage <= 0)
            {
                GameManager.instance.uiManagerScript.AddInfoText(entityName + " dodged " + name);

                textMesh.text = "Dodge";
                textMesh.color = GameManager.instance.dodgeColor;
            }
            else
            {
                GameManager.instance.uiManagerScript.AddInfoText(entityName + " was attacked by " + name);

                // The shown number is capped at remaining health so overkill is not displayed.
                textMesh.text = "-" + (damage <= health ? damage : health);
                textMesh.color = GameManager.instance.attackColor;

                health -= damage;
                Damage();

                if (health <= 0)    // Monster death.
                {
                    // Spawns and other death effects run while this enemy still exists.
                    PreDeath();

                    // Free the tile before destroying so spawners and movers see it as empty.
                    GameManager.instance.boardScript.interactablesGrid[gridPosition.x, gridPosition.y] = BoardManager.DamageableTypes.NULL; // Set this current tile to nothing.
                    GameManager.instance.RemoveEnemyFromList(enemyIndex);   // Remove this enemy from GameManager's list.
                    Destroy(gameObject);    // Remove this object.
                    Player.instance.numberOfMonstersKilled++;
                }
            }

            return damage;
        }
    }
}
