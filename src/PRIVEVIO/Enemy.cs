/*
 * Holds the shared stats, turn pacing, combat and death handling for grid enemies, while
 * subclasses decide each move in MakeMoveDecision. MoveEnemy first pays off energyBalance one
 * point per call, then clears any stun and, if the enemy is alive, asks the subclass to act.
 * OnCantMove turns contact with a damageable into an attack: it rolls accuracy and damage, applies
 * any enrage multiplier and hands both to the target's Damage. This class's own Damage resolves
 * dodge, defense, the health bar and enrage. At zero health it awards XP, runs the death effects,
 * leaves the manager's list and plays a particle burst before destruction.
 */
namespace PRIVEVIO
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
    using UnityEngine.EventSystems;

	public class Enemy : MovingObject, IDamageable, IPointerClickHandler {

        /// <summary>
        /// Played through RandomizeSfx on each attack in OnCantMove.
        /// </summary>
        [Header("Audio")]
        public AudioClip audioAttack1;
        public AudioClip audioAttack2;

        /// <summary>
        /// One of these colours is picked at random for each death particle, so the array needs at
        /// least one entry.
        /// </summary>
        [Header("Colors for voxel particle effect")]
        public Color32[] deathColors;

        [Header("The Number of player turns that take place before the enemy moves")]
        public int moveEveryNTurns = 1;

        /// <summary>
        /// The shown subclasses chase while the Manhattan distance is at most this value squared,
        /// e.g. 25 tiles for 5. WithinDijkstraRange uses the value itself.
        /// </summary>
        public int playerSensingRange = 5;
        [Header("The Number of turns the enemy will flee in terror")]
        public int inTerrorTurns = -1; //if inTerrorTurns > -1 then this enemy AI will make a decision to escape to get farther away from the player, rather than try to get closer.
        /// <summary>
        /// Passed to RemoveEnemyFromList when the enemy dies; starts at -1.
        /// </summary>
        [HideInInspector]
        public int enemyIndex = -1;

        public GameObject healthSliderGO;
        public Slider healthSlider;
        public Text healthSliderText;
        /// <summary>
        /// Set the first time a survived hit reveals the health bar, so SetVisible can show the bar
        /// again after SetInvisible hid it.
        /// </summary>
        bool injured = false;

        public EnemyEffect[] OnDamageEffects;
        public EnemyEffect[] OnDeathEffects;

        [HideInInspector]
        public InventoryItem stolenItem;
        public bool haveStolenItem = false;

        /// <summary>
        /// When set, each damaging attack heals this enemy by the damage dealt, capped at its
        /// missing health.
        /// </summary>
        public bool vampiric;

        /// <summary>
        /// Enrage starts when a hit leaves health below a quarter of maxHealth, and enragedGO marks
        /// it.
        /// </summary>
        public bool canGetEnraged;
        public GameObject enragedGO;
        public int enragedDuration;
        /// <summary>
        /// Reset to enragedDuration on each qualifying hit. The attack multiplier is
        /// 2^(enragedDuration - currentEnragedDuration).
        /// </summary>
        protected int currentEnragedDuration = 0;

        /// <summary>
        /// While set, dodge rolls are 0. The first MoveEnemy call that finds energyBalance spent
        /// clears it.
        /// </summary>
        public bool stunned = false;
        /// <summary>
        /// Fills health and adds this enemy to the GameManager's list before the base start-up
        /// runs.
        /// </summary>
        protected override void Start() {
            health = maxHealth;
            Debug.Log("New enemy spawned:" + entityName);
            GameManager.instance.AddEnemyToList(this, false);

            base.Start();
        }

        public bool MoveEnemy() {
            // Each positive point of energyBalance skips one call. Attacks add attackEnergy and a
            // stun adds 40, so a balance of 2 makes the next two calls return false and the third
            // act.
            if (energyBalance > 0)
            {
                energyBalance--;
                return false;
            }

            // A stun ends on the first call with no energy left to pay, and that same call still
            // acts.
            if (stunned)
            {
                stunned = false;
                stunnedPE.SetActive(false);
            }

            if (health <= 0)
                return false;

            return MakeMoveDecision();
        }

        /// <summary>
        /// The default does not act and returns true. The shown subclasses return true only after a
        /// step.
        /// </summary>
        protected virtual bool MakeMoveDecision()
        {
            return true;
        }

		/// <summary>
		/// Attacks the given damageable and returns nothing. The attack is paid for afterwards
		/// through energyBalance.
		/// </summary>
		protected override void OnCantMove(IDamageable component)
		{
            // An attack interrupts the player's queued path and any auto-explore.
            if(GameManager.instance.path.Count > 0)
            {
                GameManager.instance.path.Clear();
            }
            if (Player.instance.autoExplore)
            {
                Player.instance.autoExplore = false;
            }

            // Damage roll: the average of (accuracy + reports) rolls, each in 0..attack+reports. With
            // accuracy 2, attack 3 and no reports there are two rolls of 0..3, rounded to the
            // nearest whole number.
            int damageRoll = 0;
            int i;
            for (i = 0; i < (accuracy + GameManager.instance.numberOfScoutingReportsCompleted); i++)
            {
                damageRoll += Random.Range(0, attack+1 + GameManager.instance.numberOfScoutingReportsCompleted);
            }

            damageRoll = Mathf.RoundToInt((float)damageRoll / (accuracy + GameManager.instance.numberOfScoutingReportsCompleted));

            SoundManager.instance.RandomizeSfx(1f, audioAttack1, audioAttack2);

            // Example: with enragedDuration 4 and currentEnragedDuration 2 the multiplier is 2^2 =
            // 4. Right after enraging it is 2^0 = 1.
            int damageMultiplier = 1;
            if (canGetEnraged && currentEnragedDuration > 0)
            {
                damageMultiplier = Mathf.RoundToInt(Mathf.Pow(2, enragedDuration - currentEnragedDuration));
            }

            // The attack roll is one roll of 0..accuracy+reports, plus one more per report,
            // averaged and rounded. With no reports it is a single roll of 0..accuracy, e.g. 0..2
            // for accuracy 2.
            int attackRollMax = accuracy + GameManager.instance.numberOfScoutingReportsCompleted;
            int attackRoll = Random.Range(0, attackRollMax + 1);
            for (i = 0; i < GameManager.instance.numberOfScoutingReportsCompleted; i++)
            {
                attackRoll += Random.Range(0, attackRollMax + 1);
            }

            attackRoll = Mathf.RoundToInt((float)attackRoll / (GameManager.instance.numberOfScoutingReportsCompleted + 1));

            // attackRoll is passed as Damage's attackRoll argument, and the enrage-scaled
            // damageRoll as its damage argument.
            int damage = component.Damage(attackRoll, damageRoll*damageMultiplier, entityName);

			// Healing is capped at missing health: maxHealth 10, health 7 and damage 5 heal 3.
			if (vampiric && health < maxHealth && damage > 0)
			{
				int healAmount = damage;
				if (healAmount > maxHealth - health)
					healAmount = maxHealth - health;

				health += healAmount;
				GameManager.instance.SpawnText("+" + healAmount + "HP", transform.position, GameManager.instance.healthColor);
			}

            // Attacking costs attackEnergy, which MoveEnemy pays back one point per later call.
            energyBalance += attackEnergy;
        }
		/// <summary>
		/// Returns the Manhattan distance |dx|+|dy|.
		/// </summary>
		protected int IntDistanceToPlayer(int gridX, int gridY)
		{
			int xAbs = GameManager.fastAbs(gridX - Player.instance.gridPosition.x);
			int yAbs = GameManager.fastAbs(gridY - Player.instance.gridPosition.y);
			return xAbs + yAbs;
		}


        /// <summary>
        /// Resolves a hit against this enemy and returns the damage left after dodge and defense.
        /// </summary>
        public virtual int Damage(int attackRoll, int damage, string name)
        {
            // A dead enemy ignores further hits: no rolls, no text, no health change.
            if (health > 0)
            {
                // Random.Range with ints excludes its upper bound, so the dodge roll is
                // 0..dodge-1.
                int dodgeRoll = Random.Range(0, dodge);
                if (stunned)
                    dodgeRoll = 0;

                GameObject floatingTextGO = Instantiate(GameManager.instance.textAttackInfoPrefab, transform.position, UnityEngine.Camera.main.transform.rotation);
                TextMesh tm = floatingTextGO.GetComponent<TextMesh>();

                // The defense roll is 0..defense+reports inclusive and is subtracted even when the
                // attack was not dodged.
                int monsterDefense = Random.Range(0, defense + GameManager.instance.numberOfScoutingReportsCompleted + 1);

                GameManager.instance.uiManagerScript.AddInfoText(name.ToUpper() + " - Acc:" + attackRoll + "; Dmg:" + damage + "; "+ entityName.ToUpper() + " - Dodge:" + dodgeRoll + "; Def:" + monsterDefense);

                // A hit needs attackRoll above dodgeRoll, so an attackRoll of 0 always misses.
                if (attackRoll <= dodgeRoll)
                {
                    damage = 0;
                    GameManager.instance.uiManagerScript.AddInfoText(entityName + " dodged " + name);
                    tm.text = "Dodge";
                    tm.color = GameManager.instance.dodgeColor;
                }

                // Example: attackRoll 3 against dodgeRoll 1 hits, and damage 5 minus a defense
                // roll of 2 leaves 3. A defense roll of 6 would clamp the damage to 0 and show
                // Blocked.
                damage -= monsterDefense;
                if (damage < 0)
                {
                    damage = 0;
                }

                if (damage == 0)
                {
                    GameManager.instance.uiManagerScript.AddInfoText(entityName + " blocked attacked by " + name);
                }
                else
                {
                    GameManager.instance.uiManagerScript.AddInfoText(entityName + " was attacked by " + name);
                }

                if (attackRoll > dodgeRoll && damage == 0)
                {
                    tm.text = "Blocked";
                }
                else if (damage > 0)
                {
                    // The floating number never exceeds remaining health: 8 damage against 5
                    // health shows -5.
                    tm.text = "-" + (damage <= health ? damage : health);
                }
                if (attackRoll > dodgeRoll)
                    tm.color = GameManager.instance.attackColor;

                health -= damage;

                Damage();

                // Health may go below zero here. Any value at or under zero triggers PreDeath,
                // list removal, the particle coroutine and the kill count.
                if (health <= 0)
                {
                    PreDeath();

                    GameManager.instance.RemoveEnemyFromList(enemyIndex);

                    StartCoroutine(DestroyMe());

                    Player.instance.numberOfMonstersKilled++;
                }
                else
                {
                    for (int i = 0; i < OnDamageEffects.Length; i++)
                    {
                        OnDamageEffects[i].Activate(gridPosition, this);
                    }
                    // The bar first appears on a survived hit, and injured keeps it returning
                    // after visibility changes.
                    if (!healthSliderGO.activeSelf)
                    {
                        injured = true;
                        healthSliderGO.SetActive(true);
                    }
                    healthSlider.value = (float)health / (float)maxHealth;
                    healthSliderText.text = health + "/" + maxHealth;

                    // Below a quarter of maxHealth (under 5 of 20, say) every surviving hit
                    // restarts the enrage timer. CalculateSpeed runs only when enragedGO was not
                    // already active.
                    if (canGetEnraged && health < (maxHealth * 0.25f))
                    {
                        if (!enragedGO.activeSelf)
                        {
                            CalculateSpeed();
                        }
                        currentEnragedDuration = enragedDuration;
                        enragedGO.SetActive(true);
                    }
                }
            }
			return damage;
        }

        protected override void Update()
        {
            base.Update();
            // Keeps the health bar turned toward the camera while the enemy is seen.
            if (isVisible && healthSliderGO.activeSelf)
            {
                healthSliderGO.transform.rotation = Camera.main.transform.rotation;
            }
        }

        protected override void SetInvisible()
        {
            base.SetInvisible();

            if (healthSliderGO.activeSelf)
            {
                healthSliderGO.SetActive(false);
            }

            // The collider is off while the enemy is unseen.
            boxCollider3D.enabled = false;
        }

        protected override void SetVisible()
        {
            // isVisible is read before base.SetVisible, so these steps run only when the enemy
            // newly comes into view. They stop the player's path or auto-explore on a new
            // sighting.
            if (!isVisible && GameManager.instance.path.Count > 0)
            {
                GameManager.instance.path.Clear();
            }
            if (!isVisible && Player.instance.autoExplore)
            {
                Player.instance.autoExplore = false;
            }

            base.SetVisible();

            // Restores the bar hidden by SetInvisible once the enemy has been hurt.
            if (injured)
            {
                healthSliderGO.SetActive(true);
            }

            // EnemyType4 switches this back off while its flying part is raised.
            boxCollider3D.enabled = true;
		}

       /// <summary>
       /// Shared by fatal hits and Disintegrate. It grants xp to the player, then activates each
       /// death effect at the enemy's cell.
       /// </summary>
       protected virtual void PreDeath()
        {
            Player.instance.UpdateXP(xp);
            for (int i = 0; i < OnDeathEffects.Length; i++)
            {
                OnDeathEffects[i].Activate(gridPosition, this);
            }
        }

        private IEnumerator DestroyMe()
        {
            // Pulls a particle system from the pool, placed a quarter of playerOffset away from
            // the enemy.
            GameObject deathParticlesGO = Lean.LeanPool.Spawn(GameManager.instance.voxelPS, transform.position + GameManager.instance.boardScript.playerOffset * 0.25f, Quaternion.identity);
            var deathParticles = deathParticlesGO.GetComponent<ParticleSystem>();

            // The short wait lets the system emit before its live particles are read back and
            // recoloured.
            yield return new WaitForSeconds(0.1f);

            // The buffer is sized to maxParticles. GetParticles returns how many are alive, and
            // only those are recoloured and written back.
            ParticleSystem.Particle[] particleArray = new ParticleSystem.Particle[deathParticles.main.maxParticles];
            int count = deathParticles.GetParticles(particleArray);

            for (int i = 0; i < count; i++)
            {
                particleArray[i].startColor = deathColors[Random.Range(0, deathColors.Length)];
            }

            deathParticles.SetParticles(particleArray, count);

            // Only the enemy is destroyed; the pooled particle object is left to play out.
            Destroy(gameObject);
        }

        public bool WithinDijkstraRange()
		{
			// Plain Manhattan range, not squared as in the subclasses' chase test. Any visible
			// enemy also counts, as does any enemy while scrollOfChallengeRead is set.
			return (IntDistanceToPlayer(gridPosition.x, gridPosition.y) <= playerSensingRange || GameManager.instance.scrollOfChallengeRead || isVisible);
		}

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks on unseen enemies are ignored.
            if (isVisible)
            {
                Debug.Log("Clicked on enemy");
                // While a throw is aimed, the enemy's tile is the throw target.
                if (Player.instance.throwingPotion)
                    Player.instance.FindPathAStar(gridPosition.x, gridPosition.y);
                else
                    GameManager.instance.FindPathTo(gridPosition);
            }
        }

        public void Disintegrate()
        {
            // Runs the same death sequence as a fatal hit, without a health check, rolls or damage
            // text.
            PreDeath();
            GameManager.instance.RemoveEnemyFromList(enemyIndex);
            StartCoroutine(DestroyMe());
            Player.instance.numberOfMonstersKilled++;
            GameManager.instance.uiManagerScript.AddInfoText(entityName + " disintegrates");
        }

        public void Stun()
        {
            // 40 extra energy means 40 MoveEnemy calls are skipped, and the stun clears on the
            // next one.
            energyBalance += 40;
            stunned = true;
            stunnedPE.SetActive(true);
            GameManager.instance.uiManagerScript.AddInfoText(entityName + "'s feel his entire body go numb.");
        }

        public void Heal()
        {
            // Resets health and the bar's value, but leaves injured and the bar's visibility as
            // they were.
            health = maxHealth;
            healthSlider.value = (float)health/(float)maxHealth;
            healthSliderText.text = health + "/" + maxHealth;
            GameManager.instance.uiManagerScript.AddInfoText(entityName + " heals completely.");
        }

        public void Strengthen()
        {
            // Each stat rises by one per call, so repeated calls stack.
            accuracy += 1;
            attack += 1;
            dodge += 1;
            defense += 1;
            GameManager.instance.uiManagerScript.AddInfoText(entityName + " feels stronger.");
        }
	}

}
