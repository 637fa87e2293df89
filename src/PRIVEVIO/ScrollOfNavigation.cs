/*
 * An item effect that reveals the whole map by marking every non-empty tile visited. The first
 * exit tile met while scanning column by column from x = 0 is recorded and the go-to-exit button
 * is turned on.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfNavigationEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfNavigationEffect", order = 1)]
    public class ScrollOfNavigation : ItemEffect
    {
        public override void Activate(Item item)
        {
            for (int x = 0; x < GameManager.instance.boardScript.xSize; x++)
            {
                for (int y = 0; y < GameManager.instance.boardScript.ySize; y++)
                {
                    if (GameManager.instance.boardScript.levelGrid[x, y] != BoardManager.TileType.Empty)
                    {
                        // Visited tiles also become valid minimap click targets for pathfinding.
                        GameManager.instance.visitedTiles[x, y] = true;
                        // The foundExit check keeps an exit found earlier from being replaced.
                        if (!GameManager.instance.foundExit && GameManager.instance.boardScript.levelGrid[x, y] == BoardManager.TileType.Exit)
                        {
                            GameManager.instance.foundExit = true;
							GameManager.instance.exitCoord = new Coord(x,y);
							GameManager.instance.uiManagerScript.goToExitButton.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
