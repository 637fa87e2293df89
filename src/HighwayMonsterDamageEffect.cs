/*
 * When the given enemy is not stunned, spawns one enemyToSpawn on each free orthogonal neighbour
 * of the grid position, places it in world space, parents it under the dungeon and registers it on
 * the board. The enemy argument must be non-null, since its stunned flag is read first.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "HighwayMonsterDamageEffect", menuName = "PRIVEVIO/EnemyEffects/HighwayMonsterDamageEffect", order = 1)]
public class HighwayMonsterDamageEffect : EnemyEffect
{
    public GameObject enemyToSpawn;
    public override void Activate(Coord gridPosition, Enemy enemy = null)
	{
        if (enemy.stunned == false)
        {
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Of the nine offsets, this keeps only (-1,0), (0,-1), (0,1) and (1,0).
                    if (i * i != j * j) // Is either one, but not both.
                    {
                        Coord coord = new Coord(gridPosition.x + i, gridPosition.y + j);
                        // Bounds are checked first so the grid lookups below never index outside
                        // xSize by ySize.
                        if (coord.x > -1 && coord.y > -1 && coord.x < GameManager.instance.boardScript.xSize && coord.y < GameManager.instance.boardScript.ySize)
                        {
                            // A spawn tile must be in bounds, not empty, not a wall or
                            // permanent obstacle, and hold no damageable; otherwise that side is
                            // skipped, so at most four enemies spawn.
                            if (GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.Empty
                                && GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.Wall
                                && GameManager.instance.boardScript.levelGrid[coord.x, coord.y] != BoardManager.TileType.PermanentObstacle
                                && GameManager.instance.boardScript.interactablesGrid[coord.x, coord.y] == BoardManager.DamageableTypes.NULL)
                            {
                                GameObject newEnemy = Instantiate(enemyToSpawn);
                                // Grid coordinate times tile size on X and Z, then enemyOffset;
                                // e.g. tile (2,5) with size 1 gives (2,0,5) plus enemyOffset.
                                newEnemy.transform.position = new Vector3(coord.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, coord.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.enemyOffset;
                                newEnemy.transform.parent = GameManager.instance.boardScript.dungeonParent;

                                Enemy newEnemyScript = newEnemy.GetComponent<Enemy>();
                                // Takes the current spawn counter as its index and then advances
                                // it, so enemies spawned this way get successive indices.
                                newEnemyScript.enemyIndex = GameManager.instance.numberOfEnemiesSpawned;
                                GameManager.instance.numberOfEnemiesSpawned++;
                                newEnemyScript.gridPosition = new Coord(coord.x, coord.y);
                                // Marking the tile right away makes it fail the NULL check for any
                                // later spawn or move onto it.
                                GameManager.instance.boardScript.interactablesGrid[coord.x, coord.y] = BoardManager.DamageableTypes.ENEMY;
                            }
                        }
                    }
                }
            }
        }
	}
}
