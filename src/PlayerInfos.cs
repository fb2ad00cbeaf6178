/*
 * Holds the inspector-set player catalog and answers questions about it: sprites, prefab paths,
 * eye sprites, unlock conditions and progress. Init must run first. It derives each ID from the
 * part after the first underscore in the sprite name and sorts the catalog by ID, then builds the
 * select-order and subscription lists, registers players that need no unlock, and seeds Unity's
 * random generator. Throughout the class, ID -1 stands for a random player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Qualetro;
using System;

public class PlayerInfos : MonoBehaviour
{
    /// <summary>
    /// Shown for ID -1, the random-player choice.
    /// </summary>
    [SerializeField] Sprite randomSprite;
    [Serializable]
    class PlayerFixableInfo
    {
        public Sprite sprite;
        /// <summary>
        /// Decides which lists the player joins and which condition text describes it.
        /// </summary>
        public Qualetro.PlayerGetType getType = Qualetro.PlayerGetType.none;
        public Qualetro.ModeType modeType = Qualetro.ModeType.none;
        /// <summary>
        /// The threshold for getType; for onlyCoin it is compared against the coin balance, and
        /// subscription players are ordered by it.
        /// </summary>
        public int getValue;
        public Qualetro.PlayerEyeType eyeType;
        /// <summary>
        /// Order on the select screen; List.Sort is unstable, so equal values have no fixed order.
        /// </summary>
        public int sortNum;
        public string title = string.Empty;
        /// <summary>
        /// False keeps the player out of the select order and the reward checks. It does not affect
        /// GetAllPlayerID, the buyable list, the subscription list or the default players.
        /// </summary>
        public bool IsUsed = true;
        /// <summary>
        /// Not serialized; InitPlayerIdList sets it on every Init.
        /// </summary>
        int id;
        public int ID
        {
            get => id;
            set => id = value;
        }

        public int GetPlayerNumber()
        {
            // Throws if the sprite name has no underscore or if its second part is not an integer.
            return int.Parse(GetPlayerNumberString());
        }

        public string GetPrefabPath()
        {
            // For example, a sprite named A_12 gives the path Sushi/Sushi_12, which
            // GetPlayerPrefab loads through Resources.
            return string.Format("Sushi/Sushi_{0}", GetPlayerNumberString());
        }

        string GetPlayerNumberString()
        {
            var nameParts = sprite.name.Split('_');

            return nameParts[1];
        }
    }

    [SerializeField] List<PlayerFixableInfo> playerFixableInfos;

    /// <summary>
    /// Built in Init with -1 first, followed by the IDs of used players in sortNum order.
    /// </summary>
    List<int> playerIdListForSelectOrder;
    List<int> playerIdListForSubs;
    /// <summary>
    /// Localization keys per unlock type; GetCondition throws KeyNotFoundException for any type
    /// that is not registered here, such as none.
    /// </summary>
    Dictionary<PlayerGetType, string> conditionStrings;

    public void Init()
    {
        InitPlayerIdList();
        InitDefaultPlayers();
        InitConditionString();

        // Seeded from the current tick count; the int cast keeps only the low 32 bits.
        UnityEngine.Random.InitState((int)TimeUtil.Now.Ticks);
    }

    void InitConditionString()
    {
        conditionStrings = new Dictionary<PlayerGetType, string>();
        conditionStrings.Add(Qualetro.PlayerGetType.playGames, "PS_UI_0029");
        conditionStrings.Add(Qualetro.PlayerGetType.stars, "PS_UI_0030");
        conditionStrings.Add(Qualetro.PlayerGetType.openLevel, "PS_UI_0031");
        conditionStrings.Add(Qualetro.PlayerGetType.pushTimes, "PS_UI_0035");
        conditionStrings.Add(Qualetro.PlayerGetType.playDays, "PS_UI_0032");
        conditionStrings.Add(Qualetro.PlayerGetType.hintUseTimes, "PS_UI_0033");
        conditionStrings.Add(Qualetro.PlayerGetType.myPlayerNum, "PS_UI_0034");
        conditionStrings.Add(Qualetro.PlayerGetType.perfect, "PS_UI_0068");
        conditionStrings.Add(Qualetro.PlayerGetType.onlyCoin, "PS_UI_0069");
        conditionStrings.Add(Qualetro.PlayerGetType.modeStageClear, "PS_UI_0096");
        conditionStrings.Add(Qualetro.PlayerGetType.subscription, "PS_UI_0174");
    }

    public string GetCondition(int _playerID)
    {
        var playerGetType = GetPlayerGetType(_playerID);
        var playerGetValue = GetPlayerGetValue(_playerID);
        // The localized text is a format string that receives the threshold and, for
        // modeStageClear, the mode name.
        var conditionString = Localization.Get(conditionStrings[playerGetType], true);
        
        if (playerGetType == PlayerGetType.modeStageClear)
        {
            var playerGetType_Mode = GetPlayerGetType_Mode(_playerID);
            var modeName = GameManager.instance.GetModeName(playerGetType_Mode);

            // {0} is the mode name and {1} the threshold.
            return string.Format(conditionString, modeName, playerGetValue);
        }
        else
        {
            return string.Format(conditionString, playerGetValue);
        }
    }

    public List<int> GetPlayerIdListForSelectOrder()
    {
        return playerIdListForSelectOrder;
    }

    public Texture GetPlayerTexture(int _id)
    {
        return GetPlayerSprite(_id).texture;
    }

    public string GetPlayerOpenEyeSpriteName(int _id)
    {
        // ID -1 falls back to eye_0; other IDs index the catalog directly.
        var eyeType = PlayerEyeType.eye_0;
        if (-1 != _id)
        {
            eyeType = playerFixableInfos[_id].eyeType;
        }
        var prefix = GetEyeSpritePrefix(eyeType);

        return string.Format("{0}_Open", prefix);
    }

    public string GetPlayerCloseEyeSpriteName(int _id)
    {
        // Same fallback as the open-eye name, so both sprites come from one prefix.
        var eyeType = PlayerEyeType.eye_0;
        if (-1 != _id)
        {
            eyeType = playerFixableInfos[_id].eyeType;
        }
        var prefix = GetEyeSpritePrefix(eyeType);

        return string.Format("{0}_Closed", prefix);
    }

    public Sprite GetPlayerSprite(int _id)
    {
        if (_id == -1)
        {
            return randomSprite;
        }
        else
        {
            return playerFixableInfos[_id].sprite;
        }
    }

    public GameObject GetPlayerPrefab(int _id)
    {
        var playerIndex = _id;
        // For -1, one owned player is picked uniformly. The int overload of Random.Range excludes
        // the upper bound, so every owned index can come up, and at least one owned player is
        // expected.
        if (_id == -1)
        {
            var myPlayers = UserStorage.MyPlayers;
            var myPlayerCount = myPlayers.Length;
            
            var randomIndex = UnityEngine.Random.Range(0, myPlayerCount);
            // Owned entries are IDs, which double as catalog indices below.
            playerIndex = myPlayers[randomIndex];
        }

        var path = playerFixableInfos[playerIndex].GetPrefabPath();

        return Resources.Load<GameObject>(path);
    }

    public bool HasPlayer(int _id)
    {
        return UserStorage.HasPlayer(_id);
    }

    public float GetPlayerRewardProcessRate(int _playerID)
    {
        var curValue = GameManager.instance.GetPlayerCurGetValue(_playerID);
        var maxValue = GetPlayerGetValue(_playerID);

        // Example: 7 of a threshold of 10 gives 0.7, and progress past the threshold clamps to 1.
        return Mathf.Clamp((float)curValue / maxValue, 0.0f, 1.0f);
    }

    public int GetPlayerGetValue(int _playerID)
    {
        return playerFixableInfos[_playerID].getValue;
    }

    /// <summary>
    /// Works in two passes. The first collects players whose progress reached getValue. The second
    /// collects myPlayerNum players, counting the players found in the first pass, so one unlock
    /// can trigger another in the same call: 4 owned plus 2 newly earned meets a myPlayerNum
    /// threshold of 6.
    /// </summary>
    public List<int> GetRewardPlayerIdList()
    {
        var playerIdList = new List<int>();

        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            if (!playerFixableInfos[i].IsUsed) continue;

            // Coin and subscription players are never handed out as rewards.
            if (playerFixableInfos[i].getType == PlayerGetType.onlyCoin ||
                playerFixableInfos[i].getType == PlayerGetType.subscription)  continue;

            // none-type players are registered by InitDefaultPlayers, and myPlayerNum players wait
            // for the second pass.
            if (playerFixableInfos[i].getType == PlayerGetType.none ||
                playerFixableInfos[i].getType == PlayerGetType.myPlayerNum)
            {
                continue;
            }

            var curValue = GameManager.instance.GetPlayerCurGetValue(playerFixableInfos[i].ID);
            if (curValue < playerFixableInfos[i].getValue) continue;

            // Owned players are skipped so that the same reward is not granted twice.
            if (HasPlayer(playerFixableInfos[i].ID)) continue;

            playerIdList.Add(playerFixableInfos[i].ID);
        }

        var myPlayerCount = UserStorage.MyPlayers.Length;
        var earnedPlayerCount = playerIdList.Count;
        // Computed once, so players added in this second pass do not count toward other
        // myPlayerNum thresholds.
        var sumPlayerCount = myPlayerCount + earnedPlayerCount;
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            if (!playerFixableInfos[i].IsUsed) continue;

            if (playerFixableInfos[i].getType == PlayerGetType.onlyCoin ||
                playerFixableInfos[i].getType == PlayerGetType.subscription)  continue;

            if (playerFixableInfos[i].getType != PlayerGetType.myPlayerNum) continue;

            if (sumPlayerCount < playerFixableInfos[i].getValue) continue;
            
            if (HasPlayer(playerFixableInfos[i].ID)) continue;
            
            playerIdList.Add(playerFixableInfos[i].ID);
        }

        return playerIdList;
    }

    public PlayerGetType GetPlayerGetType(int _playerID)
    {
        return playerFixableInfos[_playerID].getType;
    }

    public ModeType GetPlayerGetType_Mode(int _playerID)
    {
        return playerFixableInfos[_playerID].modeType;
    }

    public List<int> GetAllPlayerID()
    {
        // Includes unused players and stays in ascending ID order after Init.
        var idList = new List<int>();
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            idList.Add(playerFixableInfos[i].ID);
        }

        return idList;
    }

    /// <summary>
    /// Lists onlyCoin players that are not owned and whose price is within the current coin
    /// balance; IsUsed is not checked.
    /// </summary>
    public List<int> GetBuyablePlayerIdList()
    {
        var idList = new List<int>();
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            if (playerFixableInfos[i].getType == PlayerGetType.onlyCoin)
            {
                // 보유하지 않은 경우
                if (!UserStorage.HasPlayer(playerFixableInfos[i].ID))
                {
                    // 살 수 있는 경우
                    if (playerFixableInfos[i].getValue <= UserStorage.Coin)
                    {
                        idList.Add(playerFixableInfos[i].ID);
                    }
                }
            }
        }

        return idList;
    }

    void InitSubscriptionPlayerIdList()
    {
        var subInfos = new List<PlayerFixableInfo>();
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            if (playerFixableInfos[i].getType == PlayerGetType.subscription)
            {
                subInfos.Add(playerFixableInfos[i]);
            }
        }

        // Ascending by getValue, so the lowest threshold comes first.
        subInfos.Sort((PlayerFixableInfo _a, PlayerFixableInfo _b) =>
        {
            return _a.getValue - _b.getValue;
        });

        playerIdListForSubs = new List<int>();
        for (int i = 0; i < subInfos.Count; i++)
        {
            playerIdListForSubs.Add(subInfos[i].ID);
        }
    }

    public List<int> GetSubscriptionPlayerIdList()
    {
        return playerIdListForSubs;
    }

    void InitPlayerIdList()
    {
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            // Sprite number 1 becomes ID 0.
            playerFixableInfos[i].ID = playerFixableInfos[i].GetPlayerNumber() - 1;
        }
        // When sprite numbers run from 1 without gaps, this sort makes each catalog index equal
        // its ID, which every playerFixableInfos[_id] lookup relies on.
        playerFixableInfos.Sort((PlayerFixableInfo _a, PlayerFixableInfo _b) => 
        {
            return _a.ID - _b.ID;
        });

        // A copy, so sorting by sortNum leaves the catalog in ID order.
        var sortedList = new List<PlayerFixableInfo>(playerFixableInfos);
        sortedList.Sort((PlayerFixableInfo _a, PlayerFixableInfo _b) =>
        {
            return _a.sortNum - _b.sortNum;
        });

        playerIdListForSelectOrder = new List<int>();
        for (int i = 0; i < sortedList.Count; i++)
        {
            if (!sortedList[i].IsUsed) continue;

            playerIdListForSelectOrder.Add(sortedList[i].ID);
        }

        // Puts the random choice at the head of the select list.
        playerIdListForSelectOrder.Insert(0, -1);

        // Runs after the IDs are assigned, because the subscription list is built from them.
        InitSubscriptionPlayerIdList();
    }

    /// <summary>
    /// Every Init passes each none-type player to UserStorage.AddDefaultPlayer, whether or not it
    /// is used.
    /// </summary>
    void InitDefaultPlayers()
    {
        var defaultPlayers = new List<int>();
        for (int i = 0; i < playerFixableInfos.Count; i++)
        {
            if (playerFixableInfos[i].getType == PlayerGetType.none)
            {
                UserStorage.AddDefaultPlayer(playerFixableInfos[i].ID);
            }
        }
    }

    string GetEyeSpritePrefix(PlayerEyeType _eyeType)
    {
        // Unlisted eye types keep this eye-00 prefix.
        var prefix = "Sushi_Face_Eye_00";
        switch (_eyeType)
        {
            case PlayerEyeType.eye_0: prefix = "Sushi_Face_Eye_00"; break;
            case PlayerEyeType.eye_1: prefix = "Sushi_Face_Eye_01";  break;
            case PlayerEyeType.eye_2: prefix = "Sushi_Face_Eye_02"; break;
            case PlayerEyeType.eye_3: prefix = "Sushi_Face_Eye_03"; break;
            case PlayerEyeType.eye_4: prefix = "Sushi_Face_Eye_04"; break;
            case PlayerEyeType.eye_5: prefix = "Sushi_Face_Eye_05"; break;
            case PlayerEyeType.eye_6: prefix = "Sushi_Face_Eye_06"; break;
            case PlayerEyeType.eye_7: prefix = "Sushi_Face_Eye_07"; break;
            case PlayerEyeType.eye_8: prefix = "Sushi_Face_Eye_08"; break;
            case PlayerEyeType.eye_9: prefix = "Sushi_Face_Eye_09"; break;
            case PlayerEyeType.eye_10: prefix = "Sushi_Face_Eye_10"; break;
            case PlayerEyeType.eye_11: prefix = "Sushi_Face_Eye_11"; break;
            case PlayerEyeType.eye_12: prefix = "Sushi_Face_Eye_12"; break;
            case PlayerEyeType.eye_13: prefix = "Sushi_Face_Eye_13"; break;
        }

        return prefix;
    }
}
