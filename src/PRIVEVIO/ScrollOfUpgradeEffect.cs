using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfUpgradeEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfUpgradeEffect", order = 1)]
    public class ScrollOfUpgradeEffect : ItemEffect
    {
        /// <summary>
        /// Static, so it stays set until something else clears it; input handling reads it as the
        /// sign to wait for a tap.
        /// </summary>
        public static bool ITEM_IN_USE;

        /// <summary>
        /// Sets the tap-to-upgrade flag only when a weapon or armor is held; otherwise it shows a
        /// message.
        /// </summary>
        public override void Activate(Item item)
        {
            bool foundUpgradableItem = false;

            // Iterate through inventory to see if there is an item that can be upgraded.
            for (int i = 0; i < GameManager.instance.itemManagerScript.inventory.Count; i++)
            {
                // If this item is a weapon or armor, it can be upgraded.
                if (GameManager.instance.itemManagerScript.inventory[i].item.type == ItemManager.ItemTypes.WEAPON || GameManager.instance.itemManagerScript.inventory[i].item.type == ItemManager.ItemTypes.ARMOR)
                {
                    foundUpgradableItem = true;
                }
            }
            // If no upgradable item is found, do not use scroll.
            if (!foundUpgradableItem)
            {
                GameManager.instance.uiManagerScript.AddInfoText("You do not have any upgradeable items in your inventory. The Scroll was used in vain.");
            }
            // Otherwise, listen for tap to upgrade.
            else
            {
                ITEM_IN_USE = true;
            }
        }
    }
}
