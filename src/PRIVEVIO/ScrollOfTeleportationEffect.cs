/*
 * An item effect that moves the player to a random free tile: not empty, wall or permanent
 * obstacle, and empty in the interactables grid. It picks one uniformly, moves the player's grid
 * entry, places the transform in world space, then updates field of view and the shader's player
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfTeleportationEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfTeleportationEffect", order = 1)]
    public class ScrollOfTeleportationEffect : ItemEffect
    {
        public override void Activate(Item item)
        {
            Debug.Log("Got here");
            List<Coord> emptyTiles = new List<Coord>();

            int xSize = GameManager.instance.boardScript.xSize;
            int ySize = GameManager.instance.boardScript.ySize;

            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Wall && GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.PermanentObstacle && GameManager.instance.boardScript.interactablesGrid[x, y] == BoardManager.DamageableTypes.NULL)
                    {
                        emptyTiles.Add(new Coord(x, y));
                    }
                }
            }

            // Int Random.Range excludes its upper bound, so the index covers 0 to Count - 1.
            Coord randomEmptyTile = emptyTiles[Random.Range(0, emptyTiles.Count)];

            GameManager.instance.uiManagerScript.HideItemButton();
            // The old cell is cleared before gridPosition changes; in the reverse order the new
            // cell would be cleared instead and the old one would keep its player entry.
            GameManager.instance.boardScript.interactablesGrid[Player.instance.gridPosition.x, Player.instance.gridPosition.y] = BoardManager.DamageableTypes.NULL;
            Player.instance.gridPosition = new Coord(randomEmptyTile.x, randomEmptyTile.y);
            GameManager.instance.boardScript.interactablesGrid[Player.instance.gridPosition.x, Player.instance.gridPosition.y] = BoardManager.DamageableTypes.PLAYER;
            // Grid x and y map to world x and z times tile size, plus playerOffset; e.g. cell (3,
            // 5) with tile size 2 gives (6, 0, 10) before the offset.
            Vector3 randomPosition = new Vector3(Player.instance.gridPosition.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0f, Player.instance.gridPosition.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.playerOffset;
            Player.instance.transform.position = randomPosition;
            GameManager.instance.UpdateFOV(Player.instance.gridPosition.x, Player.instance.gridPosition.y);

            // Send player grid position to shader.
            Player.instance.SendPlayerPositionToShader();
        }
    }
}
