/// <summary>
/// Holds string identifiers under fixed names so the rest of the program can refer to leaderboards
/// and achievements by a constant instead of a literal. The class is static and has only const
/// fields, so it keeps no state and needs no setup or call order. Because each field is const, the
/// compiler copies its value into every place that reads it, so after a value is edited, any
/// assembly that reads it must be rebuilt to see the new text. Two fields carry a leaderboard_
/// prefix and the other eighty-two carry an achievement_ prefix.
/// </summary>
public static class GPGSIds {
    /// <summary>
    /// Leaderboard names end in _gained, but each field holds only an identifier: nothing here
    /// stores a score or says how a total is summed before it is reported.
    /// </summary>
    public const string leaderboard_total_stars_gained = "YOUR_LEADERBOARD_ID_TOTAL";
    public const string leaderboard_total_perfects_gained = "YOUR_LEADERBOARD_ID_PERFECTS";
    /// <summary>
    /// From here to the end, every field is an achievement identifier. The number in a name such as
    /// _25 is part of the name only, and no field records it as a threshold, so code that unlocks a
    /// tier has to keep its own count and do the comparison itself.
    /// </summary>
    public const string achievement_my_player_num_25 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_25";
    public const string achievement_hint_use_times_100 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_100";
    public const string achievement_my_player_num_5 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_5";
    public const string achievement_stars_20 = "YOUR_ACHIEVEMENT_ID_STARS_20";
    /// <summary>
    /// The open_level tiers are 2, 3, 4 and 5, but they are spread over this list (2 here, 4 two
    /// lines down, 3 and 5 much further on), so find a tier by its full name rather than by its
    /// position.
    /// </summary>
    public const string achievement_open_level_2 = "YOUR_ACHIEVEMENT_ID_OPEN_LEVEL_2";
    public const string achievement_play_games_300 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_300";
    public const string achievement_open_level_4 = "YOUR_ACHIEVEMENT_ID_OPEN_LEVEL_4";
    public const string achievement_push_times_5000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_5000";
    public const string achievement_stars_500 = "YOUR_ACHIEVEMENT_ID_STARS_500";
    public const string achievement_push_times_500 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_500";
    public const string achievement_stars_3000 = "YOUR_ACHIEVEMENT_ID_STARS_3000";
    public const string achievement_hint_use_times_20 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_20";
    public const string achievement_play_games_500 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_500";
    public const string achievement_play_games_1000 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_1000";
    public const string achievement_hint_use_times_500 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_500";
    /// <summary>
    /// Day-based tiers use the play_N_days form instead of a trailing number, and in this earlier
    /// stretch they appear as 50, 4 and 20, out of numeric order.
    /// </summary>
    public const string achievement_play_50_days = "YOUR_ACHIEVEMENT_ID_PLAY_50_DAYS";
    public const string achievement_play_4_days = "YOUR_ACHIEVEMENT_ID_PLAY_4_DAYS";
    public const string achievement_play_20_days = "YOUR_ACHIEVEMENT_ID_PLAY_20_DAYS";
    public const string achievement_my_player_num_35 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_35";
    public const string achievement_hint_use_times_5 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_5";
    public const string achievement_play_games_10 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_10";
    public const string achievement_hint_use_times_1000 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_1000";
    public const string achievement_stars_300 = "YOUR_ACHIEVEMENT_ID_STARS_300";
    public const string achievement_hint_use_times_30 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_30";
    public const string achievement_hint_use_times_300 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_300";
    public const string achievement_stars_1000 = "YOUR_ACHIEVEMENT_ID_STARS_1000";
    public const string achievement_play_7_days = "YOUR_ACHIEVEMENT_ID_PLAY_7_DAYS";
    public const string achievement_open_level_3 = "YOUR_ACHIEVEMENT_ID_OPEN_LEVEL_3";
    public const string achievement_play_100_days = "YOUR_ACHIEVEMENT_ID_PLAY_100_DAYS";
    public const string achievement_open_level_5 = "YOUR_ACHIEVEMENT_ID_OPEN_LEVEL_5";
    public const string achievement_play_games_50 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_50";
    public const string achievement_hint_use_times_50 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_50";
    public const string achievement_push_times_200 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_200";
    public const string achievement_my_player_num_15 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_15";
    public const string achievement_push_times_30000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_30000";
    public const string achievement_my_player_num_45 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_45";
    public const string achievement_play_2_days = "YOUR_ACHIEVEMENT_ID_PLAY_2_DAYS";
    public const string achievement_stars_10 = "YOUR_ACHIEVEMENT_ID_STARS_10";
    public const string achievement_play_games_20 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_20";
    public const string achievement_my_player_num_10 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_10";
    public const string achievement_push_times_50000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_50000";
    public const string achievement_hint_use_times_200 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_200";
    public const string achievement_push_times_1000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_1000";
    public const string achievement_stars_100 = "YOUR_ACHIEVEMENT_ID_STARS_100";
    public const string achievement_push_times_100 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_100";
    public const string achievement_stars_50 = "YOUR_ACHIEVEMENT_ID_STARS_50";
    public const string achievement_play_games_3000 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_3000";
    public const string achievement_play_games_100 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_100";
    public const string achievement_push_times_10000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_10000";
    public const string achievement_hint_use_times_10 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_10";
    /// <summary>
    /// From play_games_5000 onward, the fields come in blocks sorted in ascending order:
    /// play_games, then stars, days, hint uses, player counts, pushes and perfects.
    /// </summary>
    public const string achievement_play_games_5000 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_5000";
    public const string achievement_play_games_7500 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_7500";
    public const string achievement_play_games_10000 = "YOUR_ACHIEVEMENT_ID_PLAY_GAMES_10000";
    public const string achievement_stars_5000 = "YOUR_ACHIEVEMENT_ID_STARS_5000";
    public const string achievement_stars_7500 = "YOUR_ACHIEVEMENT_ID_STARS_7500";
    public const string achievement_stars_10000 = "YOUR_ACHIEVEMENT_ID_STARS_10000";
    public const string achievement_play_150_days = "YOUR_ACHIEVEMENT_ID_PLAY_150_DAYS";
    public const string achievement_play_200_days = "YOUR_ACHIEVEMENT_ID_PLAY_200_DAYS";
    public const string achievement_play_250_days = "YOUR_ACHIEVEMENT_ID_PLAY_250_DAYS";
    public const string achievement_play_300_days = "YOUR_ACHIEVEMENT_ID_PLAY_300_DAYS";
    public const string achievement_play_365_days = "YOUR_ACHIEVEMENT_ID_PLAY_365_DAYS";
    public const string achievement_hint_use_times_2000 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_2000";
    public const string achievement_hint_use_times_3000 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_3000";
    public const string achievement_hint_use_times_5000 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_5000";
    public const string achievement_hint_use_times_7500 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_7500";
    public const string achievement_hint_use_times_10000 = "YOUR_ACHIEVEMENT_ID_HINT_USE_TIMES_10000";
    /// <summary>
    /// The my_player_num tiers above are 5, 10, 15, 25, 35 and 45, and they continue here with 60,
    /// 75 and 90, so the step between tiers is not constant.
    /// </summary>
    public const string achievement_my_player_num_60 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_60";
    public const string achievement_my_player_num_75 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_75";
    public const string achievement_my_player_num_90 = "YOUR_ACHIEVEMENT_ID_MY_PLAYER_NUM_90";
    public const string achievement_push_times_70000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_70000";
    public const string achievement_push_times_90000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_90000";
    public const string achievement_push_times_120000 = "YOUR_ACHIEVEMENT_ID_PUSH_TIMES_120000";
    /// <summary>
    /// Perfect tiers appear only in this block, from 3 up to 1200, and they match the perfects
    /// leaderboard above only by name, since nothing in the code links the two.
    /// </summary>
    public const string achievement_perfect_3 = "YOUR_ACHIEVEMENT_ID_PERFECT_3";
    public const string achievement_perfect_5 = "YOUR_ACHIEVEMENT_ID_PERFECT_5";
    public const string achievement_perfect_10 = "YOUR_ACHIEVEMENT_ID_PERFECT_10";
    public const string achievement_perfect_50 = "YOUR_ACHIEVEMENT_ID_PERFECT_50";
    public const string achievement_perfect_100 = "YOUR_ACHIEVEMENT_ID_PERFECT_100";
    public const string achievement_perfect_200 = "YOUR_ACHIEVEMENT_ID_PERFECT_200";
    public const string achievement_perfect_300 = "YOUR_ACHIEVEMENT_ID_PERFECT_300";
    public const string achievement_perfect_500 = "YOUR_ACHIEVEMENT_ID_PERFECT_500";
    public const string achievement_perfect_800 = "YOUR_ACHIEVEMENT_ID_PERFECT_800";
    /// <summary>
    /// This is the last field, and a new identifier can be added after it. Its name must differ
    /// from every field above or the class will not compile, but a repeated value is not caught.
    /// </summary>
    public const string achievement_perfect_1200 = "YOUR_ACHIEVEMENT_ID_PERFECT_1200";
}
