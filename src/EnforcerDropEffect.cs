/*
 * Drops a random potion on the given tile in roughly one activation out of six, building an item
 * container there, nesting the item's prefab under it, and storing the tile's grid coordinates on
 * both.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "EnforcerDropEffect", menuName = "PRIVEVIO/EnemyEffects/EnforcerDropEffect", order = 1)]
public class EnforcerDropEffect : EnemyEffect
{
    /// <summary>
    /// 2/12 ≈ 0.167 chance per activation.
    /// </summary>
    float chance = (2.0f / 12.0f);
	public override void Activate(Coord position, Enemy enemy = null)
	{
        if (Random.value < chance)
        {
            ItemManager.ItemTypes itemType = ItemManager.ItemTypes.POTION;
            GameObject itemContainer = Instantiate(GameManager.instance.boardScript.itemContainerPrefab);
            // Tile (3,4) with tile size 2 lands at (6,0,8) plus twice itemOffset.
            itemContainer.transform.position = new Vector3(position.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, position.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.itemOffset * 2;
            itemContainer.transform.parent = GameManager.instance.boardScript.dungeonParent;
            Item item = GameManager.instance.itemManagerScript.GetRandomItem(itemType);
            GameObject itemObject = Instantiate(item.itemPrefab);
            itemObject.transform.parent = itemContainer.transform;
            // Local, so this offset is measured from the container.
            itemObject.transform.localPosition = GameManager.instance.boardScript.itemOffset;
            TileObject itemContainerTile = itemContainer.AddComponent<TileObject>();
            itemContainerTile.gridPosition = new Coord(position.x, position.y);
            itemObject.AddComponent<Sine>();
            // Needs the item prefab to have a child; GetChild(0) throws otherwise.
            ItemInteractable itemInteractable = itemObject.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>();
            itemInteractable.item = item;
            itemInteractable.gridPosition = position;
        }
	}
}
