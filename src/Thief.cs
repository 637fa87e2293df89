/*
 * Drives a grid enemy that chases and attacks the player but runs when the two face opposite ways.
 * Each call first compares the facings and may set up a single terror turn. It then chooses an
 * attack, a greedy step toward or away from the player, or a random wander, and returns true only
 * when it stepped.
 */
using UnityEngine;

public class Thief : PRIVEVIO.Enemy
{
    /// <summary>
    /// Returns false after an attack or when no neighbour is open.
    /// </summary>
    protected override bool MakeMoveDecision()
    {
        int horizontalDir = 0;
        int verticalDir = 0;

        int distToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

        bool dirSelected = false;

        // A negative dot product means the two forward vectors are more than 90 degrees apart, for
        // example when thief and player face each other. Setting inTerrorTurns to 0 makes this
        // call's step maximise distance, and that step's decrement to -1 ends the flight. It also
        // cuts any larger terror count down to 0.
        if (Vector3.Dot(PRIVEVIO.Player.instance.visualTransform.forward, visualTransform.forward) < 0)
        {
            inTerrorTurns = 0;
        }

        // Adjacency wins over terror: an adjacent player is attacked even during flight, and
        // inTerrorTurns stays at 0 until a step spends it.
        if (distToPlayer == 1)
        {
            horizontalDir = PRIVEVIO.Player.instance.gridPosition.x - gridPosition.x;
            verticalDir = PRIVEVIO.Player.instance.gridPosition.y - gridPosition.y;
            CastTo(horizontalDir, verticalDir);
            // Yaw is 90*h, plus 180 when v is -1, so (0,-1) gives 180 plus rotationOffset.
            visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
        }
        else if (distToPlayer <= playerSensingRange*playerSensingRange || PRIVEVIO.GameManager.instance.scrollOfChallengeRead)
        {
            // Within range (distance at most playerSensingRange squared) or while
            // scrollOfChallengeRead is set, the best neighbour is chosen. The seed is the worst
            // value so that the first open neighbour always replaces it.
            int bestDistance = int.MaxValue;
            if (inTerrorTurns > -1)
            {
                bestDistance = -int.MaxValue;
            }
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Keeps only the four orthogonal offsets, visited as (-1,0), (0,-1), (0,1),
                    // (1,0).
                    if (i * i != j * j)
                    {
                        int posI = gridPosition.x + i;
                        int posJ = gridPosition.y + j;

                        if (PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.Empty
                            && PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.PermanentObstacle
                            && PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.Wall
                            && PRIVEVIO.GameManager.instance.boardScript.interactablesGrid[posI, posJ] == PRIVEVIO.BoardManager.DamageableTypes.NULL)
                        {
                            dirSelected = true;
                            int posDistanceToPlayer = IntDistanceToPlayer(posI, posJ);
                            // Fleeing keeps the farthest open neighbour and chasing keeps the
                            // nearest, with ties going to the one found first.
                            if (inTerrorTurns > -1)
                            {
                                if (posDistanceToPlayer > bestDistance)
                                {
                                    bestDistance = posDistanceToPlayer;
                                    horizontalDir = i;
                                    verticalDir = j;
                                }
                            }
                            else
                            {
                                if (posDistanceToPlayer < bestDistance)
                                {
                                    bestDistance = posDistanceToPlayer;
                                    horizontalDir = i;
                                    verticalDir = j;
                                }
                            }

                        }
                    }
                }
            }
        }
        else
        {
            // Random wander inside the board. Every open neighbour overwrites the choice, and a
            // coin flip may stop the search after each one.
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    if (i * i != j * j)
                    {
                        int posI = gridPosition.x + i;
                        int posJ = gridPosition.y + j;
                        if ((posI > -1 && posJ > -1) && (posI < PRIVEVIO.GameManager.instance.boardScript.xSize && posJ < PRIVEVIO.GameManager.instance.boardScript.ySize)
                            && (PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.Empty
                            && PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.PermanentObstacle
                            && PRIVEVIO.GameManager.instance.boardScript.levelGrid[posI, posJ] != PRIVEVIO.BoardManager.TileType.Wall
                            && PRIVEVIO.GameManager.instance.boardScript.interactablesGrid[posI, posJ] == PRIVEVIO.BoardManager.DamageableTypes.NULL))
                        {
                            dirSelected = true;
                            horizontalDir = i;
                            verticalDir = j;

                            // Setting i and j to 2 ends both loops. With two open neighbours, each
                            // is kept with chance 1/2.
                            if(Random.value > 0.5f)
                            {
                                j = 2;
                                i = 2;
                            }
                        }
                    }
                }
            }
        }


        // A step spends any pending terror turn, so a single facing check leads to at most one
        // flight step.
        if (dirSelected)
        {
            MoveIn(horizontalDir, verticalDir);
            if (inTerrorTurns > -1)
            {
                inTerrorTurns--;
            }
            visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
			return true;
        }

        return false;
    }
}
