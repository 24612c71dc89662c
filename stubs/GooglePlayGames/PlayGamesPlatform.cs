// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi.Multiplayer). Not the
// plug-in's code: the sign-in, achievements and matchmaking service is not rebuilt. Sign-in succeeds only when
// the setting GPG_LOCAL_USER names a local user. Achievement progress and scores are kept in memory and logged.
// A real-time quick game makes a room on this machine (self plus the opponents asked for, self's id sorting
// first so that self is host, unless the setting GPG_ROOM_HOST is "opponent"); messages sent are logged;
// listener callbacks arrive on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public IRealTimeMultiplayerClient RealTime { get; } = new IRealTimeMultiplayerClient();

        public ILocalUser localUser { get; } = new LocalUser();

        /// <summary>Achievement id to progress in percent, and leaderboard id to each user's best score.</summary>
        public Dictionary<string, double> Achievements { get; } = new Dictionary<string, double>();
        public Dictionary<string, Dictionary<string, long>> Scores { get; } = new Dictionary<string, Dictionary<string, long>>();

        internal static void Log(string line) { Debug.Log("[GooglePlayGames] " + line); }

        public void Authenticate(Action<bool> callback)
        {
            ((LocalUser)localUser).SignIn(Environment.GetEnvironmentVariable("GPG_LOCAL_USER"));
            Log(localUser.authenticated ? "signed in as " + localUser.userName : "sign-in failed");
            Dispatcher.Post(() => callback?.Invoke(localUser.authenticated));
        }

        /// <summary>The steps are added to the progress so far, up to 100.</summary>
        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            // Steps are added as percent and capped at 100 here. The plug-in counts them against
            // the achievement's own step total and keeps the progress on the service.
            if (ok) Achievements[achievementId] = Math.Min(100, steps + (Achievements.TryGetValue(achievementId, out double p) ? p : 0));
            Log("achievement " + achievementId + " up " + steps + (ok ? " to " + Achievements[achievementId] : " refused: not signed in"));
            Dispatcher.Post(() => callback?.Invoke(ok));
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                if (!Scores.TryGetValue(board, out Dictionary<string, long> best)) Scores[board] = best = new Dictionary<string, long>();
                best[localUser.id] = Math.Max(score, best.TryGetValue(localUser.id, out long s) ? s : long.MinValue);
            }
            Log("leaderboard " + board + " score " + score + (ok ? "" : " refused: not signed in"));
            Dispatcher.Post(() => callback?.Invoke(ok));
        }

        /// <summary>Each user's best score on the board, ranked from 1, the highest first.</summary>
        public void LoadScores(string board, Action<IScore[]> callback)
        {
            Dictionary<string, long> best = Scores.TryGetValue(board, out Dictionary<string, long> b) ? b : new Dictionary<string, long>();
            // Ranks are computed from the bests in memory, so equal scores share a rank: 50, 50
            // and 30 give 1, 1 and 3. The plug-in loads the ranks from the service.
            IScore[] scores = best.Select(user => (IScore)new Score(user.Key, 1 + best.Values.Count(value => value > user.Value))).ToArray();
            Dispatcher.Post(() => callback(scores));
        }

        /// <summary>
        /// Both boards only log here; the plug-in opens its own achievement and leaderboard
        /// screens.
        /// </summary>
        public void ShowAchievementsUI() { Log("achievements board opened"); }

        public void ShowLeaderboardUI() { Log("leaderboard opened"); }

        /// <summary>The user's name is its id here.</summary>
        class LocalUser : ILocalUser
        {
            public string id { get { return userName; } }
            public string userName { get; private set; } = "";
            public bool authenticated { get; private set; }

            public void SignIn(string name)
            {
                authenticated = !string.IsNullOrEmpty(name);
                userName = authenticated ? name : "";
            }
        }

        class Score : IScore
        {
            public Score(string userID, int rank) { this.userID = userID; this.rank = rank; }

            public string userID { get; }
            public int rank { get; }
        }
    }

    /// <summary>Runs the posted callbacks from the engine's frame loop, on the next frame.</summary>
    class Dispatcher : MonoBehaviour
    {
        static Dispatcher current;
        readonly List<Action> queue = new List<Action>();

        public static void Post(Action action)
        {
            if (current == null) current = new GameObject("GooglePlayGames").AddComponent<Dispatcher>();
            current.queue.Add(action);
        }

        void Update()
        {
            Action[] due = queue.ToArray();
            queue.Clear();
            foreach (Action action in due) action();
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant : IComparable<Participant>
    {
        public Participant(string id, string displayName) { ParticipantId = id; DisplayName = displayName; }

        public string ParticipantId { get; }
        public string DisplayName { get; }
        public bool IsConnectedToRoom { get; internal set; } = true;

        public int CompareTo(Participant other) { return string.CompareOrdinal(ParticipantId, other.ParticipantId); }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public class IRealTimeMultiplayerClient
    {
        readonly List<Participant> room = new List<Participant>();
        RealTimeMultiplayerListener listener;

        /// <summary>The messages sent, in order, as "to: text".</summary>
        public List<string> Sent { get; } = new List<string>();

        public List<Participant> GetConnectedParticipants() { return room.ToList(); }

        public Participant GetSelf() { return room.FirstOrDefault(); }

        public bool IsRoomConnected() { return room.Count > 1; }

        /// <summary>
        /// minOpponents is ignored here and the room always fills to maxOpponents with made-up
        /// opponents, where the plug-in matches real players.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            this.listener = listener;
            room.Clear();
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
            {
                PlayGamesPlatform.Log("quick game refused: not signed in");
                Dispatcher.Post(() => listener.OnRoomConnected(false));
                return;
            }
            bool opponentHosts = Environment.GetEnvironmentVariable("GPG_ROOM_HOST") == "opponent";
            room.Add(new Participant(opponentHosts ? "p9_self" : "p0_self", PlayGamesPlatform.Instance.localUser.userName));
            for (int i = 1; i <= maxOpponents; i++) room.Add(new Participant("p" + i + "_opponent", "Opponent " + i));
            PlayGamesPlatform.Log("quick game, variant " + variant + ", room of " + room.Count);
            Dispatcher.Post(() =>
            {
                listener.OnRoomSetupProgress(100f);
                listener.OnPeersConnected(room.Skip(1).Select(p => p.ParticipantId).ToArray());
                listener.OnRoomConnected(true);
            });
        }

        /// <summary>
        /// No invitation screen is shown here; this makes the same quick game as CreateQuickGame.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener)
        {
            CreateQuickGame(minOpponents, maxOppponents, variant, listener);
        }

        /// <summary>
        /// Only logs; the plug-in shows its waiting-room screen.
        /// </summary>
        public void ShowWaitingRoomUI() { PlayGamesPlatform.Log("waiting room shown"); }

        public void LeaveRoom()
        {
            if (room.Count == 0) return;
            room.Clear();
            PlayGamesPlatform.Log("left the room");
            RealTimeMultiplayerListener left = listener;
            Dispatcher.Post(() => left?.OnLeftRoom());
        }

        public void SendMessageToAll(bool reliable, byte[] data) { Send("all", data); }

        /// <summary>
        /// The reliable flag is ignored and no participant receives anything; messages are only
        /// recorded in Sent and logged.
        /// </summary>
        public void SendMessage(bool reliable, string participantId, byte[] data) { Send(participantId, data); }

        void Send(string to, byte[] data)
        {
            string line = to + ": " + Encoding.UTF8.GetString(data);
            Sent.Add(line);
            PlayGamesPlatform.Log("sent to " + line);
        }
    }
}
