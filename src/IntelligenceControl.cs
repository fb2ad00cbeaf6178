/*
 * Keeps a list of intelligence ranges set in the inspector. Calling Init on an entry records its
 * mode and splits its min to max range into evenly spaced starting thresholds: two for minimum
 * steps and three for score bands.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Qualetro;

public class IntelligenceControl : MonoBehaviour
{
    [Serializable]
    class IntelligenceInfo
    {
        enum ScoreType
        {
            Low, Normal, High,
            /// <summary>
            /// Count is not a band; it is the number of bands and serves as the step count in
            /// InitScoreSteps.
            /// </summary>
            Count
        }

        [SerializeField] int min;
        [SerializeField] int max;

        ModeType level = ModeType.none;
        List<int> minSteps;
        List<int> scoreSteps;

        /// <summary>
        /// Number of thresholds that the min-step list is split into.
        /// </summary>
        readonly int MIN_STEP_COUNT = 2;

        public void Init(ModeType _level)
        {
            level = _level;
            InitMinSteps();
            InitScoreSteps();
        }

        public void SetIntelligence(int _stageID, GameClearResult _clearResult)
        {
        }

        public int GetTotalIntelligence()
        {
            return 0;
        }

        void InitMinSteps()
        {
            minSteps = CreateSteps(min, max, MIN_STEP_COUNT);
        }

        void InitScoreSteps()
        {
            scoreSteps = CreateSteps(min, max, (int)ScoreType.Count);
        }

        List<int> CreateSteps(int _min, int _max, int _stepCount)
        {
            var steps = new List<int>();

            // The gap is truncated, so the thresholds can stop short of _max, and _max itself is
            // never a threshold. Example: min 0, max 10, three steps gives a gap of 3 and steps 0,
            // 3, 6.
            var gap = (int)Math.Truncate((float)(_max - _min) / _stepCount);
            var start = _min;

            // Each entry is the lower edge of its step, starting at _min.
            for (int i = 0; i < _stepCount; i++)
            {
                steps.Add(start);
                start += gap;
            }

            return steps;
        }

        int GetMin(int _stageID)
        {
            return 0;
        }

        int CalcIntelligence(int _stageID, GameClearResult _clearResult)
        {
            return 0;
        }
    }

    [SerializeField] List<IntelligenceInfo> intelligenceInfos;

    public void Init()
    {
    }
}
