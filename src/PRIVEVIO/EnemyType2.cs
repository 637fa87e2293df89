using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    /// <summary>
    /// A Leaper.
    /// Moves and attacks orthogonally, only in the direction it already faces.
    /// </summary>
    public class EnemyType2 : Enemy
    {
        [Header("Enemy to Spawn On Death")]
        public bool spawnEnemiesOnDeath = false;
        public GameObject spawnEnemyOnDeathPrefab = null;

        /// <summary>
        /// The facing from the last turn; the Leaper only moves or attacks when the new direction
        /// matches it, else it only turns.
        /// </summary>
        int prevXDir = 0, prevYDir = 0; //For enemy 2.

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
                // Here the choice uses the grid distance to the player, not the Dijkstra map, so
                // walls can trap it.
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

                                // Setting i and j to 2 breaks out of both loops after a 50% roll.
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
            // Base death handling runs before any spawning.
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
    }
}
