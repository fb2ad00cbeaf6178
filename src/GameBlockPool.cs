/*
 * Keeps reusable game objects for a board: one player block, two hint markers, four pools of
 * movable blocks keyed by orientation and length (2 or 3), and a pool of fixed obstacles. Init
 * stores the theme, subscribes to the event bus and builds everything. Callers then take objects
 * through the Get methods, which reuse an inactive pooled object or grow the pool, and hand them
 * all back at once with Clear, which deactivates rather than destroys. Theme and stage-type events
 * destroy and rebuild the affected pools.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Qualetro;

public class GameBlockPool : MonoBehaviour
{
    /// <summary>
    /// Starting size of each pool. Four block pools at 5 each means Init instantiates 20 blocks.
    /// </summary>
    private readonly int DEFAULT_BLOCK_POOL_SIZE = 5;
    [SerializeField] GameObject hintBlockPrefab_2 = null;
    [SerializeField] GameObject hintBlockPrefab_3 = null;
    /// <summary>
    /// Indexed by the numeric value of ObstacleFixedType, so the list order must match the enum
    /// values.
    /// </summary>
    [SerializeField] List<GameObject> obstacleFixedPrefabs = null;

    GameObject player = null;
    GameObject hintObj_2 = null;
    GameObject hintObj_3 = null;
    List<GameObject> blockH2List = null;
    List<GameObject> blockH3List = null;
    List<GameObject> blockV2List = null;
    List<GameObject> blockV3List = null;
    /// <summary>
    /// Starts empty rather than null, so GetObstacleFixedBlock can run before any stage-type event
    /// and will simply create blocks on demand.
    /// </summary>
    List<GameObject> blockFixedList = new List<GameObject>();

    BlockTheme blockTheme = BlockTheme.none;
    ObstacleFixedType obstacleFixedType = ObstacleFixedType.none;

    public void Init(BlockTheme _blockTheme)
    {
        // Must be set before CreateBlocks, because CreateBlock reads blockTheme to pick the
        // prefab.
        blockTheme = _blockTheme;
        // Taken off first, so a second Init does not handle each event twice.
        Qualetro.EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent);
        Qualetro.EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent);

        CreatePlayerBlock();
        CreateHintBlock();
        CreateBlocks();
    }

    public GameObject GetPlayerBlock()
    {
        // The player is created inactive, so it becomes visible only when fetched.
        player.SetActive(true);
        return player;
    }

    public GameObject GetHintBlock_2()
    {
        return hintObj_2;
    }

    public GameObject GetHintBlock_3()
    {
        return hintObj_3;
    }

    /// <summary>
    /// When an inactive block is reused, _type is not checked; the pool holds one type at a time
    /// because OnGameEvent rebuilds it on a type change.
    /// </summary>
    public GameObject GetObstacleFixedBlock( ObstacleFixedType _type )
    {
        GameObject block = null;
        // An inactive object counts as free; -1 means every pooled block is in use, so the pool
        // grows by one.
        var index = blockFixedList.FindIndex(e => false == e.activeSelf);
        if (-1 == index)
        {
            block = CreateObstacleFixed(_type);
            blockFixedList.Add(block);
        }
        else
        {
            block = blockFixedList[index];
        }

        block.SetActive(true);

        return block;
    }

    public GameObject GetBlock(BlockOrientation.Orientation _orientation, BlockType _blockType, int _length)
    {
        // 오브젝트 풀에서 비활성화 상태인 블럭을 리턴함
        List<GameObject> blockList = null;
        if (BlockOrientation.Orientation.Horizontal == _orientation)
        {
            // Any length other than 2 falls through to the length-3 pool.
            if (2 == _length) blockList = blockH2List;
            else blockList = blockH3List;
        }
        else
        {
            if (2 == _length) blockList = blockV2List;
            else blockList = blockV3List;
        }

        GameObject result = null;
        var index = blockList.FindIndex(e => false == e.activeSelf);
        if (-1 == index)
        {
            // _blockType only matters here, for blocks added when the pool runs out; the
            // preallocated blocks are all obstacle type.
            result = CreateBlock(_orientation, _blockType, _length);
            blockList.Add(result);
        }
        else
        {
            result = blockList[index];
        }

        result.SetActive(true);
        return result;
    }

    public void Clear()
    {
        // Hint markers are never deactivated; they are hidden by parking them at (500, 500), the
        // same spot CreateHintBlock uses.
        hintObj_2.transform.position = new Vector3(500f, 500f, 1f);
        hintObj_3.transform.position = new Vector3(500f, 500f, 1f);

        player.SetActive(false);

        for (var i = 0; i < blockH2List.Count; i++)
        {
            blockH2List[i].SetActive(false);
        }
        for (var i = 0; i < blockH3List.Count; i++)
        {
            blockH3List[i].SetActive(false);
        }
        for (var i = 0; i < blockV2List.Count; i++)
        {
            blockV2List[i].SetActive(false);
        }
        for (var i = 0; i < blockV3List.Count; i++)
        {
            blockV3List[i].SetActive(false);
        }
        for (var i = 0; i < blockFixedList.Count; i++)
        {
            blockFixedList[i].SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the current player and instantiates the one named by UserStorage.CurPlayer; the new
    /// one stays inactive until GetPlayerBlock.
    /// </summary>
    public void UpdatePlayer()
    {
        ClearPlayerBlock();
        CreatePlayerBlock();
    }

    void ClearAllBlocks()
    {
        ClearBlocks(blockH2List);
        ClearBlocks(blockH3List);
        ClearBlocks(blockV2List);
        ClearBlocks(blockV3List);
    }

    void CreatePlayerBlock()
    {
        GameObject prefab = GameManager.instance.GetPlayerPrefab(UserStorage.CurPlayer);
        player = Instantiate(prefab);

        player.SetActive(false);
    }

    void CreateHintBlock()
    {
        hintObj_2 = Instantiate(hintBlockPrefab_2);
        hintObj_2.transform.position = new Vector3(500f, 500f, 1f);
        // Order -1 draws the hint below sprites on the default order 0.
        hintObj_2.GetComponent<SpriteRenderer>().sortingOrder = -1;

        hintObj_3 = Instantiate(hintBlockPrefab_3);
        hintObj_3.transform.position = new Vector3(500f, 500f, 1f);
        hintObj_3.GetComponent<SpriteRenderer>().sortingOrder = -1;
    }

    /// <summary>
    /// Replaces the four list references with new lists, so it runs after ClearAllBlocks when
    /// rebuilding.
    /// </summary>
    void CreateBlocks()
    {
        blockH2List = new List<GameObject>(DEFAULT_BLOCK_POOL_SIZE);
        for (int i = 0; i < DEFAULT_BLOCK_POOL_SIZE; i++)
        {
            blockH2List.Add( CreateBlock(BlockOrientation.Orientation.Horizontal, BlockType.obstacle, 2));
        }

        blockH3List = new List<GameObject>(DEFAULT_BLOCK_POOL_SIZE);
        for (int i = 0; i < DEFAULT_BLOCK_POOL_SIZE; i++)
        {
            blockH3List.Add(CreateBlock(BlockOrientation.Orientation.Horizontal, BlockType.obstacle, 3));
        }

        blockV2List = new List<GameObject>(DEFAULT_BLOCK_POOL_SIZE);
        for (int i = 0; i < DEFAULT_BLOCK_POOL_SIZE; i++)
        {
            blockV2List.Add(CreateBlock(BlockOrientation.Orientation.Vertical, BlockType.obstacle, 2));
        }

        blockV3List = new List<GameObject>(DEFAULT_BLOCK_POOL_SIZE);
        for (int i = 0; i < DEFAULT_BLOCK_POOL_SIZE; i++)
        {
            blockV3List.Add(CreateBlock(BlockOrientation.Orientation.Vertical, BlockType.obstacle, 3));
        }
    }

    GameObject CreateBlock(BlockOrientation.Orientation _orientation, BlockType _blockType, int _length)
    {
        GameObject prefab = GameManager.instance.GetBlockPrefab(blockTheme, _orientation, _blockType, _length);
        GameObject block = Instantiate(prefab);

        block.SetActive(false);
        return block;
    }

    void CreateObstacleFixedBlocks( ObstacleFixedType _type )
    {
        blockFixedList = new List<GameObject>(DEFAULT_BLOCK_POOL_SIZE);
        for (int i = 0; i < DEFAULT_BLOCK_POOL_SIZE; i++)
        {
            blockFixedList.Add(CreateObstacleFixed(_type));
        }
    }

    GameObject CreateObstacleFixed( ObstacleFixedType _type )
    {
        // For example, an enum value of 2 picks the third prefab in obstacleFixedPrefabs.
        GameObject block = Instantiate(obstacleFixedPrefabs[(int)_type]);
        block.SetActive(false);
        return block;
    }

    void ClearPlayerBlock()
    {
        if (null != player)
        {
            Destroy(player);
            player = null;
        }
    }

    void ClearBlocks(List<GameObject> _blocks)
    {
        // Destroys every object and empties the list itself, so callers holding the same list see
        // it empty.
        for (var i = 0; i < _blocks.Count; i++)
        {
            Destroy(_blocks[i]);
        }
        _blocks.Clear();
        _blocks = null;
    }

    void OnGameEvent(GameEventType _e, object _param)
    {
        if( GameEventType.ChangeBlockTheme == _e )
        {
            // Swaps the theme first so the rebuilt blocks use the new prefabs; blocks handed out
            // earlier are destroyed too.
            blockTheme = (BlockTheme)_param;
            ClearAllBlocks();
            CreateBlocks();
        }
        else if( GameEventType.ChangeStageType == _e )
        {
            var type = (ModeType)_param;
            var fixedType = GameManager.instance.GetObstacleFixedType(type);
            // A none result leaves the current fixed pool in place, and an unchanged type skips
            // the rebuild.
            if( ObstacleFixedType.none != fixedType && obstacleFixedType != fixedType )
            {
                obstacleFixedType = fixedType;
                ClearBlocks(blockFixedList);
                CreateObstacleFixedBlocks(fixedType);
            }
        }
    }

    void OnDestroy()
    {
        // Matches the subscription in Init so the bus stops calling a destroyed object.
        Qualetro.EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent);
    }
}
