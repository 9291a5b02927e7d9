using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using TanksMP;

/// <summary>
/// A bot: on each new player it heads for the nearest target of another team.
/// </summary>
public class AIPlayer : NetworkBehaviour
{
	[SyncVar]
	public string Name;
	[SyncVar]
	public int TeamIndex;

	public GameObject target;

	public void NewPlayer()
	{
		target = null;
		float nearest = float.MaxValue;

		foreach (GameObject item in AIManager.GetInstance().targetList)
		{
			if (item == null) continue;

			Player p = item.GetComponent<Player>();
			int team = p != null ? p.teamIndex : item.GetComponent<AIPlayer>().TeamIndex;
			float distance = Vector3.Distance(transform.position, item.transform.position);

			if (team != TeamIndex && distance < nearest)
			{
				nearest = distance;
				target = item;
			}
		}

		if (target != null) GetComponent<NavMeshAgent>().destination = target.transform.position;
	}
}
