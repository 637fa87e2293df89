/*
 * Drives a grid enemy that moves only along the x axis but attacks a player on any orthogonal
 * side. An adjacent player is struck at once. Within range it takes whichever of the left and
 * right tiles is nearer the player, or farther while inTerrorTurns is above -1; out of range it
 * wanders left or right at random. MakeMoveDecision returns true only after a step, which also
 * spends a terror turn.
 */
namespace PRIVEVIO
{
	using UnityEngine;

	public class EnemyType5 : Enemy {

        [Header("Enemy to Spawn On Death")]
        public bool spawnEnemiesOnDeath = false;
        public GameObject spawnEnemyOnDeathPrefab;

        /// <summary>
        /// Returns false after an attack or when neither side tile is open.
        /// </summary>
        protected override bool MakeMoveDecision()
        {
            int horizontalDir = 0;
            int verticalDir = 0;

            int distToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

            bool dirSelected = false;
            // Adjacency is tested on both axes, so a player directly above or below is still
            // attacked even though this enemy never steps that way.
            if (distToPlayer == 1)
            {
                    horizontalDir = Player.instance.gridPosition.x - gridPosition.x;
                    verticalDir = Player.instance.gridPosition.y - gridPosition.y;

                    CastTo(horizontalDir, verticalDir);
                    // Here verticalDir can be ±1, so the model can turn to 0 or 180 plus
                    // rotationOffset when attacking.
                    visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);

            }
            else if (distToPlayer <= playerSensingRange * playerSensingRange || GameManager.instance.scrollOfChallengeRead)
            {
                // The seed is the worst value for the goal, so the first open side always replaces
                // it.
                int distance = int.MaxValue;
                if (inTerrorTurns > -1)
                {
                    distance = -int.MaxValue;
                }
                // j stays 0 and i skips 0, so only (-1,0) and (1,0) are tried, left first.
                int j = 0;
                for (int i = -1; i <= 1; i++)
                {
                    if(i != 0)
                    {
                        int posI = gridPosition.x + i;
                        int posJ = gridPosition.y + j;

                        if (GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[posI, posJ] == BoardManager.DamageableTypes.NULL)
                        {
                            dirSelected = true;
                            int posDistanceToPlayer = IntDistanceToPlayer(posI, posJ);
                            // Comparisons are strict: if both sides are equally near, the left
                            // tile stays, because the right one has to be strictly better.
                            if(inTerrorTurns > -1)
                            {
                                if (posDistanceToPlayer > distance)
                                {
                                    distance = posDistanceToPlayer;
                                    horizontalDir = i;
                                    verticalDir = j;
                                }
                            }
                            else
                            {
                                if (posDistanceToPlayer < distance)
                                {
                                    distance = posDistanceToPlayer;
                                    horizontalDir = i;
                                    verticalDir = j;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // Wander: left is taken if open, then a coin flip may end the loop by setting i to
                // 2. Otherwise right, if open, replaces it. With both sides open, each has a 1 in
                // 2 chance.
                int j = 0;
                for (int i = -1; i <= 1; i++)
                {
                    if(i != 0)
                    {
                        int posI = gridPosition.x + i;
                        int posJ = gridPosition.y + j;
                        if ((posI > -1 && posJ > -1) && (posI < GameManager.instance.boardScript.xSize && posJ < GameManager.instance.boardScript.ySize)
                            && (GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[posI, posJ] == BoardManager.DamageableTypes.NULL))
                        {
                            dirSelected = true;
                            horizontalDir = i;
                            verticalDir = j;

                            if (Random.value > 0.5f)
                            {
                                j = 2;
                                i = 2;
                            }
                        }
                    }
                }
            }


            // With neither side open dirSelected stays false and the enemy waits this turn.
            if (dirSelected)
            {
                MoveIn(horizontalDir, verticalDir);
                if (inTerrorTurns > -1)
                {
                    inTerrorTurns--;
                }
                // Steps face 90 or -90 plus rotationOffset, since verticalDir is 0.
                visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
                return true;
            }

            return false;
        }
	}

}
