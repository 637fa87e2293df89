using System.Collections.Generic;
using UnityEngine;

namespace PRIVEVIO
{
    /// <summary>
    /// One held copy of an Item; many can share the same asset, so the copy carries its own equip
    /// state, upgrade, ammo and durability.
    /// </summary>
    [System.Serializable]
    public class InventoryItem
    {
        /// <summary>
        /// Running counter that gives each InventoryItem a distinct itemIndex; it is never reset
        /// here, so indices keep rising across the session.
        /// </summary>
        public static int ITEM_INDEX;

        public Item item;
        public bool equipped;
        public int upgradeLevel;
        public bool damaged;
        public int itemIndex;
        public int bullets;
        public int durability;
        public int maxDurability = 1600;

        public InventoryItem(Item item)
        {
            this.item = item;
            // itemIndex, not the Item reference, is what RemoveItemFromInventory matches on, so
            // two copies of one asset can be told apart.
            itemIndex = ITEM_INDEX;
            ITEM_INDEX++;
            upgradeLevel = 0;
        }
    }

    // Handles what items are currently held in your inventory.
    public class ItemManager : MonoBehaviour
    {
        public const int NUM_ITEMS_IN_INVENTORY = 12; // The number of slots in your inventory. We currently have twelve.
        public Item[] items;
        /// <summary>
        /// Indexed by ItemTypes order, so HEALTH is 0, SCROLL 40, POTION 50, WEAPON 15 and ARMOR
        /// 10; reordering the enum shifts these weights.
        /// </summary>
        public float[] categoryProb = new float[] { 0, 40, 50, 15, 10 }; // Categorized probabilities of item type spawning as loot. Index = item type.

        [HideInInspector] public Item itemLastInteractedWith;
        [HideInInspector] public GameObject itemGameObjectLastInteractedWith;
        [HideInInspector] public List<InventoryItem> inventory = new List<InventoryItem>();
        [HideInInspector] public InventoryItem itemToDescribe;

        // The different item types that exist in the game.
        public enum ItemTypes
        {
            HEALTH,
            SCROLL,
            POTION,
            WEAPON,
            ARMOR,
            NONE
        }

        // Returns a random item based on the given item type.
        public Item GetRandomItem(ItemTypes type)
        {
            Item chosenItem = null;

            // If the given item type is a weapon or armor...
            if (type == ItemTypes.WEAPON || type == ItemTypes.ARMOR)
            {
                // Create two lists that will store the item chances and index respectively.
                List<float> pList = new List<float>();
                List<int> iList = new List<int>();

                // Store item chances and indices based on item type.
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].type == type)
                    {
                        pList.Add(items[i].itemChance);
                        iList.Add(i);
                    }
                }

                // Get two random items.
                Item item1 = items[iList[Utility.RandomChance(pList.ToArray())]];
                Item item2 = items[iList[Utility.RandomChance(pList.ToArray())]];

