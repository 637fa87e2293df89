using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "BossDeathEffect", menuName = "PRIVEVIO/EnemyEffects/BossDeathEffect", order = 1)]
public class BossDeathEffect : EnemyEffect
{
    public override void Activate(Coord gridPosition, Enemy enemy = null)//Boss being killed decreases the number of bosses alive
    {
        // Counts down once per activation, so this effect must be attached to a boss's death
        // exactly once.
        GameManager.instance.numberOfBossesAlive--;
    }
}
