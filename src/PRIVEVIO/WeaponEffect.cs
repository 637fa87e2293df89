/*
 * An item effect asset with no action when activated.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "WeaponEffect", menuName = "PRIVEVIO/Items/Effects/WeaponEffect", order = 1)]
    public class WeaponEffect : ItemEffect
    {
        public override void Activate(Item item)
        {

        }
    }
}
