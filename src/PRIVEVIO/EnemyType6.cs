/*
 * Drives a grid enemy that moves only along the y axis but attacks a player on any orthogonal
 * side. An adjacent player is struck at once. Within range it takes whichever of the two vertical
 * tiles is nearer the player, or farther while inTerrorTurns is above -1; out of range it picks
 * one at random. MakeMoveDecision returns true only after a step, which also spends a terror turn.
 */
namespace PRIVEVIO
{
	using UnityEngine;

	public class EnemyType6 : Enemy {

        [Header("Enemy to Spawn On Death")]
        public bool spawnEnemiesOnDeath = false;
        public GameObject spawnEnemyOnDeathPrefab;

        /// <summary>
        /// Returns false after an attack or when neither vertical tile is open.
        /// </summary>
        protected override bool MakeMoveDecision()
        {
            int horizontalDir = 0;
            int verticalDir = 0;

            int distToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

            bool dirSelected = false;
            // A player beside it on the x axis is still attacked, even though this enemy never
            // steps sideways.
            if (distToPlayer == 1)
            {
                    horizontalDir = Player.instance.gridPosition.x - gridPosition.x;
                    verticalDir = Player.instance.gridPosition.y - gridPosition.y;

                    CastTo(horizontalDir, verticalDir);
                    visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);

            }
            else if (distToPlayer <= playerSensingRange * playerSensingRange || GameManager.instance.scrollOfChallengeRead)
            {
                // Seeded with the worst value for the goal so the first open tile always replaces
                // it.
                int distance = int.MaxValue;
                if (inTerrorTurns > -1)
                {
                    distance = -int.MaxValue;
                }
                // Here i is the y offset and j the fixed x offset of 0, so only (0,-1) and (0,1)
                // are tried, y-1 first.
                int j = 0;
                for (int i = -1; i <= 1; i++)
                {
                    if (i != 0)
                    {
                        int x = gridPosition.x + j;
                        int y = gridPosition.y + i;

                        if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL)
                        {
                            dirSelected = true;
                            int posDistanceToPlayer = IntDistanceToPlayer(x, y);
                            // Strict comparisons keep the y-1 tile when both are equally far from
                            // the player.
                            if (inTerrorTurns > -1)
                            {
                                if (posDistanceToPlayer > distance)
                                {
                                    distance = posDistanceToPlayer;
                                    horizontalDir = j;
                                    verticalDir = i;
                                }
                            }
                            else
                            {
                                if (posDistanceToPlayer < distance)
                                {
                                    distance = posDistanceToPlayer;
                                    horizontalDir = j;
                                    verticalDir = i;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // Wander: the y-1 tile is taken if open, then a coin flip may end the loop by
                // setting i to 2. Otherwise y+1, if open, replaces it.
                int j = 0;
                for (int i = -1; i <= 1; i++)
                {
                    if (i != 0)
                    {
                        int x = gridPosition.x + j;
                        int y = gridPosition.y + i;
                        if ((x > -1 && y > -1) && (x < GameManager.instance.boardScript.xSize && y < GameManager.instance.boardScript.ySize)
                            && (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL))
                        {
                            dirSelected = true;
                            horizontalDir = j;
                            verticalDir = i;

                            if (Random.value > 0.5f)
                            {
                                i = 2;
                                j = 2;
                            }
                        }
                    }
                }
            }


            // Nothing moves when neither vertical tile is open or after an attack.
            if (dirSelected)
            {
                MoveIn(horizontalDir, verticalDir);
                if (inTerrorTurns > -1)
                {
                    inTerrorTurns--;
                }
                // Steps face 180 for y-1 and 0 for y+1, plus rotationOffset.
                visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
                return true;
            }

            return false;
        }
	}

}
