/*
 * Fires a weapon either as projectiles or as an instant plasma beam. For projectiles, Fire spawns
 * one Bullet per barrel and copies the damage, accuracy, name and range onto it; for plasma it
 * only sets a flag. The next FixedUpdate then sphere-casts from the first barrel, damages each
 * hit, stretches the beam to the farthest hit and hides the beam again after 0.25 seconds.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {

    public Transform[] barrels;
    public GameObject bullets;
    public int accuracy;
    public int damage;
    [HideInInspector]
    public string weaponName;
    public bool isPlasma;
    public float distanceToTravel;
    public LayerMask enemyLayerMask;

    public GameObject plasmaBeam;
    public GameObject plasmaBeamStart;
    public GameObject plasmaBeamEnd;

    public AudioClip plasmaSound;

    private bool fire = false;

    void FixedUpdate()
    {
        // Calculate damage from plasma

        if (fire && isPlasma)
        {
            // Casts a sphere of radius 1 along barrel 0's forward axis for 72 units against
            // enemyLayerMask. Every collider hit is damaged, so the beam passes through enemies,
            // and each hit needs an IDamageable component.
            RaycastHit[] hits = Physics.SphereCastAll(barrels[0].position, 1f, barrels[0].TransformDirection(0f, 0f, 1f), 72f, enemyLayerMask);
            float longestDistance = 0f;
            Vector3 hitPosition = barrels[0].position;
            for (int i = 0; i < hits.Length; i++)
            {
                hits[i].transform.GetComponent<PRIVEVIO.IDamageable>().Damage(accuracy, damage, this.weaponName);

                float distance = hits[i].distance;
                if (longestDistance < distance)
                {
                    longestDistance = distance;
                    hitPosition = hits[i].point;
                }
            }

            // The beam length is the farthest hit distance, or 0 when nothing is hit, in which
            // case the end marker stays at the barrel.
            plasmaBeam.transform.localScale = new Vector3(1f, 1f, longestDistance);
            plasmaBeamEnd.transform.position = hitPosition;

            plasmaBeam.SetActive(true);
            plasmaBeamStart.SetActive(true);
            plasmaBeamEnd.SetActive(true);

            PRIVEVIO.SoundManager.instance.PlaySingle(plasmaSound, 0f);

            Invoke("DeactivatePlasmaBeam", 0.25f);

            // Clearing the flag limits each Fire call to one cast.
            fire = false;
        }
    }

    public void Fire()
    {
        if (isPlasma)
        {
            fire  = true;
        }
        else
        {
            // Bullets are spawned unparented at each barrel's position and rotation.
            for (int i = 0; i < barrels.Length; i++)
            {
                GameObject bulletObj = Instantiate(bullets);

                Bullet bullet = bulletObj.GetComponent<Bullet>();
                bullet.damage = damage;
                bullet.accuracy = accuracy;
                bullet.weaponName = weaponName;
                bullet.distanceToTravel = distanceToTravel;

                bulletObj.transform.position = barrels[i].position;
                bulletObj.transform.rotation = barrels[i].rotation;
            }
        }
    }

    void DeactivatePlasmaBeam()
    {
        plasmaBeam.SetActive(false);
        plasmaBeamStart.SetActive(false);
        plasmaBeamEnd.SetActive(false);
    }
}
