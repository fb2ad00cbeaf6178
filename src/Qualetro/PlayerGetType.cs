/*
 * Ways to obtain a player, and kinds of puzzle reward.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum PlayerGetType
    {
        none = -1,
        playGames = 0,
        stars,
        openLevel,
        pushTimes,
        playDays,
        hintUseTimes,
        myPlayerNum,
        perfect,
        onlyCoin,
        modeStageClear,
        subscription
    }

    public enum PuzzleRewardType
    {
        Random = -1,
        Hint,
        Coin,
        Player,
        /// <summary>
        /// Count is 3, the number of concrete reward kinds between Random and it.
        /// </summary>
        Count
    }
}
