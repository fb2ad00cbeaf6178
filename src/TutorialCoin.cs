/*
 * Shows the coin tutorial on beginner stage 3 once the coin-placing step finishes, but only if
 * UserStorage does not yet mark it as seen. It then requests a coin at a fixed index, shows itself
 * over the first active coin, and sets the flag so it does not show again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCoin : TutorialBase
{
    readonly int COIN_INDEX = 31;

    protected override void CheckTutorialPlaying()
    {
        UserStorage.CoinTutorial = true; 
    }

    protected override void SetPosition()
    {
        var coinList = new List<GameObject>(GameObject.FindGameObjectsWithTag("Coin"));
        // The first active coin found is used; with none, the method returns and the popup keeps
        // its previous position.
        var coinIndex = coinList.FindIndex(e => e.activeSelf);
        if (coinIndex == -1)
        {
            return;
        }    

        Vector3 screenPos = Camera.main.WorldToScreenPoint(coinList[coinIndex].transform.position);
        Vector3 tutorialPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        transform.position = new Vector3(tutorialPos.x, tutorialPos.y, 0);
    }

    override protected void OnGameEvent_NoParam(Qualetro.GameEventType _e)
    {
        switch (_e)
        {
            case Qualetro.GameEventType.FinishPuttingCoinStep:
                if (IsCoinTutorialStage() && false == UserStorage.CoinTutorial)
                {
                    // Show sets UserStorage.CoinTutorial, so a later FinishPuttingCoinStep event
                    // does not trigger this again.
                    Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.RequestPutCoin, COIN_INDEX);
                    Show();
                }
                break;
        }
    }

    bool IsCoinTutorialStage()
    {
        return (Qualetro.ModeType.beginner == GlobalData.CurStageType) && (3 == GlobalData.CurStageID);
    }
}
