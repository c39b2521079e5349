/*
 * A field object that absorbs player bullets and loses their damage from maxHp, except at -1,
 * which makes it indestructible. Changing spawnCount after Awake creates that many copies of
 * prefab_spawn in the round's space. When destroyed outside a bullet clear it leaves prefab_death
 * at its position and z rotation.
 */
using UnityEngine;
public class AISTGEng_Object : MonoBehaviour
{
    public Collider2D hitPoint;
    public GameObject prefab_death;
    public GameObject prefab_spawn;
    public int maxHp;
    public int spawnCount;

    private int prevSpawn;

    public void Spawn()
    {
        if (prefab_spawn != null) 
            for (int a = 0; a < spawnCount; a++)
                Instantiate(prefab_spawn, AISTGEng.globalAISTGEng.space);
    }

    private void Awake()
    {
        // Recording the starting value means only later changes trigger Spawn.
        prevSpawn = spawnCount;
    }

    private void Update()
    {
        if (prevSpawn != spawnCount) {
            prevSpawn = spawnCount;
            Spawn();
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "bullet_player") {
            collision.gameObject.GetComponent<AISTGEng_Bullet>().Exit();
            if (maxHp != -1) {
                maxHp -= collision.gameObject.GetComponent<AISTGEng_Bullet>().damage;
                if (maxHp <= 0)
                    Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        if (!AISTGEng.globalAISTGEng.bulletCleaner.bulletClear && prefab_death != null) {
            Transform t = Instantiate(prefab_death, AISTGEng.globalAISTGEng.space).transform;
            t.position = gameObject.transform.position;
            t.Rotate(0, 0, gameObject.transform.localEulerAngles.z);
        }
    }
}
