/*
 * Keeps one pooled powerup at this spawner's position on the server and, if respawn is set,
 * replaces it after a delay. SpawnRoutine waits, then Instantiate takes an object from the pool,
 * stamps it with this spawner's netId and spawns it on the network. Destroy despawns it and may
 * start the routine again. SetRespawn sets the time that this wait counts toward.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
namespace TanksMP
{

    /// <summary>
    ///     Spawns & respawns a networked pooled object on the server-side.
    /// </summary>
    public class ObjectSpawner : NetworkBehaviour
    {
        public GameObject prefab;
        public bool respawn;
        public int respawnTime;

        [HideInInspector]
        public GameObject obj;
        float nextSpawn;

        public override void OnStartServer()
        {
            if (obj != null && obj.activeInHierarchy)
                return;
            
            StartCoroutine(SpawnRoutine());
        }

        IEnumerator SpawnRoutine()
        {
            // With respawnTime 10 and SetRespawn called at t=100, a routine started at t=103 waits
            // 7 seconds; if nextSpawn was never set, the delay clamps to 0.
            var delay = Mathf.Clamp(nextSpawn - Time.time, 0, respawnTime);
            yield return new WaitForSeconds(delay);

            Instantiate();
        }

        [Server]
        public void Instantiate()
        {
            obj = PoolManager.Spawn(prefab, transform.position, transform.rotation);
            // The prefab must carry a Powerup component, which receives this spawner's network id.
            obj.GetComponent<Powerup>().parentId = GetComponent<NetworkIdentity>().netId;
            NetworkServer.Spawn(obj, prefab.GetComponent<NetworkIdentity>().assetId);
        }

        [Server]
        public void Destroy()
        {
            PoolManager.Despawn(obj);
            NetworkServer.UnSpawn(obj);
            obj = null;
            
            if (respawn)
            {
                StartCoroutine(SpawnRoutine());
            }
        }

        public void SetRespawn()
        {
            nextSpawn = Time.time + respawnTime;
        }
    }
}
