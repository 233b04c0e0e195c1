/*
 * A boss that stays a fixed distance ahead of the knight, attacks on a timer and dies when its hit
 * points run out. Update alternates two phases through toggle: the first throws rocks or drops
 * spikes or enemies, the second fires a projectile. Sword hits lower hitPoints and the HUD bar,
 * and the hit that reaches 0 spawns the level end and death effect. Following and attacking stop
 * while the knight is in its Death style.
 */
using UnityEngine;
using System.Collections;

public class TrackBoss : MonoBehaviour
{
    KnightMotion knight;
    public Vector3 distance;
    public Animation animator;
    private float offset;

    // projectiles
    public GameObject rock;
    public GameObject projectile;
    public GameObject spikeHazard;
    public GameObject levelEnd;
    public GameObject[] enemies;

    // spawn points
    public GameObject spawnPoint;
    public GameObject spawnPoint2;

    public GameObject deathEffect;

    // timer
    private float timer;
    private bool toggle = false;
    private bool altPhase = false;
    private int numDrops = 0;

    public int hitPoints;

    // Use this for initialization
    void Start()
    {
        knight = (KnightMotion)FindObjectOfType(typeof(KnightMotion));
        // The x gap is measured once here and kept for the whole fight.
        offset = transform.position.x - knight.transform.position.x;
        // The first attack comes one second after Start.
        timer = Time.time + 1.0f;
        numDrops = 0;
        toggle = false;
        Singleton<HUDManager>.Instance.SetUpBossHealth();
        Singleton<HUDManager>.Instance.UpdateBossHealth(hitPoints);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == (int)PhysicsLayer.SWORDS)
        {
            hitPoints--;
            Singleton<HUDManager>.Instance.UpdateBossHealth(hitPoints);
            if (hitPoints == 0)
            {
                // The level end appears 5 units ahead of the boss at height 1.75.
                Vector3 levelEndPos = new Vector3(transform.position.x + 5f, 1.75f, 0f);
                Instantiate(levelEnd, levelEndPos, Quaternion.identity);
                Instantiate(deathEffect, transform.position, Quaternion.identity);
                Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        // update the boss pos so it's always in front of knight
        if (knight.Style != KnightMotion.MovementStyle.Death)
            transform.position = new Vector3(knight.transform.position.x + offset, transform.position.y, transform.position.z);

        // are we ready to attack?
        if (timer < Time.time && knight.Style != KnightMotion.MovementStyle.Death)
        {
            // numDrops persists across turns of this phase: rock throws 0.75 s apart count toward
            // 3 and only the third throw switches phases, while a spike or enemy turn switches at
            // once.
            if (!toggle)
            {
                // flip a coin; heads attack by throwing rocks; tails by spawning minions
                if (UnityEngine.Random.Range(0, 2) >= 1)
                {
                    Instantiate(rock, spawnPoint.transform.position, Quaternion.identity);
                    numDrops++;
                    timer = Time.time + 0.75f;

                    // but only throw three
                    if (numDrops == 3)
                    {
                        numDrops = 0;
                        toggle = !toggle;
                        timer = Time.time + UnityEngine.Random.Range(0.75f, 2f);
                    }
                }
                else
                {
                    // Random.value above 0.7 picks spikes, about 30 percent of these turns;
                    // otherwise enemies.
                    if (UnityEngine.Random.value > 0.7f)
                        StartCoroutine(DropSpikes());
                    else
                        StartCoroutine(DropEnemies());

                    timer = Time.time + UnityEngine.Random.Range(0.5f, 3.0f);
                    toggle = !toggle;
                }
            }
            else
            {
                StartCoroutine(SpawnProjectile());
                timer = Time.time + UnityEngine.Random.Range(1.0f, 2.5f);
                toggle = !toggle;
            }
            
        }
    }

    IEnumerator SpawnProjectile()
    {
        // The projectile appears 0.35 s after the attack animation starts, with idle queued after
        // it.
        animator.Play("attack");
        animator.PlayQueued("idle");
        yield return new WaitForSeconds(0.35f);
        Instantiate(projectile, spawnPoint2.transform.position, Quaternion.identity);
    }

    IEnumerator DropSpikes()
    {
        // Random.Range with ints excludes its maximum, so 0 to 5 spikes fall 0.15 s apart, each 5
        // units ahead of where the boss is at that moment.
        int rand = UnityEngine.Random.Range(0, 6);
        for (int x = 0; x < rand; x++)
        {
            Vector3 pos = new Vector3(transform.position.x + 5f, -0.75f, 0f);
            Instantiate(spikeHazard, pos, Quaternion.identity);
            yield return new WaitForSeconds(0.15f);
        }
    }

    IEnumerator DropEnemies()
    {
        // Likewise 0 to 2 enemies, 0.5 s apart, each a random prefab from enemies.
        int rand = UnityEngine.Random.Range(0, 3);
        for (int x = 0; x < rand; x++)
        {
            Vector3 pos = new Vector3(transform.position.x + 5f, 0f, 0f);
            Instantiate(enemies[UnityEngine.Random.Range(0, enemies.Length)], pos, Quaternion.identity);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
