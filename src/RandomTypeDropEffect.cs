/*
 * Drops one random item of the configured itemType on the given tile with probability chance,
 * building the container and interactable the same way as the other drop effects.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "RandomTypeDropEffect", menuName = "PRIVEVIO/EnemyEffects/RandomTypeDropEffect", order = 1)]
public class RandomTypeDropEffect : EnemyEffect
{
    public ItemManager.ItemTypes itemType;
    public float chance = 0.2f;
	public override void Activate(Coord position, Enemy enemy = null)
	{
        // Asked of the item manager on every activation, even when the roll below then fails.
        Item itemToSpawn = GameManager.instance.itemManagerScript.GetRandomItem(itemType);

        if (Random.value < chance)
        {
            GameObject itemContainer = Instantiate(GameManager.instance.boardScript.itemContainerPrefab);
            // Container sits at tile times tile size plus twice itemOffset; the item itself is
            // then offset once more, locally.
            itemContainer.transform.position = new Vector3(position.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, position.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.itemOffset * 2;
            itemContainer.transform.parent = GameManager.instance.boardScript.dungeonParent;
            GameObject itemObject = Instantiate(itemToSpawn.itemPrefab);
            itemObject.transform.parent = itemContainer.transform;
            itemObject.transform.localPosition = GameManager.instance.boardScript.itemOffset;
            TileObject itemContainerTile = itemContainer.AddComponent<TileObject>();
            itemContainerTile.gridPosition = new Coord(position.x, position.y);
            itemObject.AddComponent<Sine>();
            // Requires an item prefab with at least one child.
            ItemInteractable itemInteractable = itemObject.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>();
            itemInteractable.item = itemToSpawn;
            itemInteractable.gridPosition = position;
        }
	}
}
