/*
 * Maps each block theme to four prefabs set in the inspector, chosen by orientation and by length
 * 2 or 3. Init turns the serialized list into a dictionary keyed by theme and must run before
 * GetBlockPrefab. Two list entries with the same themeType make Dictionary.Add throw
 * ArgumentException.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualetro;

public class BlockThemeInfos : MonoBehaviour
{
    [System.Serializable]
    class ThemeInfo
    {
        public GameObject h2;
        public GameObject h3;
        public GameObject v2;
        public GameObject v3;
        public BlockTheme themeType = BlockTheme.none;
    }

    [SerializeField]
    List<ThemeInfo> themeInfoList;
    Dictionary<BlockTheme, ThemeInfo> themeInfos;

    public void Init()
    {
        themeInfos = new Dictionary<BlockTheme, ThemeInfo>();
        for (int i = 0; i < themeInfoList.Count; ++i)
        {
            themeInfos.Add(themeInfoList[i].themeType, themeInfoList[i]);
        }
    }

    /// <summary>
    /// A theme missing from the dictionary throws KeyNotFoundException. Any length other than 2
    /// selects the length-3 prefab, so length 4 horizontal returns h3.
    /// </summary>
    public GameObject GetBlockPrefab(BlockTheme _themeType, BlockOrientation.Orientation _orientation, BlockType _blockType, int _length)
    {
        GameObject blockPrefab = null;
        if (_orientation == BlockOrientation.Orientation.Horizontal)
        {
            if (_length == 2)
            {
                blockPrefab = themeInfos[_themeType].h2;
            }
            else
            {
                blockPrefab = themeInfos[_themeType].h3;
            }
        }
        else
        {
            if (_length == 2)
            {
                blockPrefab = themeInfos[_themeType].v2;
            }
            else
            {
                blockPrefab = themeInfos[_themeType].v3;
            }
        }

        return blockPrefab;
    }
}
