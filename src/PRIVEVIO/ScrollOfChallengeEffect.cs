/*
 * An item effect whose only action is to set the game manager's scrollOfChallengeRead flag to
 * true.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfChallengeEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfChallengeEffect", order = 1)]
    public class ScrollOfChallengeEffect : ItemEffect
    {
        public override void Activate(Item item)
        {
            GameManager.instance.scrollOfChallengeRead = true;
        }
    }
}
