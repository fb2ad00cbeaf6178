/*
 * The three block kinds, valued 0, 1 and 2 in declaration order.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum BlockType
    {
        obstacle,
        player,
        obstacleFixed,
    }

}