                // Of the two items, if item1's required strength is closer to the player's strength than item2's...
                if (Mathf.Abs(item1.weaponRequiredStrength - (10 + GameManager.instance.numberOfPotionsOfStrengthSpawned)) < Mathf.Abs(item2.weaponRequiredStrength - (10 + GameManager.instance.numberOfPotionsOfStrengthSpawned)))
                {
                    // Return item1.
                    chosenItem = item1;
                }
                else
                {
                    // Else return item2.
                    chosenItem = item2;
                }
            }
            // Otherwise, if the item type is something else, simply get a random item of that type.
            else
            {
                // Create two lists that will store the item chances and index respectively.
                List<float> pList = new List<float>();
                List<int> iList = new List<int>();

                // Store item chances and indices based on item type.
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].type == type)
                    {
                        pList.Add(items[i].itemChance);
                        iList.Add(i);
                    }
                }
                // Get a random item from the list that was just chosen from.
                chosenItem = items[iList[Utility.RandomChance(pList.ToArray())]];
                // Counting spawns rather than drinks lets later weapon and armor picks match the
                // strength the player could have.
                if (chosenItem.isPotionOfStrength)
                {
                    GameManager.instance.numberOfPotionsOfStrengthSpawned++;
                }
            }

            return chosenItem;
        }

        /// <summary>
        /// Puts back an existing copy as it is, keeping its index, ammo and durability; false when
        /// all slots are full.
        /// </summary>
        public bool AddRecoveredItemToInventory(InventoryItem item)
        {
            if (inventory.Count < NUM_ITEMS_IN_INVENTORY)
            {
                inventory.Add(item);
                return true;
            }
            return false;
        }

        // Adds the provided item to the inventory. Returns a bool stating whether all goes well.
        public bool AddItemToInventory(Item item)
        {
            if (inventory.Count < NUM_ITEMS_IN_INVENTORY || (item.type == ItemTypes.WEAPON && item.ranged && inventory.Exists(x => x.item == item)))
            {
                if (item.type == ItemTypes.WEAPON && item.ranged)
                {
                    for (int i = 0; i < inventory.Count; i++)
                    {
                        // Compares asset references, so only the same ranged weapon asset merges;
                        // its ammo goes to the first matching copy and no new slot is used.
                        if (inventory[i].item == item)
                        {
                            // numberOfBullets holds the inclusive min and max in x and y; int
                            // Random.Range excludes its upper bound, hence the +1. For x=3, y=6
                            // the roll is 3 to 6.
                            int salvagedBullets = Random.Range((int)item.numberOfBullets.x, (int)item.numberOfBullets.y + 1);
                            inventory[i].bullets += salvagedBullets;
                            GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + " salvaged " + salvagedBullets + " rounds of ammo from the " + item.itemName);
                            return true;
                        }
                    }
                    GameManager.instance.uiManagerScript.AddInfoText(item.itemName + " added to the inventory");
                }

                InventoryItem inventoryItem = new InventoryItem(item);

                if (item.type == ItemTypes.ARMOR)
                {
                    // A roll from 0 to 100 against cumulative thresholds, giving about 1.8% at -3,
                    // 4.6% at -2, 16.6% at -1, 62.2% at 0, 10.7% at 1, 2.9% at 2 and 1.1% at 3.
                    float percentile = Random.value * 100f;

                    if (percentile <= 1.791f)
                    {
                        // Cursed
                        inventoryItem.upgradeLevel = -3;
                    }
                    else if (percentile <= 6.3989997f)
                    {
                        // Degraded
                        inventoryItem.upgradeLevel = -2;
                    }
                    else if (percentile <= 22.996f)
                    {
                        // Common
                        inventoryItem.upgradeLevel = -1;
                    }
                    else if (percentile <= 85.206f)
                    {
                        // Uncommon
                        inventoryItem.upgradeLevel = 0;
                    }
                    else if (percentile <= 95.954f)
                    {
                        // Rare
                        inventoryItem.upgradeLevel = 1;
                    }
                    else if (percentile <= 98.853f)
                    {
                        // Epic
                        inventoryItem.upgradeLevel = 2;
                    }
                    else
                    {
                        // Legendary
                        inventoryItem.upgradeLevel = 3;
                    }
                    // Higher quality gives lower max durability: -3 gives 6*19 = 114, 0 gives 96,
                    // 3 gives 78. This replaces the default of 1600.
                    inventoryItem.maxDurability = 6 * (16 - inventoryItem.upgradeLevel);
                    inventoryItem.durability = inventoryItem.maxDurability;

                }
                else if (item.type == ItemTypes.WEAPON)
                {
                    if (item.ranged)
                    {
                        inventoryItem.bullets += Random.Range((int)item.numberOfBullets.x, (int)item.numberOfBullets.y + 1);
                    }
                    // Weapons are not rolled, so upgradeLevel is still 0 here and durability comes
                    // out at 5*16 = 80.
                    inventoryItem.maxDurability = 5 * (16 - inventoryItem.upgradeLevel);
                    inventoryItem.durability = inventoryItem.maxDurability;
                }

                inventory.Add(inventoryItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on itemIndex, not reference, and removes at most one entry.
        /// </summary>
        public bool RemoveItemFromInventory(InventoryItem item)
        {
            for (int i = inventory.Count - 1; i > -1; i--)
            {
                if (inventory[i].itemIndex == item.itemIndex)
                {
                    inventory.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a random unequipped item out of the inventory and returns it, or null when every
        /// item is equipped or the inventory is empty.
        /// </summary>
        public InventoryItem StealRandomItemFromInventory()
        {
            // The shuffle acts on a copy, so the inventory's own order is kept.
            InventoryItem[] inventoryArr = Utility.ShuffleArray<InventoryItem>(inventory.ToArray(), Random.Range(-int.MaxValue, int.MaxValue));

            for (int i = 0; i < inventoryArr.Length; i++)
            {
                if (!inventoryArr[i].equipped)
                {
                    RemoveItemFromInventory(inventoryArr[i]);
                    return inventoryArr[i];
                }
            }
            return null;
        }

        /// <summary>
        /// itemToDescribe must be set. Only one item per equipOn slot stays equipped; an item in
        /// the other hand slot is untouched.
        /// </summary>
        public void EquipCurrentItem()
        {
            // Toggles off equipped state of previously equipped item.
            for (int i = 0; i < inventory.Count; i++)
            {
                if (inventory[i].equipped && inventory[i].item.equipOn == itemToDescribe.item.equipOn)
                {
                    inventory[i].equipped = false;
                }
            }
            // Toggle on equipped state of current item.
            itemToDescribe.equipped = true;
        }

    }
}
