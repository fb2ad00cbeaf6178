/*
 * Counts up the hint display from the old total while storage takes the new total at once, holding
 * OpenBlock until the count-up callback closes it.
 */
using UnityEngine;
using Qualetro;

public class HintStageRewardAct : MonoBehaviour
{
    [SerializeField]
    NumberPlusActor hintNumActor;

    public void Play(int _rewardNum)
    {
        GameManager.instance.OpenBlock();
        hintNumActor.Init(UserStorage.Hint);
        UserStorage.Hint += _rewardNum;
        hintNumActor.Plus(_rewardNum, () => 
        {
            GameManager.instance.CloseBlock();
        });
    }
}
