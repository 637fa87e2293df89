using UnityEngine;
using PRIVEVIO;

//Enemy can be null; it is passed in case it is needed.
public abstract class EnemyEffect : ScriptableObject
{
    public abstract void Activate(Coord gridPosition, Enemy enemy = null);
}
