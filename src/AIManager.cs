/*
 * Keeps the server's roster of bots, human players and a shared target list that holds both. On
 * Start it records itself as the static instance. Only on the server does it then read the
 * bots-per-team count from the settings manager and spawn that many bots for each of four teams.
 * Adding a player also tells every existing bot about it after a short delay. Removing a player
 * takes it out of both lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

public class AIManager : NetworkBehaviour
{
	private static AIManager am;

	public int BotsPerTeam = 3;
	public GameObject BotPrefab;

	public List<GameObject> Player = new List<GameObject>();
	public List<GameObject> Bots = new List<GameObject>();

	public List<GameObject> targetList = new List<GameObject>();

	public GameObject[] waypointList;
	public bool autoSpawnBots;

	// Use this for initialization
	void Start ()
	{
        am = this;
        if (!isServer)
            return;
        BotsPerTeam = FindObjectOfType<NorthWind.gameSettingManager>().BotsPerTeam;
		SpawnBots(BotsPerTeam);
	}

	public void SpawnBots(int perteam)
	{
		if (!isServer || !autoSpawnBots)
			return;

		// Teams are indexed 0 to 3, so with perteam at 3 this spawns 12 bots.
		for (int t = 0; t < 4; ++t)
		{
			for (int i = 0; i < perteam; ++i)
			{
				// The integer Range excludes its maximum, so names run from [Bot]Player1000 to
				// [Bot]Player9998, and two bots can get the same name.
				SpawnBot("[Bot]Player" + UnityEngine.Random.Range(1000, 9999), t);
			}
		}
	}

	public static AIManager GetInstance()
	{
		return am;
	}

	public void SpawnBot(string name, int teami)
	{
		// For team 2 this looks up the scene object named "BotSpawn2". If that object is missing,
		// Find returns null and the transform access throws.
		GameObject gObj = Instantiate(BotPrefab, GameObject.Find("BotSpawn"+teami).transform.position, Quaternion.identity);
		gObj.GetComponent<AIPlayer>().Name = name;
		gObj.GetComponent<AIPlayer>().TeamIndex = teami;
			
		NetworkServer.Spawn(gObj);

		Bots.Add(gObj);
		targetList.Add(gObj);
	}

    [ClientRpc]
    public void RpcDestroyAllBots()
    {
        foreach (GameObject item in Bots)
		{
            Destroy(item.gameObject);
            targetList.Remove(item);
        }
        Bots.Clear();

    }

	public void AddPlayer(GameObject playerObj)
	{
		Player.Add(playerObj);
		targetList.Add(playerObj);
        StartCoroutine("RunAddPlayer");
    }

    IEnumerator RunAddPlayer()
    {
        // The 0.2 second wait runs before the bots are notified with NewPlayer.
        yield return new WaitForSeconds(0.2f);
		foreach (GameObject item in Bots)
		{
            item.GetComponent<AIPlayer>().NewPlayer();
        }
    }

    public void RemovePlayer(GameObject playerObj)
	{
		Player.Remove(playerObj);
		targetList.Remove(playerObj);

		// Drops player entries whose GameObjects have been destroyed, because Unity's overloaded
		// equality treats those as null.
		Player = Player.Where(item => item != null).ToList<GameObject>();

    }
}
