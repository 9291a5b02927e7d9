/*
 * Handles matchmaking and player spawning. StartMatch asks the matchmaker for a match list, and
 * OnMatchList joins the first match with a free slot or otherwise creates one. When the client
 * connects, it sends a JoinMessage built from the logged-in account. The server reads that
 * message, picks a team with GetTeamFill, spawns spawnPrefabs[prefabId] there and counts the
 * player in GameManager.size and AIManager. On server disconnect, each owned object is taken back
 * off those counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using NorthWind;

namespace TanksMP
{
	/// <summary>
	///     Quick match through the matchmaker, and the players: the local client sends its JoinMessage,
	///     the server spawns the chosen tank on the least filled team.
	/// </summary>
	public class NetworkManagerCustom : NetworkManager
	{
		public static NetworkManagerCustom GetInstance()
		{
			// The cast only works when the scene's NetworkManager is this class, as in
			// Scenes.Login.
			return (NetworkManagerCustom)singleton;
		}

		// joins the first listed match with room, else creates one and hosts it
		public static void StartMatch()
		{
			// Asks for the first page of up to 20 matches, with no name filter and private matches
			// left out.
			singleton.matchMaker.ListMatches(0, 20, string.Empty, true, 0, 0, OnMatchList);
		}

		static void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
		{
			if (success)
			{
				foreach (MatchInfoSnapshot match in matches)
				{
					if (match.currentSize < match.maxSize)
					{
						singleton.matchMaker.JoinMatch(match.networkId, string.Empty, string.Empty, string.Empty, 0, 0, singleton.OnMatchJoined);
						return;
					}
				}
			}

			// Reached when listing failed, the list was empty or every match was full.
			// Random.Range with ints excludes its maximum, so room numbers run from 1000 to 9998.
			singleton.matchMaker.CreateMatch("Room " + Random.Range(1000, 9999), singleton.matchSize, true, string.Empty, string.Empty, string.Empty, 0, 0, singleton.OnMatchCreate);
		}

		public override void OnClientConnect(NetworkConnection conn)
		{
			DialogManager.GetInstance().Hide();
			JoinMessage message = new JoinMessage();
			// The tank number becomes the server's spawnPrefabs index, so it must be 0 to 2 with
			// the three prefabs from Scenes.
			message.prefabId = (short)accountManager.logged_player.player_tank;
			message.playerName = accountManager.logged_player.player_name;
			message.tank_texture_id = accountManager.logged_player.tank_tex;
			message.player_rank = accountManager.logged_player.m_playerLevel;

			ClientScene.AddPlayer(conn, 0, message);
		}

		public override void OnClientDisconnect(NetworkConnection conn)
		{
			DialogManager.GetInstance().Hide();
			base.OnClientDisconnect(conn);
		}

		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
		{
			JoinMessage message = new JoinMessage();
			message.Deserialize(extraMessageReader);

			GameManager gm = GameManager.GetInstance();
			// The team is chosen before the size is raised, so the next join already sees this
			// player.
			int teamIndex = gm.GetTeamFill();
			GameObject obj = Instantiate(spawnPrefabs[message.prefabId], gm.GetSpawnPosition(teamIndex), Quaternion.identity);

			Player p = obj.GetComponent<Player>();
			p.myName = message.playerName;
			p.teamIndex = teamIndex;
			p.tankTexture = message.tank_texture_id;
			p.rank = message.player_rank;

			// The size change is what the UIGame team-size callback later shows.
			gm.size[teamIndex]++;

			NetworkServer.AddPlayerForConnection(conn, obj, playerControllerId);
			AIManager.GetInstance().AddPlayer(obj);
		}

		public override void OnServerDisconnect(NetworkConnection conn)
		{
			foreach (NetworkInstanceId id in conn.clientOwnedObjects)
			{
				GameObject obj = NetworkServer.FindLocalObject(id);
				if (obj == null) continue;

				// Undoes the size increment from OnServerAddPlayer for each object the connection
				// owned, before the base class removes them.
				GameManager.GetInstance().size[obj.GetComponent<Player>().teamIndex]--;
				AIManager.GetInstance().RemovePlayer(obj);
			}

			base.OnServerDisconnect(conn);
		}
	}
}
