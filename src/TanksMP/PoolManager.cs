using System.Collections.Generic;
using UnityEngine;

namespace TanksMP
{
	/// <summary>
	///     Keeps the copies made of each prefab; an inactive copy is used again before a new one is made.
	/// </summary>
	public static class PoolManager
	{
		static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			if (!pools.ContainsKey(prefab)) pools[prefab] = new List<GameObject>();
			List<GameObject> pool = pools[prefab];
			pool.RemoveAll(item => item == null);

			GameObject obj = pool.Find(item => !item.activeSelf);
			if (obj == null)
			{
				obj = Object.Instantiate(prefab, position, rotation);
				pool.Add(obj);
				return obj;
			}

			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
			return obj;
		}

		public static void Despawn(GameObject obj)
		{
			obj.SetActive(false);
		}
	}
}
