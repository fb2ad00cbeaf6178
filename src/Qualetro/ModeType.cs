/*
 * Clear grades and game modes, with mode values in separate numeric ranges.
 */
namespace Qualetro
{
    /// <summary>
    /// Starts at 1, so good to perfect run from 1 to 4 and 0 is not a named grade.
    /// </summary>
    public enum GameClearResult
    {
        good = 1,
        great,
        wonderful,
        perfect,
    }
    public enum ModeType
    {
        none = -1,
        beginner,
        advanced,
        master,
        super,
        ultimate,
        /// <summary>
        /// The explicit 5 matches what implicit numbering would give after ultimate at 4.
        /// </summary>
        daily = 5,
        /// <summary>
        /// paris to rio take 101 to 111.
        /// </summary>
        paris = 101,
        seoul,
        newYork,
        beijing,
        munich,
        halloween,
        bangkok,
        christmas,
        mexico,
        moscow,
        rio,
        
        /// <summary>
        /// hard_001 to hard_018 take 1001 to 1018.
        /// </summary>
        hard_001 = 1001,
        hard_002,
        hard_003,
        hard_004,
        hard_005,
        hard_006,
        hard_007,
        hard_008,
        hard_009,
        hard_010,
        hard_011,
        hard_012,
        hard_013,
        hard_014,
        hard_015,
        hard_016,
        hard_017,
        hard_018,
    }

    public enum GameModeType
    {
        Level,
        Theme,
        Hard,
    }
}
