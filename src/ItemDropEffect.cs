/*
 * Drops one item from itemToSpawnArray on the given tile with probability chance, using the same
 * container, offset and interactable setup as the other drop effects.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "ItemDropEffect", menuName = "PRIVEVIO/EnemyEffects/ItemDropEffect", order = 1)]
public class ItemDropEffect : EnemyEffect
{
    public Item[] itemToSpawnArray;
    /// <summary>
    /// Compared against Random.value, so 0.2 drops about one time in five; 0 never drops and 1
    /// almost always does.
    /// </summary>
    public float chance = 0.2f;

	public override void Activate(Coord position, Enemy enemy = null)
	{
        // The pick happens before the roll; Random.Range's integer upper bound is exclusive, so a
        // length-3 array yields index 0 to 2, and an empty array throws here.
        Item itemToSpawn = itemToSpawnArray[Random.Range(0, itemToSpawnArray.Length)];

        if (Random.value < chance)
        {
            GameObject itemContainer = Instantiate(GameManager.instance.boardScript.itemContainerPrefab);
            itemContainer.transform.position = new Vector3(position.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, position.y * GameManager.instance.boardScript.tilesize_InWorldUnits) + GameManager.instance.boardScript.itemOffset * 2;
            itemContainer.transform.parent = GameManager.instance.boardScript.dungeonParent;
            GameObject itemObject = Instantiate(itemToSpawn.itemPrefab);
            itemObject.transform.parent = itemContainer.transform;
            itemObject.transform.localPosition = GameManager.instance.boardScript.itemOffset;
            TileObject itemContainerTile = itemContainer.AddComponent<TileObject>();
            itemContainerTile.gridPosition = new Coord(position.x, position.y);
            itemObject.AddComponent<Sine>();
            ItemInteractable itemInteractable = itemObject.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>();
            itemInteractable.item = itemToSpawn;
            itemInteractable.gridPosition = position;
        }
	}
}
