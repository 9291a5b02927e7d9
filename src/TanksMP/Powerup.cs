using UnityEngine.Networking;

namespace TanksMP
{
	/// <summary>
	///     A pooled power-up; parentId is the netId of the ObjectSpawner that spawned it.
	/// </summary>
	public class Powerup : NetworkBehaviour
	{
		[SyncVar]
		public NetworkInstanceId parentId;
	}
}
