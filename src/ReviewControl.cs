/*
 * Runs after a reward: it shows the review popup when a review hasn't been done yet and the
 * player's total reward count has reached ReviewIndex. _onEnd is called right away or after the
 * popup closes.
 */
using UnityEngine;

public class ReviewControl : MonoBehaviour
{
    public void Init()
    {

    }

    public void HandleReview(int _rewardCount, System.Action _onEnd)
    {
        if (_rewardCount == 0 || UserStorage.Review)
        {
            _onEnd.Invoke();
            return;
        }

        if (CanReviewOpen())
        {
            GameManager.instance.OpenPopup(Qualetro.PopupType.Review, () => { _onEnd.Invoke(); });
            // Pushes the next prompt five rewards further out; for example, a total of 12 gives a
            // ReviewIndex of 17.
            UserStorage.ReviewIndex = UserStorage.PlayerRewardTotalCount + 5;
        }
        else
        {
            _onEnd.Invoke();
        }
    }

    private bool CanReviewOpen()
    {
        return UserStorage.ReviewIndex <= UserStorage.PlayerRewardTotalCount;
    }
}
