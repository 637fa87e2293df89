/*
 * A data asset describing one collectible item: display data, spawn weight, value, weapon stats,
 * potion flags and a list of effect assets. Use runs the effects in array order, passing the item
 * itself so an effect can read or change it.
 */
using UnityEngine;

namespace PRIVEVIO
{
    // An asset that holds information on any item that can be collected and used in the game.
    [CreateAssetMenu(fileName = "Item", menuName = "PRIVEVIO/Items/Dungeon Item", order = 1)]
    public class Item : ScriptableObject
    {
        [Header("Item Name")]
        public string itemName;

        [Header("Item Type")]
        public ItemManager.ItemTypes type;

        /// <summary>
        /// itemChance is the weight for the random pick among items of the same type.
        /// </summary>
        [Header("Item Chance")]
        public float itemChance;

        [Header("Item Image")]
        public Sprite itemImage;

        [Header("Prefab Data")]
        public GameObject itemPrefab;

        [Header("Item Description")]
        [TextArea] public string itemDescription;
        public string unidentifiedName = string.Empty;

        [Header("Item Value")]
        public int itemValue;

        [Header("Item Effects")]
        public ItemEffect[] itemEffects;

        [Header("Weapon Data")]
        public Vector3 WeaponHandleOffset;
        public EquipOn equipOn;
        public Vector2 damage;
        /// <summary>
        /// When two weapon or armor candidates are rolled, the one whose required strength is
        /// nearer to 10 plus the number of strength potions spawned is kept.
        /// </summary>
        public int weaponRequiredStrength;
        public float weaponAccuracy = 1;
        public float delay = 1;
        public bool ranged;
        /// <summary>
        /// When a ranged weapon enters the inventory, x and y, truncated to int, are the inclusive
        /// minimum and maximum rounds it brings.
        /// </summary>
        public Vector2 numberOfBullets;

        [Header("Scroll Potions Data")]
        public bool identified;

        public bool isPotionOfStrength;
        public bool isPotionOfHealing;
        public bool isPotionOfDisintegration;
        public bool isPotionOfParalysis;
        public GameObject potionExplosionPE;

        [Header("Consumable Type")]
        public bool isConsumable;

        public enum EquipOn
        {
            Hand1,
            Hand2,
        }

        // Activates the effect(s) of an item when used.
        public void Use()
        {
            for (int i = 0; i < itemEffects.Length; i++)
            {
                itemEffects[i].Activate(this);
            }
        }
    }
}
