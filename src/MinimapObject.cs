/*
 * Turns a click on the minimap into a path request. The mouse position, taken relative to the
 * minimap parent, is divided by the scaled tile size to get a grid cell. Only cells inside the
 * board that are already visited start pathfinding, and auto-explore is switched off first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PRIVEVIO;

public class MinimapObject : MonoBehaviour, IPointerClickHandler
{
    public Coord gridPosition;
    public void OnPointerClick(PointerEventData eventData)
    {
        float x = Input.mousePosition.x - GameManager.instance.uiManagerScript.minimapParent.position.x;
        float y = Input.mousePosition.y - GameManager.instance.uiManagerScript.minimapParent.position.y;

        if (x >= 0 && y >= 0)
        {
            // Example: 45 pixels right of the parent, with lossy scale 1 and tile size 10, gives
            // floor(4.5) = column 4.
            int relX = Mathf.FloorToInt(x / (GameManager.instance.uiManagerScript.minimapParent.lossyScale.x * GameManager.instance.uiManagerScript.minimapTileSize));
            int relY = Mathf.FloorToInt(y / (GameManager.instance.uiManagerScript.minimapParent.lossyScale.y * GameManager.instance.uiManagerScript.minimapTileSize));

            if (relX > -1 && relY > -1 && relX < GameManager.instance.boardScript.xSize && relY < GameManager.instance.boardScript.ySize && GameManager.instance.visitedTiles[relX, relY])
            {
                if (Player.instance.autoExplore)
                {
                    Player.instance.autoExplore = false;
                }
                GameManager.instance.FindPathTo(new Coord(relX, relY));
                GameManager.instance.uiManagerScript.HideMsgPanel(-1);
            }
        }
    }
}
