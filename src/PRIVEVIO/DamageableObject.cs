namespace PRIVEVIO
{
    /// <summary>
    /// A destructible obstacle on the board. Struck like an enemy, it loses health, and at 0 it
    /// clears its cell of interactablesGrid and is destroyed, so the tile can be walked again.
    /// </summary>
    public class DamageableObject : TileObject, IDamageable
    {
        public int health;

        public int Damage(int attackRoll, int damage, string name)
        {
            health -= damage;
            Damage();
            if (health <= 0)
            {
                GameManager.instance.boardScript.interactablesGrid[gridPosition.x, gridPosition.y] = BoardManager.DamageableTypes.NULL;
                Destroy(gameObject);
            }
            return damage;
        }
    }
}
