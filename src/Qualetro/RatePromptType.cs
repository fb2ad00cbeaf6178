/*
 * RatePromptRule pairs a RateCondition with an integer amount, and Serializable lets Unity store
 * it in serialized fields.
 */
using System;

namespace Qualetro
{
    public enum RateCondition
    {
        LaunchTime, Count, Time
    }

    public enum RatePromptType
    {
        None, Once, ConditionPassed
    }

    public enum RatePromptRepeatType
    {
        Once = 0,
        Rated = 1
    }

    [Serializable]
    public struct RatePromptRule
    {
        public RateCondition condition;
        public int amount;
    }
}
