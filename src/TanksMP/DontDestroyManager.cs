using UnityEngine;

namespace TanksMP
{
	/// <summary>
	/// The first instance survives scene loads; any later copy destroys its whole game object.
	/// </summary>
	public class DontDestroyManager : MonoBehaviour
	{
		private static DontDestroyManager instance; //to make sure you only have one instance of this object

		void Awake()
		{
			if (instance == null) 
			{
				//If I am the first instance, make me the Singleton
				instance = this;
				DontDestroyOnLoad(gameObject);
			} 
			else 
			{
				// If a Singleton already exists and another object of this type is found,
				// destroy this object
				if (instance != this)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
