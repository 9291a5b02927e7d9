/*
 * Holds one player's profile, level tables and purchased item names; Clear resets them all for
 * reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorthWind
{
    public class PlayerData
    {
        public string player_name;
		public int	  player_tank;
		public int	  player_gold;
		public int	  tank_tex;

		public string[] m_playerLevelTitles;
		public string[] m_playerLevelExp;
		public Sprite[] m_playerLevelIcons;
		public int		m_playerLevel;
		public int		m_playerXP;

		public List<string> boughtItems = new List<string>();

		public PlayerData() {}

		private void Awake()
		{
			m_playerLevelIcons = accountManager.GetInstance().m_playerLevelIcons;
		}

		public void Clear()
        {
            player_name = null;
			player_tank = 0;
			player_gold = 0;
			tank_tex = 0;

			// After Clear these arrays are null, so code reading them must check before indexing.
			m_playerLevelTitles = null;
			m_playerLevelExp = null;
			m_playerLevelIcons = null;
			m_playerLevel = 0;
			m_playerXP = 0;
			// Empties the existing list in place, so any code holding this list reference sees it
			// empty too.
			boughtItems.Clear ();
		}

	}	
}
