/*
 * Drives a grid enemy that attacks an adjacent player, closes on a player within range (or flees
 * while inTerrorTurns is above -1), and wanders when the player is farther away. Within range but
 * not adjacent, on a lit tile, it sometimes holds still and fires one bullets instance from each
 * barrel instead of stepping. MakeMoveDecision returns true only after a step, which also spends a
 * terror turn and turns the model to face the step.
 */
using UnityEngine;

public class Goo : PRIVEVIO.Enemy
{
    /// <summary>
    /// Prefab cloned once per barrel on each volley.
    /// </summary>
    public GameObject bullets;
    /// <summary>
    /// Each barrel's world position and rotation become one bullet's spawn pose. An empty array
    /// fires nothing.
    /// </summary>
    public Transform[] barrels;

    protected override bool MakeMoveDecision()
    {
        int horizontalDir = 0;
        int verticalDir = 0;

        int distToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

        bool dirSelected = false;
        // Any orthogonally adjacent player is attacked at once, with no facing check. The offset
        // to the player is a unit step such as (0,1).
        if (distToPlayer == 1)
        {
            horizontalDir = PRIVEVIO.Player.instance.gridPosition.x - gridPosition.x;
            verticalDir = PRIVEVIO.Player.instance.gridPosition.y - gridPosition.y;

            CastTo(horizontalDir, verticalDir);

            visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
        }
        else if (distToPlayer <= playerSensingRange * playerSensingRange)
        {
            // Random.value lies in 0..1, so on a lit tile Goo steps about 90% of the time and
            // fires otherwise. Where the lightmap at its tile is approximately 0, it always steps.
            if (Random.value > 0.1f || Mathf.Approximately(PRIVEVIO.GameManager.instance.lightmap[gridPosition.x, gridPosition.y], 0f))
            {
                // Seeded with the worst value for the current goal so the first open neighbour
                // always replaces it.
                int bestDistance = int.MaxValue;
                if (inTerrorTurns > -1)
                {
                    bestDistance = -int.MaxValue;
                }
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        // Keeps only the four orthogonal offsets, in the order (-1,0), (0,-1),
                        // (0,1), (1,0).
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
                                    // Strict comparison, so the earlier neighbour wins ties.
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
                // Firing takes the place of a step: dirSelected stays false and the call returns
                // false.
                for (int i = 0; i < barrels.Length; i++)
                {
                    GameObject bullet = Instantiate(bullets);
                    bullet.transform.position = barrels[i].position;
                    bullet.transform.rotation = barrels[i].rotation;
                }

            }

        }
        else
        {
            // Random wander inside the board. Each open neighbour overwrites the choice, and a
            // coin flip may end the loops by setting i and j to 2, so earlier neighbours are kept
            // more often.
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

        // With no open neighbour, and after any attack or volley, nothing moves and the call
        // returns false.
        if (dirSelected)
        {
            MoveIn(horizontalDir, verticalDir);
            if (inTerrorTurns > -1)
            {
                inTerrorTurns--;
            }
            // Faces the step, e.g. (0,-1) gives a yaw of 180 plus rotationOffset.
            visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
            return true;
        }

        return false;


    }
}
