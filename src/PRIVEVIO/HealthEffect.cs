/*
 * An item effect that heals the player by healthRestored times the utility modifier, rounded up;
 * e.g. 5 × 1.1 = 5.5 gives 6.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "HealthEffect", menuName = "PRIVEVIO/Items/Effects/HealthEffect", order = 1)]
    public class HealthEffect : ItemEffect
    {
        public int healthRestored;

        public override void Activate(Item item)
        {
            Player.instance.AddHealth(Mathf.CeilToInt(healthRestored * GameManager.instance.utilityModifier));
        }
    }
}
