// Stands in for the Voxel Busters Native Plugins' game services (NPBinding, GameServices,
// LocalUser, Achievement, AchievementDescription). Sign-in signs in a local player; achievement
// progress and best scores are kept in game-services.json under Application.persistentDataPath
// and logged; the achievements and leaderboard screens log that they opened and report closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope { ALL_TIME }

    public delegate void ReportProgressCompletion(bool _success, string _error);
    public delegate void ReportScoreCompletion(bool _success, string _error);

    public static class NPBinding
    {
        public static CloudServices CloudServices { get; } = new CloudServices();
        public static GameServices GameServices { get; } = new GameServices();
    }

    public class LocalUser
    {
        public delegate void AuthenticationCompletion(bool _success, string _error);
        public delegate void SignOutCompletion(bool _success, string _error);

        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Sign-in always succeeds here, on the next frame, whereas the plugin's sign-in can fail
        /// and then passes an error to the callback.
        /// </summary>
        public void Authenticate(AuthenticationCompletion _onCompletion) => NPFrames.Later(() => {
            IsAuthenticated = true;
            Debug.Log("[GameServices] signed in: local player");
            _onCompletion(true, null);
        });

        public void SignOut(SignOutCompletion _onCompletion) => NPFrames.Later(() => {
            IsAuthenticated = false;
            Debug.Log("[GameServices] signed out");
            _onCompletion(true, null);
        });
    }

    public class Achievement
    {
        public delegate void LoadAchievementsCompletion(Achievement[] _achievements, string _error);

        public string GlobalIdentifier { get; }
        public double PercentageCompleted { get; }
        public bool Completed => PercentageCompleted >= 100;

        internal Achievement(string _id, double _percentage) { GlobalIdentifier = _id; PercentageCompleted = _percentage; }
    }

    public class AchievementDescription
    {
        public delegate void LoadAchievementDescriptionsCompletion(AchievementDescription[] _descriptions, string _error);

        public string GlobalIdentifier { get; }

        internal AchievementDescription(string _id) { GlobalIdentifier = _id; }
    }

    public class GameServices
    {
        public delegate void GameServiceViewClosed(string _error);

        const string NOT_SIGNED_IN = "The local user is not signed in.";

        class Record
        {
            public Dictionary<string, double> Achievements { get; set; } = new Dictionary<string, double>();
            public Dictionary<string, long> Scores { get; set; } = new Dictionary<string, long>();
        }

        public LocalUser LocalUser { get; } = new LocalUser();

        static string FilePath => Path.Combine(Application.persistentDataPath, "game-services.json");

        /// <summary>
        /// IsAvailable always answers true in this stub, whereas the plugin reports whether the
        /// platform's game service can be used on the device.
        /// </summary>
        public bool IsAvailable() => true;

        /// <summary>Every achievement here is a one-step achievement.</summary>
        public int GetNoOfStepsForCompletingAchievement(string _id) => 1;

        public void ReportProgressWithGlobalID(string _id, double _progress, ReportProgressCompletion _onCompletion) => Report(() => {
            Record record = Read();
            record.Achievements[_id] = Math.Max(_progress, record.Achievements.GetValueOrDefault(_id));
            Write(record);
            Debug.Log("[GameServices] achievement " + _id + ": " + record.Achievements[_id] + "%");
        }, (s, e) => _onCompletion(s, e));

        public void ReportScoreWithGlobalID(string _id, long _score, ReportScoreCompletion _onCompletion) => Report(() => {
            Record record = Read();
            record.Scores[_id] = Math.Max(_score, record.Scores.GetValueOrDefault(_id));
            Write(record);
            Debug.Log("[GameServices] score " + _score + " on " + _id + ", best " + record.Scores[_id]);
        }, (s, e) => _onCompletion(s, e));

        public void ShowAchievementsUI(GameServiceViewClosed _onCompletion) => ShowView("achievements", _onCompletion);

        public void ShowLeaderboardUIWithGlobalID(string _id, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion) => ShowView("leaderboard " + _id + " (" + _timeScope + ")", _onCompletion);

        public void LoadAchievements(Achievement.LoadAchievementsCompletion _onCompletion) => NPFrames.Later(() => {
            if (!LocalUser.IsAuthenticated)
            {
                _onCompletion(null, NOT_SIGNED_IN);
                return;
            }
            _onCompletion(Read().Achievements.Select(a => new Achievement(a.Key, a.Value)).ToArray(), null);
        });

        /// <summary>
        /// Descriptions come only from achievements that already have saved progress, whereas the
        /// plugin loads every achievement set up for the game.
        /// </summary>
        public void LoadAchievementDescriptions(AchievementDescription.LoadAchievementDescriptionsCompletion _onCompletion) => NPFrames.Later(() => {
            _onCompletion(Read().Achievements.Keys.Select(id => new AchievementDescription(id)).ToArray(), null);
        });

        void Report(Action _keep, Action<bool, string> _onCompletion) => NPFrames.Later(() => {
            if (!LocalUser.IsAuthenticated)
            {
                _onCompletion(false, NOT_SIGNED_IN);
                return;
            }
            _keep();
            _onCompletion(true, null);
        });

        /// <summary>
        /// This only logs that the screen opened, then reports it closed on the next frame with no
        /// error. The plugin shows the platform's own achievements or leaderboard screen and
        /// reports when the player closes it.
        /// </summary>
        static void ShowView(string _name, GameServiceViewClosed _onCompletion)
        {
            Debug.Log("[GameServices] " + _name + " screen opened");
            NPFrames.Later(() => {
                Debug.Log("[GameServices] " + _name + " screen closed");
                _onCompletion(null);
            });
        }

        static Record Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Record>(File.ReadAllText(FilePath)) : new Record();

        static void Write(Record _record) => File.WriteAllText(FilePath, JsonSerializer.Serialize(_record));
    }

    /// <summary>Runs a plugin answer on the next frame, as the native plugin answers asynchronously.</summary>
    static class NPFrames
    {
        internal static void Later(Action _answer) => LaterFrames.Run("NativePlugins", _answer);
    }
}
