/*
 * Activates one step indicator for the current daily puzzle index, mapping indices above 2 to the
 * Clear step. IsAllClear reports whether the last indicator is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyPuzzleProgress : MonoBehaviour
{
    enum StepType
    {
          Step1
        , Step2
        , Step3
        , Clear
    }

    [SerializeField] List<GameObject> steps = new List<GameObject>();

    public void Set()
    {
        for (int i = 0; i < steps.Count; ++i)
            steps[i].SetActive(false);

        int index = DailyPuzzleController.GetPuzzleIndex();
        if (2 < index)
            index = (int)StepType.Clear;

        steps[index].SetActive(true);
    }

    public bool IsAllClear()
    {
        return steps[steps.Count - 1].activeSelf;
    }
}
