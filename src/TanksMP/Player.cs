using UnityEngine;
using UnityEngine.Networking;

namespace TanksMP
{
	/// <summary>
	///     A networked tank: the stats that the garage shows, its name and team, and what the match
	///     counts on it.
	/// </summary>
	public class Player : NetworkBehaviour
	{
		public int health = 10;
		public float moveSpeed = 8f;
		public float fireRate = 0.75f;

		[SyncVar]
		public string myName;
		[SyncVar]
		public int teamIndex;
		[SyncVar]
		public int tankTexture;
		[SyncVar]
		public int rank;

		[HideInInspector]
		public GameObject killedBy;
		[HideInInspector]
		public FollowTarget camFollow;

		public int playerKills;
		public int botKills;

		public override void OnStartLocalPlayer()
		{
			GameManager.GetInstance().localPlayer = this;
			camFollow = FindObjectOfType<FollowTarget>();
			camFollow.target = transform;
		}

		[Command]
		public void CmdRespawn()
		{
			transform.position = GameManager.GetInstance().GetSpawnPosition(teamIndex);
		}
	}
}
