/*
 * Runs a networked team match in which the server keeps per-team player counts and scores in
 * synced lists that clients mirror into the UI through callbacks, with GetInstance returning the
 * most recently woken manager. On server start the lists are sized to the team array, then
 * recounted at the end of the frame from the players the connections own. When the local player
 * dies, DisplayDeath names the killer and a coroutine counts down to a respawn command, and Tab
 * toggles spectating instead. At game over, a logged-in player is credited gold and experience
 * through brainCloud, and the callbacks update the cached account and show the final screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
using LitJson;
using SmartLocalization;
using NorthWind;
namespace TanksMP
{
	[Serializable]
	public class Team
	{
		public string name;
		public Material material;
		public Transform spawn;
	}

	public class GameManager : NetworkBehaviour 
	{
		private static GameManager instance; //every object can find this instance because it's static

		/// <summary>
		/// Both lists hold one entry per team, indexed by team index, and are synced from server to
		/// clients.
		/// </summary>
		public SyncListInt size = new SyncListInt();
		public SyncListInt score = new SyncListInt();

		[HideInInspector]
		public Player localPlayer;
		[HideInInspector]
		public bool isDead = false;

		[SyncVar]
		public int maxScore = 30; //victory condition (one team reaches maxScore)
		[SyncVar]
		public int respawnTime = 5; //seconds until respawn

		public UIGame ui; 

		public Team[] teams; //every one of those teams can function like a player team

		public int BotsPerTeam = 3; //same amount of bots for every team

		public bool spectateAll;

		void Awake()
		{
			instance = this; //this allows the static modifier to work
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				spectateAll = !spectateAll;

				// Leaving spectate mode closes the death screen and requests a respawn at once,
				// with no countdown.
				if (!spectateAll)
				{
					GameManager.GetInstance().ui.DisableDeath();
					GameManager.GetInstance().localPlayer.CmdRespawn();
					GameManager.GetInstance().isDead = false;
				} 
			}
		}

		public static GameManager GetInstance()
		{
			return instance;
		}

		public static bool isMaster()
		{
			return GameManager.GetInstance().isServer;
		}

		void Start()
		{
			if (!isServer) return;

			// Only the server reads the scene settings; the SyncVar attribute carries both values
			// to clients.
			respawnTime = GameObject.FindObjectOfType<gameSettingManager>().respawnTime;
			maxScore = GameObject.FindObjectOfType<gameSettingManager>().maxScore;
		}

        public override void OnStartServer()
        {
            // Lists that already hold one entry per team are left alone, so existing sizes and
            // scores are kept.
            if (size.Count != teams.Length)
            {

                for (int i = 0; i < teams.Length; i++)
                {
                    size.Add(0);
                    score.Add(0);
                    score[i] = 0;
                    ui.OnTeamScoreChanged(0, i);
                }
            }
            StartCoroutine(OnHostMigration());
        }
        IEnumerator OnHostMigration()
		{
			// The count runs at the end of the frame rather than inside OnStartServer.
			yield return new WaitForEndOfFrame();

			int[] s = new int[teams.Length];

			foreach (NetworkConnection c in NetworkServer.connections)
			{
				foreach(NetworkInstanceId id in c.clientOwnedObjects)
				{
					GameObject ob = NetworkServer.FindLocalObject(id);
				
					if (ob == null) continue;

					Player p = ob.GetComponent<Player>();
				
					if (p == null) continue;

					// Each owned object carrying a Player adds one to its team, so teamIndex must
					// be a valid index into teams.
					s[p.teamIndex]++;
				}
			}

			for (int i = 0; i < s.Length; i++)
			{
				// Only entries that differ are written, and the UI is told about each changed
				// team.
				if (size[i] != s[i])
				{
					size[i] = s[i];
					ui.OnTeamSizeChanged(0, i);
				}
			}
		}
		
		public override void OnStartClient()
		{
            // A client joining a match that has already ended quits before any UI callbacks are
            // attached.
            if (IsGameOver())
            {
                ui.Quit();
                print("Quit");
                DialogManager.GetInstance().ShowHint("Disconnected", SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.disconnected"), 4);
                return;
            }
            this.size.Callback = ui.OnTeamSizeChanged;
			this.score.Callback = ui.OnTeamScoreChanged;

            //assign size to the ui
			for (int i = 0; i < teams.Length; i++)
			{
				// The UI is filled once with the current values, because the callbacks react only
				// to later changes.
				ui.OnTeamSizeChanged(0, i);
			}
			for (int i = 0; i < teams.Length; i++)
			{
				ui.OnTeamScoreChanged(0, i);
			}
		}

		/// <summary>
		/// Returns the team with the fewest players, and ties go to the lowest index; for example,
		/// sizes {2,1,1} start with fill 2, drop to team 1, and team 2's 1 is not lower, so the
		/// result is 1.
		/// </summary>
		public int GetTeamFill()
		{
			int index = 0;
			int fill = size[0];

			for (int i = 0; i < teams.Length; i++)
			{
				if (size[i] < fill)
				{
					fill = size[i];
					index = i;
				}
			}

			return index;
		}

		/// <summary>
		/// Without a box collider the spawn's own position is used; with one, x and z are drawn
		/// inside its bounds at the collider's height.
		/// </summary>
		public Vector3 GetSpawnPosition(int teamIndex)
		{
			Vector3 pos = teams[teamIndex].spawn.position;

			BoxCollider cld = teams[teamIndex].spawn.GetComponent<BoxCollider>();

			if (cld != null)
			{
				pos.y = cld.transform.position.y;
				// Up to 10 draws are made, and the last draw is returned even if it fails the
				// bounds check.
				int retry = 10;

				do
				{
					pos.x = UnityEngine.Random.Range(cld.bounds.min.x, cld.bounds.max.x);
					pos.z = UnityEngine.Random.Range(cld.bounds.min.z, cld.bounds.max.z);
					retry--;
				}
				while (!cld.bounds.Contains(pos) && retry > 0);
			}

			return pos;
		}

		public bool IsGameOver()
		{
			bool over = false;

			for (int i = 0; i < teams.Length; i++)
			{
				// The game is over as soon as any single team's score reaches maxScore.
				if (score[i] >= maxScore)
				{
					over = true;
					break;
				}
			}

			return over;
		}

		public void DisplayDeath(bool skipAd = false)
		{
			isDead = true;
			GameObject obj = localPlayer.killedBy;

			// With no recorded killer, or while spectating, only isDead is set and no countdown
			// starts.
			if (obj == null || spectateAll) return;

			// Killers tagged Player are read as humans, and any other killer is read through its
			// AIPlayer component.
			if (obj.tag == "Player")
			{
				Player p = localPlayer.killedBy.GetComponent<Player>();
				ui.SetDeathText(p.myName, teams[p.teamIndex]);
			}
			else
			{
				AIPlayer p = localPlayer.killedBy.GetComponent<AIPlayer>();
				ui.SetDeathText(p.Name, teams[p.TeamIndex]);
			}

			if (!spectateAll) StartCoroutine(SpawnRoutine());
		}

		IEnumerator SpawnRoutine()
		{
			// The remaining seconds are sent to the UI every frame until the deadline passes, and
			// then the respawn is requested.
			float targetTime = Time.time + respawnTime;

			while (targetTime - Time.time > 0)
			{
				ui.SetSpawnDelay(targetTime - Time.time);
				yield return null;
			}

			ui.DisableDeath();
			localPlayer.CmdRespawn();
			isDead = false;
		}

		public void DisplayGameOver(int teamIndex)
		{
			localPlayer.enabled = false;
			localPlayer.camFollow.HideMask(true);

			ui.SetGameOverText(teams[teamIndex]);

            // Only a player with a stored name gets rewards. For example, 2 player kills and 4 bot
            // kills give 50+40+20=110 gold and 150+100+40=290 XP.
            if (accountManager.logged_player.player_name != null)
            {
                // goldgained
                int goldGain = 50 + (localPlayer.playerKills * 20) + (localPlayer.botKills * 5);
                // The request body is built by putting the gold amount in place of the
                // placeholder.
                string data = "{ \"amount\": NEW_VAL }";
                data = data.Replace("NEW_VAL", goldGain.ToString());

                // XPgained
                int xpGain = 150 + (localPlayer.playerKills * 50) + (localPlayer.botKills * 10);

                /// ADD GOLD
                BrainCloudWrapper.GetBC().ScriptService.RunScript("AddGold", data, OnGoldSuccess);

                /// ADD XP
                BrainCloudWrapper.GetBC().PlayerStatisticsService.IncrementExperiencePoints(xpGain, Increment_Succes, Increment_Fail);

                // The load dialog stays up until an XP callback shows the game-over screen.
                DialogManager.GetInstance().ShowLoad("Round ended", SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.roundEnded"));
            }
            else
            {
                StartCoroutine(DisplayGameOver());
            }
		}

        private void OnGoldSuccess(string jsonResponse, object cbObject)
        {
            JsonData jd = JsonMapper.ToObject(jsonResponse);

            // Cached gold changes only when the script reports success, and the balance is read
            // from the nested currency map.
            if (jd["data"]["success"].ToString() == "True")
            {
                accountManager.logged_player.player_gold = int.Parse(jd["data"]["response"]["data"]["currencyMap"]["gold"]["balance"].ToString());
            }
        }

		public void DoubleXP()
		{
            // Grants the round's XP a second time, using the same formula from the current kill
            // counts.
            int xpGain = 150 + (localPlayer.playerKills * 50) + (localPlayer.botKills * 10);

            BrainCloudWrapper.GetBC().PlayerStatisticsService.IncrementExperiencePoints(xpGain, IncrementBonus_Succes, Increment_Fail);

            DialogManager.GetInstance().ShowLoad("Double XP", SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.doubleXP"));
		}

        void Increment_Fail(int status, int reasonCode, string jsonError, object cbObject)
        {

            // An XP failure still shows the game-over screen, along with an error dialog.
            StartCoroutine(DisplayGameOver());

            DialogManager.GetInstance().ShowDialog("Error", SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.ErrorXP"));

        }

        void IncrementBonus_Succes(string jsonResponse, object cbObject)
        {
            JsonData jd = JsonMapper.ToObject(jsonResponse);
            JsonData stateData = jd["data"];
            int xpGain = 150 + (localPlayer.playerKills * 50) + (localPlayer.botKills * 10);
            DialogManager.GetInstance().ShowHint("Thanks!", xpGain + SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.BonusXPE"), 3);

            // The server's reply supplies the new level and XP totals, which replace the cached
            // values.
            accountManager.logged_player.m_playerLevel = int.Parse(stateData["experienceLevel"].ToString());
            accountManager.logged_player.m_playerXP = int.Parse(stateData["experiencePoints"].ToString());
        }


        void Increment_Succes(string jsonResponse, object cbObject)
        {
            JsonData jd = JsonMapper.ToObject(jsonResponse);
            JsonData stateData = jd["data"];

            StartCoroutine(DisplayGameOver());

            // The same formula used for the request is recomputed for the hint text.
            int xpGain = 150 + (localPlayer.playerKills * 50) + (localPlayer.botKills * 10);
            DialogManager.GetInstance().ShowHint("Great Game!", xpGain + SmartLocalization.LanguageManager.Instance.GetTextValue("GameManager.XPE"), 3);

            accountManager.logged_player.m_playerLevel = int.Parse(stateData["experienceLevel"].ToString());
            accountManager.logged_player.m_playerXP = int.Parse(stateData["experiencePoints"].ToString());
        }

		IEnumerator DisplayGameOver()
		{
			// Shows the game-over UI; the coroutine then waits five seconds and ends.
			ui.ShowGameOver();
			
			yield return new WaitForSeconds (5f);
		}

        void OnDestroy()
        {
        }
	}

}
