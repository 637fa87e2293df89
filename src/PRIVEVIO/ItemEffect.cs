using UnityEngine;

namespace PRIVEVIO
{
    // The foundation of the item effect system. This class is inherited by all item effects.
    public abstract class ItemEffect : ScriptableObject
    {
        // Inherited classes will contain this method.
        public abstract void Activate (Item item);
    }
}
