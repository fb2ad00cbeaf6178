/*
 * Player and fixed-obstacle identifiers. PlayerType names only random = -1, so any other player
 * value is an integer cast to it.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum PlayerType
    {
        random = -1,
    }

    public enum ObstacleFixedType
    {
        none = -1,
        /// <summary>
        /// Fixed_001 through Fixed_018 take values 0 to 17.
        /// </summary>
        Fixed_001,
        Fixed_002,
        Fixed_003,
        Fixed_004,
        Fixed_005,
        Fixed_006,
        Fixed_007,
        Fixed_008,
        Fixed_009,
        Fixed_010,
        Fixed_011,
        Fixed_012,
        Fixed_013,
        Fixed_014,
        Fixed_015,
        Fixed_016,
        Fixed_017,
        Fixed_018,
    }

}
