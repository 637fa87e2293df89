/*
 * A component that only stores a restore amount, which defaults to one.
 */
using UnityEngine;

namespace PRIVEVIO
{
    public class Health : MonoBehaviour
    {
        public int healthRestored = 1;
    }
}
