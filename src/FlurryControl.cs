/*
 * Turns game events from the event bus into Flurry analytics events. Init subscribes two handlers
 * and starts the Flurry session. Each handler checks the event type, builds a string dictionary of
 * parameters where needed, and logs it under a fixed event name. Puzzle creation logs PLAY_GAME
 * every time, and logs START_STAGE only once playCount reaches the threshold from
 * GetBasePlayCount.
 */
using System.Collections.Generic;
using Qualetro.EventBusSystem;
using Qualetro;
using UnityEngine;
using Analytics;

public class FlurryControl : SingletonMB<FlurryControl>
{
    /// <summary>
    /// Plays counted since the last START_STAGE; reset to zero each time that event is logged.
    /// </summary>
    private int playCount = 0;

    public FlurryControl()
    {

    }



    public void Init()
    {
        // One handler takes only the event type and the other also takes a payload; each ignores
        // the event types it does not handle.
        EventBus.Subscribe<GameEventType>(OnGameEvent_NoParam);
        EventBus.Subscribe<GameEventType>(OnGameEvent);

        Analytics.MonoSingleton<Analytics.Flurry>.Instance.SetLogLevel(Analytics.LogLevel.All);
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.StartSession("YOUR_FLURRY_API_KEY_1", "YOUR_FLURRY_API_KEY_2");
    }

    private void LogEvent(string _name)
    {
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent(_name);
    }

    private void LogEvent(string _name, Dictionary<string, string> _param)
    {
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent(_name, _param);
    }

    private void HandleEvent_PlayGame()
    {
        playCount++;

        Dictionary<string, string> param = new Dictionary<string, string>();
        // The level entry holds the mode name; what goes in the stage entry depends on the mode.
        param.Add("level", GlobalData.CurStageType.ToString());
        if(GlobalData.CurStageType == ModeType.daily)
        {
            // Daily play reports the daily index and day from UserStorage instead of a stage ID.
            param.Add("stage", UserStorage.CurDailyIndex.ToString());
            param.Add("day", UserStorage.CurDailyDay.ToString());
        }
        else
        {
            param.Add("stage", GlobalData.CurStageID.ToString());
        }
        LogEvent("PLAY_GAME", param);

        // Example: in beginner stages 1-5 the threshold is 1, so START_STAGE goes with every
        // PLAY_GAME; elsewhere it goes on every 5th play. The counter is shared across modes, so
        // changing mode mid-count carries the count over.
        if (GetBasePlayCount() <= playCount)
        {
            LogEvent("START_STAGE", param);
            playCount = 0;
        }
    }

    private int GetBasePlayCount()
    {
        // Both bounds are inclusive: beginner stage 5 gives 1, while beginner stage 6 or any other
        // mode gives 5.
        if(GlobalData.CurStageType == ModeType.beginner && (1 <= GlobalData.CurStageID && GlobalData.CurStageID <= 5))
        {
            return 1;
        }
        return 5;
    }

    private void OnGameEvent_NoParam(GameEventType _e)
    {
        if (_e == GameEventType.CreatePuzzle)
        {
            HandleEvent_PlayGame();
        }
        else if(_e == GameEventType.OpenShop)
        {
            LogWrapper.Log("****OPEN_SHOP*****");
            LogEvent("OPEN_SHOP");
        }
        else if (_e == GameEventType.OpenPause)
        {
            LogWrapper.Log("****CLICK_PAUSE*****");
            LogEvent("CLICK_PAUSE");
        }
    }

    private void OnGameEvent(GameEventType _e, object _param)
    {
        if (_e == GameEventType.ClickProduct)
        {
            // The payload must already be a Dictionary<string, string>; any other type makes the
            // cast throw InvalidCastException.
            Dictionary<string, string> data = (Dictionary<string, string>)_param;
            LogEvent("CLICK_BUY", data);
        }
        else if(_e == GameEventType.ChangeScene)
        {
            // Unboxes the payload, which must be a SceneType; scenes other than Option are not
            // logged.
            var scene = (SceneType)_param;
            if(scene == SceneType.Option)
            {
                LogWrapper.Log("****OPEN_SETTING*****");
                LogEvent("OPEN_SETTING");
            }
        }
        else if(_e == GameEventType.ClickIngameButton)
        {
            // A non-string payload makes this cast throw; a null payload passes the cast and is
            // stored as a null name.
            string name = (string)_param;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("name", name);
            LogEvent("CLICK_BUTTONS", data);
        }
        else if(_e == GameEventType.CLICK_AD)
        {
            string name = (string)_param;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("name", name);
            LogEvent("CLICK_AD", data);
        }
        else if(_e == GameEventType.AD_END)
        {
            string name = (string)_param;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("name", name);
            LogEvent("AD_END", data);
        }
    }

}
