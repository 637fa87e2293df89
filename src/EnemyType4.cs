/*
 * Drives a grid enemy that has to face a direction before it acts and that hops between the ground
 * and the air. Each MakeMoveDecision call picks one orthogonal direction in one of three ways:
 * toward an adjacent player to strike, a greedy step toward the player in range (or away from them
 * while inTerrorTurns is above -1), or a random wander. A strike or step only happens when the
 * direction matches the one kept in prevXDir/prevYDir from the last call; otherwise the call only
 * turns the model. turnIndex counts chosen steps and lowers the body, with its collider on, every
 * third one, and SetVisible keeps that state when the enemy comes into view.
 */
using UnityEngine;
using PRIVEVIO;


public class EnemyType4 : PRIVEVIO.Enemy
{
    /// <summary>
    /// Advanced once per call that picks a step direction. At a multiple of 3 the flying part sits
    /// at the ground with the collider on; at other values it is raised with the collider off.
    /// Because it starts at 0, the enemy begins grounded.
    /// </summary>
    [HideInInspector]
    public int turnIndex = 0;
    [Header("Flying Part of GameObject")]
    public Transform flyingPart;
    /// <summary>
    /// Local height the flying part is lifted to on airborne turns.
    /// </summary>
    [HideInInspector]
    float inAirY = 6f;
    /// <summary>
    /// Direction of the last facing or step, starting at (0,0). The first chosen direction
    /// therefore never matches it, and that first call is spent turning.
    /// </summary>
    int prevXDir = 0;
    int prevYDir = 0;

    /// <summary>
    /// Returns true only when MoveIn was called. Attacks, turns in place and having no open
    /// neighbour all return false.
    /// </summary>
    protected override bool MakeMoveDecision()
    {
        int horizontalDir = 0;
        int verticalDir = 0;

        // IntDistanceToPlayer returns |dx|+|dy|, so 1 means the player is orthogonally
        // adjacent.
        int distToPlayer = IntDistanceToPlayer(gridPosition.x, gridPosition.y);

        bool dirSelected = false;
        // Strikes only on grounded turns. An adjacent player on an airborne turn falls to the next
        // test, which steps toward them. turnIndex does not advance here, so a grounded enemy
        // beside the player keeps taking this branch.
        if ((distToPlayer == 1) && turnIndex % 3 == 0) 
        {   
            boxCollider3D.enabled = true;
            horizontalDir = Player.instance.gridPosition.x - gridPosition.x;
            verticalDir = Player.instance.gridPosition.y - gridPosition.y;

            // The blow lands only if the enemy already faced this way on the last call. Otherwise
            // this call is spent turning toward the player. Neither case sets dirSelected.
            if (horizontalDir == prevXDir && verticalDir == prevYDir)
            {
                CastTo(horizontalDir, verticalDir);
                // Yaw is 90*h, plus 180 when v is -1. So (1,0) gives 90, (-1,0) gives -90, (0,1)
                // gives 0 and (0,-1) gives 180, each plus rotationOffset.
                visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
            }
            else
            {
                visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f);
            }

            prevXDir = horizontalDir;
            prevYDir = verticalDir;
        }
        else if (distToPlayer <= playerSensingRange * playerSensingRange || GameManager.instance.scrollOfChallengeRead)
        {
            // The seed is the worst possible value so that the first open neighbour always
            // replaces it: int.MaxValue when keeping the smallest distance, -int.MaxValue when
            // fleeing and keeping the largest.
            int distance = int.MaxValue;
            if (inTerrorTurns > -1)
            {
                distance = -int.MaxValue;
            }
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // i*i != j*j leaves only the four orthogonal offsets. It skips (0,0) and the
                    // diagonals, and visits (-1,0), (0,-1), (0,1) and (1,0) in that order.
                    if (i * i != j * j)
                    {
                        int posI = gridPosition.x + i;
                        int posJ = gridPosition.y + j;

                        // A neighbour is open when its tile is not Empty, PermanentObstacle or
                        // Wall and interactablesGrid holds NULL there.
                        if (GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Empty
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.PermanentObstacle
                            && GameManager.instance.boardScript.levelGrid[posI, posJ] != BoardManager.TileType.Wall
                            && GameManager.instance.boardScript.interactablesGrid[posI, posJ] == BoardManager.DamageableTypes.NULL)
                        {
                            dirSelected = true;
                            int posDistanceToPlayer = IntDistanceToPlayer(posI, posJ);
                            if (inTerrorTurns > -1)
                            {
                                // Comparisons are strict, so ties keep the neighbour found first.
                                // For example, if (-1,0) and (1,0) are both at distance 3 from the
                                // player, (-1,0) stays.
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
        }
        else
        {
            // Out of range the enemy wanders. Each open neighbour overwrites the choice, and then
            // a coin flip may set i and j to 2, which ends both loops. With three open neighbours,
            // the first is kept with chance 1/2, the second 1/4 and the last 1/4.
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    if (i * i != j * j)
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
        }


        // Reached only from the chase or wander branches, never after a strike or a turn next to
        // the player.
        if (dirSelected)
        {
            // Incremented before the height check, so values 1 and 2 are airborne and 3 lands
            // again.
            turnIndex++;
            // Only a repeat of last call's direction actually moves. A new direction costs the
            // call without moving and leaves inTerrorTurns unchanged.
            if (horizontalDir == prevXDir && verticalDir == prevYDir)
            {
                MoveIn(horizontalDir, verticalDir);
                // Every third step lands the body and turns the collider back on, so it can be hit
                // there.
                if (turnIndex % 3 == 0)
                {
                    flyingPart.localPosition = Vector3.zero;
                    boxCollider3D.enabled = true;
                }
                else
                {
                    flyingPart.localPosition = new Vector3(0, inAirY, 0);
                    boxCollider3D.enabled = false;
                }

                // Each real step while fleeing spends one terror turn. Once the count reaches -1,
                // the next chase branch approaches again.
                if (inTerrorTurns > -1)
                {
                    inTerrorTurns--;
                }

                visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir* verticalDir) + rotationOffset, 0f);
                prevXDir = horizontalDir;
                prevYDir = verticalDir;
                return true;
            }

            // A turn in place still advances turnIndex and updates the height, so turning can also
            // land or lift the body.
            if (turnIndex % 3 == 0)
            {
                flyingPart.localPosition = Vector3.zero;
                boxCollider3D.enabled = true;
            }
            else
            {
                flyingPart.localPosition = new Vector3(0, inAirY, 0);
                boxCollider3D.enabled = false;
            }

            visualTransform.localRotation = Quaternion.Euler(0, (90) * horizontalDir + (90 - 90 * verticalDir) * (verticalDir * verticalDir) + rotationOffset, 0f); 
            prevXDir = horizontalDir;
            prevYDir = verticalDir;
            return false;
        }

        // Also reached after a strike or a facing turn beside the player, since neither sets
        // dirSelected.
        return false;

    }

    protected override void SetVisible()
    {
        base.SetVisible();
        // While the wings are up, blows pass under the bat: the collider stays as its flight left it.
        if (flyingPart.localPosition.y > 0f)
            boxCollider3D.enabled = false;
    }
}
