/*
 * Fourteen eye styles whose suffix equals their value, from eye_0 = 0 through eye_13 = 13.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum PlayerEyeType
    {
        eye_0 = 0,
        eye_1,
        eye_2,
        eye_3,
        eye_4,
        eye_5,
        eye_6,
        eye_7,
        eye_8,
        eye_9,
        eye_10,
        eye_11,
        eye_12,
        eye_13,
    }
}
