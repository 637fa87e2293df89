using UnityEngine;
using PRIVEVIO;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfVengeanceEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfVengeanceEffect", order = 1)]
    public class ScrollOfVengeanceEffect : ItemEffect
    {
        public override void Activate(Item item)
        {
            // Iterate through list of enemies on the level and destroy them.
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                // Each enemy's grid cell is cleared before its object is destroyed, so the board
                // does not keep pointing at a removed enemy.
                GameManager.instance.boardScript.interactablesGrid[GameManager.instance.enemies[i].gridPosition.x, GameManager.instance.enemies[i].gridPosition.y] = BoardManager.DamageableTypes.NULL;
                // Deactivated at once because Destroy only takes effect at the end of the frame.
                GameManager.instance.enemies[i].gameObject.SetActive(false);
                Object.Destroy(GameManager.instance.enemies[i].gameObject);
                Player.instance.numberOfMonstersKilled++;
            }

            // Finally remove all enemies from list.
            GameManager.instance.RemoveAllEnemies();
            // The boss went with the rest, without its death effects, so no boss is left alive.
            GameManager.instance.numberOfBossesAlive = 0;

            GameManager.instance.scrollOfVengeanceRead = true;
            GameManager.instance.uiManagerScript.AddInfoText("Your enemies on this level are decimated by an unseen force");
        }
    }
}
