// Stand-in for the engine's matchmaker (UnityEngine.Networking.Match, .Types). The match list is a
// file under Application.persistentDataPath, so every copy of the program on this machine sees it;
// answers come one frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public NetworkID networkId;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public string name;
        public int maxSize;
        public int currentSize;
        internal int hostProcess;
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        readonly List<Action> answers = new List<Action>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "matches.txt"); } }

        // a line a match: id, name, players, size and the host's process; a match whose host has
        // ended is gone
        static List<MatchInfoSnapshot> Read()
        {
            if (!File.Exists(FilePath)) return new List<MatchInfoSnapshot>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Select(f => new MatchInfoSnapshot
            {
                networkId = (NetworkID)ulong.Parse(f[0]), name = f[1], currentSize = int.Parse(f[2]), maxSize = int.Parse(f[3]), hostProcess = int.Parse(f[4])
            }).Where(m => Running(m.hostProcess)).ToList();
        }

        static bool Running(int process)
        {
            try { return !System.Diagnostics.Process.GetProcessById(process).HasExited; }
            catch (ArgumentException) { return false; }
        }

        static void Write(List<MatchInfoSnapshot> matches)
        {
            File.WriteAllLines(FilePath, matches.Select(m => (ulong)m.networkId + "\t" + m.name + "\t" + m.currentSize + "\t" + m.maxSize + "\t" + m.hostProcess));
        }

        void Answer(Action answer) { answers.Add(answer); }

        void Update()
        {
            foreach (Action a in answers.ToList()) { answers.Remove(a); a(); }
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> matches;
            try { matches = Read().Where(m => m.name.Contains(matchNameFilter)).Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList(); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Answer(() => callback(false, "The match list cannot be read", null));
                return;
            }
            Answer(() => callback(true, "", matches));
        }

        /// <summary>
        /// matchAdvertise and matchPassword are ignored here, so every match is listed and can be
        /// joined without its password; the engine's matchmaker hides a match created with
        /// matchAdvertise false and checks the password on joining.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            var match = new MatchInfoSnapshot { networkId = (NetworkID)(ulong)Random.Range(1, int.MaxValue), name = matchName, currentSize = 1, maxSize = (int)matchSize, hostProcess = Environment.ProcessId };
            Write(Read().Append(match).ToList());
            Answer(() => callback(true, "", new MatchInfo { networkId = match.networkId }));
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchInfoSnapshot match = Read().FirstOrDefault(m => m.networkId == netId);
            if (match == null || match.currentSize >= match.maxSize) Answer(() => callback(false, "The match is gone or full", null));
            else Answer(() => callback(true, "", new MatchInfo { networkId = netId }));
        }

        public void DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            Write(Read().Where(m => m.networkId != netId).ToList());
            if (callback != null) Answer(() => callback(true, ""));
        }
    }
}
