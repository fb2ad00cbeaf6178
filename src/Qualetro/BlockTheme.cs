/*
 * Block theme names, numbered implicitly from 0 after none = -1.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum BlockTheme
    {
        none = -1,
        
        theme_001, 
        theme_002, 
        theme_003,

        /// <summary>
        /// Value 3, the count of the entries above it, so theme_101 is 4 and not 101.
        /// </summary>
        theme_level_count,

        theme_101,
        theme_102,
        theme_103,
        theme_104,
        theme_105,
        theme_106,
        theme_107,
        theme_108,
        theme_109,
        theme_110,
        theme_111,
    }
}
