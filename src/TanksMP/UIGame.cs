/*
 * Updates the match HUD when GameManager reports changes. The size and score callbacks get a team
 * index and read the current value from GameManager's lists, so the label arrays need an entry for
 * every team; Scenes gives four.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace TanksMP
{
	/// <summary>
	///     The match HUD: team sizes and scores, the death panel with its countdown and the game-over panel.
	/// </summary>
	public class UIGame : MonoBehaviour
	{
		public Text[] teamSize;
		public Text[] teamScore;

		public GameObject deathPanel;
		public Text deathText;
		public Text spawnDelayText;

		public GameObject gameOverMenu;
		public Text gameOverText;

		public void OnTeamSizeChanged(SyncListInt.Operation op, int index)
		{
			teamSize[index].text = GameManager.GetInstance().size[index].ToString();
		}

		public void OnTeamScoreChanged(SyncListInt.Operation op, int index)
		{
			teamScore[index].text = GameManager.GetInstance().score[index].ToString();
		}

		public void SetDeathText(string playerName, Team team)
		{
			deathPanel.SetActive(true);
			deathText.text = playerName;
			// The death text takes the killer team's material colour, as set per team in Scenes.
			deathText.color = team.material.color;
		}

		public void SetSpawnDelay(float time)
		{
			// Rounds up, so 2.1 seconds shows 3 and 0 shows 0.
			spawnDelayText.text = Mathf.CeilToInt(time).ToString();
		}

		public void DisableDeath()
		{
			deathPanel.SetActive(false);
		}

		public void SetGameOverText(Team team)
		{
			gameOverText.text = team.name;
			gameOverText.color = team.material.color;
		}

		public void ShowGameOver()
		{
			gameOverMenu.SetActive(true);
		}

		public void Quit()
		{
			// Stops hosting through the shared NetworkManager.
			NetworkManager.singleton.StopHost();
		}
	}
}
