using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfIdentificationEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfIdentificationEffect", order = 1)]
    public class ScrollOfIdentificationEffect : ItemEffect
    {
        /// <summary>
        /// Static, so it stays set until something else clears it. Input handling reads it to mean
        /// the next tap picks an item to identify.
        /// </summary>
        public static bool ITEM_IN_USE;

        /// <summary>
        /// Whether the scroll is used up is left to the caller; this only decides between a message
        /// and waiting for a tap.
        /// </summary>
        public override void Activate(Item item)
        {
            bool foundUnidentifiedItem = false;

            // Iterate through list of inventory items, and check if it is a potion or a scroll.
            // If so, check if it has been identified. Only if all items are not identified, do not use item.
            for (int i = 0; i < GameManager.instance.itemManagerScript.inventory.Count; i++)
            {
                if (GameManager.instance.itemManagerScript.inventory[i].item.type == ItemManager.ItemTypes.SCROLL || GameManager.instance.itemManagerScript.inventory[i].item.type == ItemManager.ItemTypes.POTION)
                {
                    if (!GameManager.instance.itemManagerScript.inventory[i].item.identified)
                    {
                        foundUnidentifiedItem = true;
                    }
                }
            }
            // If not such item is found, do not consume scroll.
            if (!foundUnidentifiedItem)
            {
                GameManager.instance.uiManagerScript.AddInfoText("All the items in your inventory are identified. The Scroll was used in vain.");
            }
            // If there are items that can be identified, inform UIManager to listen for tap to identify.
            else
            {
                ITEM_IN_USE = true;
            }
        }
    }
}
