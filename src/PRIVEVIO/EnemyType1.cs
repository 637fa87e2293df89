using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    /// <summary>
    /// The "knight" enemy.
    /// It moves and attack only in orthogonal directions.
    /// And can spawn more enemies if killed.
    /// </summary>
    public class EnemyType1 : Enemy
    {
        /// <summary>
        /// If enabled, death spawns this prefab on each free orthogonal neighbour, up to four.
        /// </summary>
        [Header("Enemy to Spawn On Death")]
        public bool spawnEnemiesOnDeath = false;
        public GameObject spawnEnemyOnDeathPrefab = null;

        /// <summary>
        /// Makes a move decision.
        /// </summary>
    	protected override bool MakeMoveDecision()
    	{
            int _xDir = 0;
            int _yDir = 0;

            // Distance 1 means orthogonally adjacent; diagonal neighbours give 2 and do
            // not trigger an attack.
            int distanceToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

            bool hasMoved = false;

            // If enemy is adjacent to player, use cast to do an attack.
            if (distanceToPlayer == 1)
            {
                // Both deltas are in -1..1 with exactly one non-zero, matching the four facing
                // directions.
                _xDir = Player.instance.gridPosition.x - gridPosition.x;
                _yDir = Player.instance.gridPosition.y - gridPosition.y;

                CastTo(_xDir, _yDir);

                // Set rotationOffset.
                visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);
            }
            else if (distanceToPlayer <= playerSensingRange * playerSensingRange || GameManager.instance.scrollOfChallengeRead || isVisible == true) //If player is close or is under scroll challenge effect, check for an path to the player.
            {
                // Starts at int.MaxValue so any reachable tile beats it; if it stays there no tile
                // had a path.
                int dist = int.MaxValue;
                int smallestPlayerDist = int.MaxValue;

                if (inTerrorTurns > -1) // If affected by scare scroll, just calculate the dist for the move that takes the enemy furthest away.
                {
                    // When fleeing, the search maximises distance, so it starts from the lowest
                    // value.
                    dist = -int.MaxValue;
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
                            if (x > -1 && y > -1 &&
                            x < GameManager.instance.boardScript.xSize && y < GameManager.instance.boardScript.ySize &&
                            GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL) // If there's an open gridspace for the enemy to move to.
                            {
                                hasMoved = true;

                                // dijkstraPlayer is the step distance to the player; unreachable
                                // tiles hold int.MaxValue.
                                int currentDist = GameManager.instance.dijkstraPlayer[x, y]; // Get dijkstta tile distance.

                                // Add penalty for having recently been here to avoid "bumping" behavior;
                                // when fleeing the farthest tile wins, so the penalty lowers the distance.
                                if (currentDist < int.MaxValue && x == prevPosition1.x && y == prevPosition1.y)
                                {
                                    currentDist += (inTerrorTurns > -1) ? -5 : 5;
                                }

                                // Check if we're affected by scare scroll. If so, only care about the furthest away tile.
                                if (inTerrorTurns > -1)
                                {
                                    if (currentDist > dist)
                                    {
                                        dist = currentDist;

                                        _xDir = i;
                                        _yDir = j;
                                    }
                                }
                                else if (currentDist < dist)
                                {
                                    dist = currentDist;
                                    smallestPlayerDist = IntDistanceToPlayer(x, y);

                                    _xDir = i;
                                    _yDir = j;
                                }
                                else if (currentDist == dist)
                                {
                                    int playerDist = IntDistanceToPlayer(x, y);

                                    if (playerDist < smallestPlayerDist)
                                    {
                                        smallestPlayerDist = playerDist;

                                        _xDir = i;
                                        _yDir = j;
                                    }
                                }
                            }
                        }
                    }
                }

                // Every candidate was unreachable, so staying put beats wandering toward a sealed
                // room.
                if (dist == int.MaxValue) // If there's no path, it means that the player is in a room that this enemy can't get into. => No move made.
                {
                    hasMoved = false;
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

                                // Setting both counters to 2 ends both loops at once, so each open
                                // tile has a 50% chance to be taken, biasing the walk toward tiles
                                // checked first.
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
                // The terror timer only ticks down on turns the enemy actually moves.
                MoveIn(_xDir, _yDir);

                if (inTerrorTurns > -1) // Decrement fear timer.
                {
                    inTerrorTurns--;
                }

                // Set rotationOffset.
                visualTransform.localRotation = Quaternion.Euler(0, 90 * _xDir + (90 - 90 * _yDir) * (_yDir * _yDir) + rotationOffset, 0);

                return true;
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
            // Base death handling runs before the extra spawns.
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
