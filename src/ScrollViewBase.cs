/*
 * Runs a recycling scroll list on top of NGUI's UIWrapContent and UIScrollView. Only enough item
 * objects to cover the clip area, plus a margin, are placed under the wrap content; they are taken
 * from and returned to a pool kept under a generated "ItemPool" child. The wrap content's
 * initialize callback fills each placed item from itemDataList by data index. Init(list) waits
 * until the wrap content has finished its first pass, then creates items, hooks centering and
 * starts the optional scale and distance coroutines. Each jump-style positioning method sets
 * ignoreSetData, resets to the stored origin, moves in item-sized steps, then clears the flag and
 * refreshes every item with full data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public abstract class ScrollViewBase : MonoBehaviour
{
	[SerializeField]
	private UIWrapContent	wrapContent	= null;

	[SerializeField]
	private UIScrollView scrollView		= null;

	[SerializeField]
	private GameObject itemPrefab		= null;

	/// <summary>
	/// Turns on the ActItemDistance coroutine, which shifts each item's visual by its horizontal
	/// distance from centerMark.
	/// </summary>
	[SerializeField]
	private bool itemDistanceAct		= false;

	/// <summary>
	/// distLimit, scaleMax and scaleFactor feed ActItemScale: items closer than distLimit to world
	/// zero on the scroll axis get an eased scale, and the rest get scaleFactor.
	/// </summary>
	[SerializeField]
	private float distLimit				= 1.0f;

	[SerializeField]
	private float scaleMax				= 1.0f;

	[SerializeField]
	private float scaleFactor			= 1.0f;

	/// <summary>
	/// The X distance between this mark and centerMark is the distance at which ActItemDistance's
	/// move rate reaches 1.
	/// </summary>
	[SerializeField]
	private Transform maxDistanceMark	= null;

	[SerializeField]
	private Transform centerMark		= null;

	[SerializeField]
	private UIScrollBar scrollbar		= null;

	/// <summary>
	/// Sets how many inactive items InitItemPool creates up front; PopItem grows the pool beyond
	/// this when every entry is in use.
	/// </summary>
	[SerializeField]
	private int itemPoolSize			= 5;

	/// <summary>
	/// Invoked from the UICenterOnChild onCenter hook with the item that became centered.
	/// </summary>
	protected Action<ScrollViewItemBase> onFocusItem			= (ScrollViewItemBase _item) => {};
	/// <summary>
	/// Invoked once in Init_Coroutine, after the wrap content's first pass and just before
	/// CreateItems.
	/// </summary>
	protected Action onBeforeCreatingItems						= () => {};

	/// <summary>
	/// itemDataList holds every row, while itemList holds only the items placed under the wrap
	/// content, in the same order as its children.
	/// </summary>
	protected List<ScrollViewItemBase.DataBase> itemDataList	= null;
	protected List<ScrollViewItemBase> itemList					= null;

	private List<PoolItemInfo> itemPool							= null;
	private Transform poolItemParent							= null;
	/// <summary>
	/// While true, OnUpdateListItem gives items only SetBaseData, so intermediate positions during
	/// a jump don't trigger full SetData work.
	/// </summary>
	private bool ignoreSetData									= false;

	private bool itemScaleAct									= false;

	/// <summary>
	/// -1 means no pending target; a valid index is consumed once by CenterOn_Init and then reset
	/// to -1.
	/// </summary>
	private int dataIndexForCenterOn							= -1;
	private UICenterOnChild centerOnChild						= null;
	/// <summary>
	/// Set by the onCenter hook to the centered item's position in itemDataList; it starts at -1,
	/// so CenterOnNext then goes to index 0.
	/// </summary>
	private int curCenterDataIndex								= -1;

	private bool initScrollViewBeginPos							= false;
	/// <summary>
	/// -1 means no pending target; InitWithSortToShowTarget sets it and Init_Coroutine consumes it.
	/// </summary>
	private int dataIdForSort									= -1;
	private Vector3 scrollBeginPos								= Vector3.zero;
	/// <summary>
	/// ResetPosition moves the scroll view back here before each jump, so every jump amount is
	/// measured from this point.
	/// </summary>
	private Vector3 originScrollViewLocalPos					= Vector3.zero;
	private Vector4 oldClipRegion								= Vector4.zero;



	public void Init()
	{
		this.oldClipRegion	= this.GetClipRegion();
		// With a CustomWrapContent, each wrap pass compares the clip width (z) and height (w) with
		// the stored values. A change of more than 1 unit, for example a width going from 640 to
		// 720, re-runs SetBeginPosition and stores the new region.
		if( this.wrapContent is CustomWrapContent )
		{
			( this.wrapContent as CustomWrapContent ).onWrapContent = () =>
			{
				Vector4 _newClipRegion	= this.GetClipRegion();
				if(	1.0f <	Mathf.Abs( this.oldClipRegion.z - _newClipRegion.z )	||
					1.0f <	Mathf.Abs( this.oldClipRegion.w - _newClipRegion.w ) )
				{
					this.SetBeginPosition();
					this.oldClipRegion	= _newClipRegion;
				}
			};
		}

		this.originScrollViewLocalPos	= this.scrollView.transform.localPosition;

		this.InitItemPool();

		if( null != this.scrollbar )
		{
			// The scrollbar then follows momentum movement; with no scrollbar assigned, nothing is
			// hooked.
			scrollView.onMomentumMove +=   UpdateScrollbar ;
		}
	}

	public Vector3 GetScrollViewPos()
	{
		return	this.scrollView.transform.localPosition;
	}

	private void UpdateScrollbar()
	{
		this.UpdateScrollbar( false );
	}

	/// <summary>
	/// The scrollbar fraction is the distance scrolled from scrollBeginPos divided by the distance
	/// to the end position. Vertical example: begin y 50 and end 650 with the view at y 350 gives
	/// 300/600 = 0.5. Horizontally the content moves toward negative x, so both differences are
	/// negative: begin x 0, end 600 and view x -300 gives -300/-600 = 0.5.
	/// </summary>
	private void UpdateScrollbar( bool _directly )
	{
		float	_curValue	= 0.0f;
		float	_endPos		= this.GetScrollEndPos( this.scrollBeginPos );

		if( UIScrollView.Movement.Vertical == this.scrollView.movement )
		{
			_curValue	=   Mathf.Clamp( ( GetScrollViewPos().y - this.scrollBeginPos.y ) / ( _endPos - this.scrollBeginPos.y ), 0.0f, 100.0f);
		}
		else
		if( UIScrollView.Movement.Horizontal == this.scrollView.movement )
		{
			_curValue	=   Mathf.Clamp( ( GetScrollViewPos().x - this.scrollBeginPos.x ) / ( this.scrollBeginPos.x - _endPos), 0.0f, 100.0f);
		}

		float	_setValue	= 0.0f;
		if( true == _directly )
		{
			_setValue	= _curValue;
		}
		else
		{
			// When not direct, the bar moves 20% of the way toward the target on each call, which
			// smooths it during momentum.
			_setValue	= Mathf.Lerp( this.scrollbar.value, _curValue, 0.2f );
		}

		this.SetScrollbarValue( _setValue );
	}

	/// <summary>
	/// The end position is the total content length minus the view length, offset by the stored
	/// scrollBeginPos. Vertical example: 10 items of 100, a view of 400 and begin y 50 give 1000 -
	/// 400 + 50 = 650.
	/// </summary>
	private float GetScrollEndPos( Vector3 _beginPos )
	{
		UIPanel	uipanel		= this.scrollView.GetComponent<UIPanel>();

		if( UIScrollView.Movement.Vertical == this.scrollView.movement )
		{
			return	this.wrapContent.itemSize * this.itemDataList.Count - uipanel.GetViewSize().y + this.scrollBeginPos.y;
		}

		return	this.wrapContent.itemSize * this.itemDataList.Count - uipanel.GetViewSize().x - Mathf.Abs( this.scrollBeginPos.x );
	}

	public float GetScrollbarValue()
	{
		return	this.scrollbar.value;
	}

	/// <summary>
	/// Values below 0.001 or above 0.999 snap to 0 or 1; nothing happens if no scrollbar is
	/// assigned.
	/// </summary>
	public void SetScrollbarValue( float _value )
	{
		if( null != this.scrollbar )
		{
			if( _value < 0.001f )
			{
				_value = 0.0f;
			}

			if( 0.999f < _value )
			{
				_value = 1.0f;
			}

			this.scrollbar.value = _value;
		}
	}

	public void Init( List<ScrollViewItemBase.DataBase> _itemDataList )
	{
		this.Init( _itemDataList, -1, false  );
	}

	public void Init( List<ScrollViewItemBase.DataBase> _itemDataList, int _dataIndexForCenterOn, bool _itemScaleAct )
	{
		// An empty list returns before any state changes, so the previous data, items and any
		// pending dataIdForSort stay as they were.
		if( 0 == _itemDataList.Count )
		{
			return;
		}

		// The current position becomes the origin that ResetPosition restores to in later jumps.
		this.originScrollViewLocalPos	= this.GetScrollViewPos();

		this.itemDataList			= _itemDataList;
		this.dataIndexForCenterOn	= _dataIndexForCenterOn;
		this.itemScaleAct			= _itemScaleAct;

		this.InitItemPool();

		new Task( this.Init_Coroutine() );	// 一部の処理を1frame分だけ遅らせたい
	}

	public void InitWithSortToShowTarget( List<ScrollViewItemBase.DataBase> _itemDataList, int _targetDataID )
	{
		// Stored here and consumed by Init_Coroutine after the items exist, because
		// SortToShowPerfectly needs placed items to measure against.
		this.dataIdForSort		= _targetDataID;

		this.Init( _itemDataList );
	}

	/// <summary>
	/// RestoreItemPool must run while itemList is still set, because it walks that list to return
	/// items to the pool. Clearing itemDataList empties the caller's list object, since it is held
	/// by reference.
	/// </summary>
	public void Clear()
	{
		if( null != this.itemDataList )
		{
			this.itemDataList.Clear();
			this.itemDataList	= null;
		}

		this.RestoreItemPool();

		if( null != this.itemList )
		{
			this.itemList.Clear();
			this.itemList	= null;
		}
	}

	/// <summary>
	/// The removed dataID must exist in the list. SetDataList gets a copy, since its Clear empties
	/// the held list.
	/// </summary>
	public void RemoveData( int _dataID )
	{
		int _itemDataListIndex	= this.itemDataList.FindIndex( ( ScrollViewItemBase.DataBase e ) => { return e.dataID == _dataID; } );
		this.itemDataList.RemoveAt( _itemDataListIndex );

		this.SetDataList( new List<ScrollViewItemBase.DataBase>( this.itemDataList ) );
	}

	public void SetDataList( List<ScrollViewItemBase.DataBase> _itemDataList )
	{
		this.SetDataList( _itemDataList, false );
	}

	/// <summary>
	/// Rebuilds the items for new data. Unless _resetPos is true, it tries to keep the old scroll
	/// position. If all items now fit, it returns to the origin; if the last item would sit past
	/// the list's end edge, it snaps the list so the last item touches the far edge.
	/// </summary>
	public void SetDataList( List<ScrollViewItemBase.DataBase> _itemDataList, bool _resetPos )
	{
		this.Clear();

		this.itemDataList		= _itemDataList;
		this.ignoreSetData		= true;

		this.CreateItems();
		Vector3	_posBackup		= this.GetScrollViewPos();
		// The reset and SetBeginPosition give a fresh begin position for the new content before
		// the old position is restored.
		this.ResetPosition();
		this.SetBeginPosition();
		if( false == _resetPos )
		{
			this.Move( _posBackup );

			if(	true == this.IsAllItemInClipArea() )
			{
				this.ResetPosition();
			}
			else
			if( true == this.IsLastItemOutsideMin() )
			{
				this.AttachToMax();
			}
		}

		this.ignoreSetData	= false;
		this.UpdateAllItem();
	}

	/// <summary>
	/// Every placed item's data ID must be present in itemDataList, since the found index is used
	/// directly.
	/// </summary>
	public void UpdateAllItem()
	{
		for( int _index = 0; _index < this.itemList.Count; ++_index )
		{
			int					_dataID		= this.itemList[_index].GetDataID();
			int					_dataIndex	= this.itemDataList.FindIndex( ( ScrollViewItemBase.DataBase e ) => { return e.dataID == _dataID; } );
			this.itemList[_index].SetData( this.itemDataList[_dataIndex] );
		}
	}

	/// <summary>
	/// Only items currently placed under the wrap content can be found; for any other ID this
	/// returns without moving. Requires a UICenterOnChild on the wrap content.
	/// </summary>
	public void CenterOn( int _dataID )
	{
		int	_itemListIndex	= this.itemList.FindIndex( ( ScrollViewItemBase e ) => { return e.GetDataID() == _dataID; } );
		if( -1 == _itemListIndex )
		{
			return;
		}

		this.centerOnChild.CenterOn( this.itemList[_itemListIndex].transform );
	}

	/// <summary>
	/// Jumps by computing where the target would sit from its data index, moving so that spot lands
	/// at the clip center, then refreshing. The final CenterOn lets UICenterOnChild settle on the
	/// item and fire onCenter.
	/// </summary>
	public void CenterOnDirectly( int _dataID )
	{
		this.ignoreSetData		= true;
		this.ResetPosition();

		Vector3	_targetLocalPos	= this.GetItemVirtualLocalPos( _dataID );
		float	_amount			= this.GetAmountForSortOnCenter( _targetLocalPos );

		this.Move( _amount );

		this.ignoreSetData	= false;
		this.UpdateAllItem();

		this.CenterOn( _dataID );
	}

	/// <summary>
	/// The step is bounded by itemDataList and uses the index last reported by onCenter.
	/// </summary>
	public void CenterOnPrev()
	{
		int	_tgtDataIndex	= this.curCenterDataIndex - 1;
		if( _tgtDataIndex < 0 )
		{
			return;
		}

		int	_tgtDataID	= this.itemDataList[_tgtDataIndex].dataID;
		this.CenterOnDirectly( _tgtDataID );
	}

	public void CenterOnNext()
	{
		int	_tgtDataIndex	= this.curCenterDataIndex + 1;
		if( this.itemDataList.Count - 1 < _tgtDataIndex )
		{
			return;
		}

		int	_tgtDataID	= this.itemDataList[_tgtDataIndex].dataID;
		this.CenterOnDirectly( _tgtDataID );
	}

	public Vector3 GetScrollBeginPos()
	{
		return	this.scrollBeginPos;
	}

	/// <summary>
	/// The direction is chosen by comparing data IDs with the smallest fully shown ID, so this
	/// relies on IDs increasing along the list. An ID at or before it aligns the item to the top or
	/// left edge; a later ID aligns it to the bottom or right edge.
	/// </summary>
	public void SortToShowPerfectly( int _dataID )
	{
		// 既に表示されているなら帰す。
		if( true == this.IsItemShownPerfectly( _dataID ) )
		{
			return;
		}

		this.ignoreSetData	= true;

		GetAmountForSortToClipArea	_getAmountForSortToClipAreaMethod	= null;
		// Requires at least one item that is fully inside the clip area.
		int							_displayedDataID					= this.GetFirstItemDataOfShownPerfectly().dataID;

		if( true == this.IsVertical() )
		{
			if( _dataID <= _displayedDataID )
			{
				_getAmountForSortToClipAreaMethod	= this.GetAmountForSortToClipAreaTop;
			}
			else
			{
				_getAmountForSortToClipAreaMethod	= this.GetAmountForSortToClipAreaBottom;
			}
		}
		else
		{
			if( _dataID <= _displayedDataID )
			{
				_getAmountForSortToClipAreaMethod	= this.GetAmountForSortToClipAreaLeft;
			}
			else
			{
				_getAmountForSortToClipAreaMethod	= this.GetAmountForSortToClipAreaRight;
			}
		}

		this.ResetPosition();

		Vector3	_target	= this.GetItemVirtualLocalPos( _dataID );
		float	_amount	= _getAmountForSortToClipAreaMethod( _target );

		this.Move( _amount );

		this.ignoreSetData	= false;
		this.UpdateAllItem();
	}

	/// <summary>
	/// After stepping from the origin, RestrictWithinBounds clamps instantly, on the scroll axis
	/// only, so the view stays inside the content.
	/// </summary>
	public void MoveDirectly( Vector3 _scrollViewPos )
	{
		this.ignoreSetData	= true;
		this.ResetPosition();

		float	_amount	= 0.0f;
		if( true == this.IsVertical() )
		{
			_amount	= _scrollViewPos.y - this.GetScrollViewPos().y;
		}
		else
		{
			_amount	= _scrollViewPos.x - this.GetScrollViewPos().x;
		}

		this.Move( _amount );

		bool	_vertical	= this.IsVertical();
		scrollView.RestrictWithinBounds( true, !_vertical, _vertical );

		this.ignoreSetData	= false;
		this.UpdateAllItem();
	}

	/// <summary>
	/// Used for the visibility tests and edge-alignment amounts, while layout spacing uses
	/// GetItemSize; a subclass can make an item's visible extent differ from its slot size.
	/// </summary>
	protected virtual int GetItemVisualSize()
	{
		return	this.GetItemSize();
	}

	/// <summary>
	/// Each call creates a fresh pool parent and fills it with inactive items. An earlier pool is
	/// destroyed first, with the items shown from it, so none stays in the scene or in itemList.
	/// </summary>
	private void InitItemPool()
	{
		if( null != this.poolItemParent )
		{
			this.RestoreItemPool();
			this.itemList	= null;
			Destroy( this.poolItemParent.gameObject );
		}

		this.poolItemParent							= (new GameObject()).transform;
		this.poolItemParent.parent					= this.transform;
		this.poolItemParent.transform.localPosition	= Vector3.zero;
		this.poolItemParent.transform.localScale	= Vector3.one;
		this.poolItemParent.name					= "ItemPool";

		this.itemPool	= new List<PoolItemInfo>();

		PoolItemInfo	_poolItemInfo	= null;

		for( int _index = 0; _index < this.itemPoolSize; ++_index )
		{
			_poolItemInfo						= this.CreatePoolItem( this.poolItemParent );
			( _poolItemInfo.item ).gameObject.SetActive( false );

			this.itemPool.Add( _poolItemInfo );
		}
	}

	private PoolItemInfo CreatePoolItem( Transform _parent )
	{
		// The prefab must carry a ScrollViewItemBase component.
		ScrollViewItemBase	_item	= Instantiate( this.itemPrefab ).GetComponent<ScrollViewItemBase>();
		this.AttachItem( _item.transform, _parent );

		return	new PoolItemInfo( _item );
	}

	private void RestoreItemPool()
	{
		if( null == this.itemList )
		{
			return;
		}

		for( int _index = 0; _index < this.itemList.Count; ++_index )
		{
			this.PushItem( this.itemList[_index] );
		}
	}

	/// <summary>
	/// The item must have come from this pool. It is parked back under the pool parent, hidden and
	/// marked free.
	/// </summary>
	private void PushItem( ScrollViewItemBase _item )
	{
		int	_setIndex	= this.itemPool.FindIndex( ( PoolItemInfo e ) => { return e.item == _item; } );
		if( -1 == _setIndex )
		{
			LogWrapper.LogError( "PushItem -> -1 == _index" );
		}

		this.AttachItem( this.itemPool[_setIndex].item.transform, this.poolItemParent );
		( this.itemPool[_setIndex].item ).gameObject.SetActive( false );

		this.itemPool[_setIndex].isUsing	= false;
	}

	/// <summary>
	/// Reuses the first free entry, or creates and adds a new one when all are in use, so the pool
	/// only grows.
	/// </summary>
	private ScrollViewItemBase PopItem()
	{
		int	_getIndex	= this.itemPool.FindIndex( ( PoolItemInfo e ) => { return !e.isUsing; } );

		PoolItemInfo	_poolItemInfo	= null;
		if( -1 == _getIndex )
		{
			_poolItemInfo	= this.CreatePoolItem( this.poolItemParent );
			this.itemPool.Add( _poolItemInfo );
		}
		else
		{
			_poolItemInfo	= this.itemPool[_getIndex];
		}

		( _poolItemInfo.item ).gameObject.SetActive( true );

		_poolItemInfo.isUsing	= true;

		return	_poolItemInfo.item;
	}

	private float GetItemVisualHalfSize()
	{
		return	this.GetItemVisualSize() * 0.5f;
	}

	private int GetItemSize()
	{
		return	this.wrapContent.itemSize;
	}

	private float GetItemHalfSize()
	{
		return	this.GetItemSize() * 0.5f;
	}

	/// <summary>
	/// Puts an item's position into the wrap content's local space, the same space the clip edge
	/// helpers return.
	/// </summary>
	private Vector3 GetItemLocalPosBasedWrapContent( Transform _item )
	{
		return	this.wrapContent.transform.InverseTransformPoint( _item.position );
	}

	private int GetItemIndex( int _dataID )
	{
		return	this.itemList.FindIndex( ( ScrollViewItemBase e ) => { return e.data.dataID == _dataID; } );
	}

	/// <summary>
	/// True when the item lies wholly between the clip edges, widened by _softness. Example: clip
	/// from -200 to 200, half size 50 and softness 0; an item at y 150 spans 100..200 and passes,
	/// while one at y 160 reaches 210 and fails. An item that isn't placed returns false.
	/// </summary>
	public bool IsItemShown( int _dataID, float _softness )
	{
		int	_itemListIndex	= this.GetItemIndex( _dataID );
		if( -1 == _itemListIndex )
		{
			return	false;
		}

		bool	_result	= false;

		Vector3	_tgtLocalPos	= this.GetItemLocalPosBasedWrapContent( this.itemList[_itemListIndex].transform );

		if( true == this.IsVertical() )
		{
			float	_itemTop	= _tgtLocalPos.y - this.GetItemVisualHalfSize();
			float	_itemBottom	= _tgtLocalPos.y + this.GetItemVisualHalfSize();
			if( this.GetClipAreaBottomBasedWrapContent() - _softness <= _itemTop && _itemBottom <= this.GetClipAreaTopBasedWrapContent() + _softness )
			{
				_result	= true;
			}
		}
		else
		{
			float _itemLeft		= _tgtLocalPos.x - this.GetItemVisualHalfSize();
			float	_itemRight	= _tgtLocalPos.x + this.GetItemVisualHalfSize();
			if( this.GetClipAreaLeftBasedWrapContent() - _softness <= _itemLeft && _itemRight <= this.GetClipAreaRightBasedWrapContent() + _softness )
			{
				_result	= true;
			}
		}

		return	_result;
	}

	public bool IsItemShownPerfectly( int _dataID )
	{
		return	this.IsItemShown( _dataID, 0.0f );
	}

	delegate float GetAmountForSortToClipArea( Vector3 _targetLocalPos );

	/// <summary>
	/// Each of these four returns the move that puts the item's edge on the matching clip edge. Top
	/// example: clip top 200, target y -300 and half size 50 give 200 - (-250) = 450, after which
	/// the item spans 100..200.
	/// </summary>
	private float GetAmountForSortToClipAreaLeft( Vector3 _targetLocalPos )
	{
		return	this.GetClipAreaLeftBasedWrapContent() - ( _targetLocalPos.x - this.GetItemVisualHalfSize() );
	}

	private float GetAmountForSortToClipAreaRight( Vector3 _targetLocalPos )
	{
		return	this.GetClipAreaRightBasedWrapContent() - ( _targetLocalPos.x + this.GetItemVisualHalfSize() );
	}

	private float GetAmountForSortToClipAreaTop( Vector3 _targetLocalPos )
	{
		return	this.GetClipAreaTopBasedWrapContent() - ( _targetLocalPos.y + this.GetItemVisualHalfSize() );
	}

	private float GetAmountForSortToClipAreaBottom( Vector3 _targetLocalPos )
	{
		return	this.GetClipAreaBottomBasedWrapContent() - ( _targetLocalPos.y - this.GetItemVisualHalfSize() );
	}

	private Vector4 GetClipRegion()
	{
		UIPanel	_uipanel	= this.scrollView.GetComponent<UIPanel>();

		// finalClipRegion is center x, center y, width, height; with soft-border padding on a soft
		// clip, the softness is removed from the width and height.
		Vector4	_result	= _uipanel.finalClipRegion;

		if( true == _uipanel.softBorderPadding && UIDrawCall.Clipping.SoftClip == _uipanel.clipping)
		{
			_result.z	-= _uipanel.clipSoftness.x;
			_result.w	-= _uipanel.clipSoftness.y;
		}

		return	_result;
	}

	virtual protected void OnEnable()
	{
		// Coroutines stop when the object is disabled, so they are restarted here; each is stopped
		// first so no second copy runs.
		if( true == this.itemScaleAct && null != this.itemList )
		{
			base.StopCoroutine( "ActItemScale" );
			base.StartCoroutine( "ActItemScale" );
		}

		if( true == this.itemDistanceAct && null != this.itemList )
		{
			base.StopCoroutine( "ActItemDistance" );
			base.StartCoroutine( "ActItemDistance" );
		}
	}

	virtual protected void OnDisable() {}

	/// <summary>
	/// The ID must exist in itemDataList.
	/// </summary>
	private ScrollViewItemBase.DataBase GetData( int _dataID )
	{
		int	_dataIndex	= this.itemDataList.FindIndex( ( ScrollViewItemBase.DataBase e ) => { return e.dataID == _dataID; } );
		return	this.itemDataList[_dataIndex];
	}

	private ScrollViewItemBase.DataBase GetFirstItemDataOfShownPerfectly()
	{
		// Needs at least one fully shown item; sorting by ascending ID makes the first entry the
		// smallest shown ID.
		List<ScrollViewItemBase>	_shownItemList	= this.itemList.FindAll( ( ScrollViewItemBase e ) => { return this.IsItemShownPerfectly( e.GetDataID() ); } );
		_shownItemList.Sort( ( ScrollViewItemBase _a, ScrollViewItemBase _b ) =>
		{
			return	_a.GetDataID() - _b.GetDataID();
		} );

		return	_shownItemList[0].data;
	}

	private IEnumerator ActItemScale()
	{
		while( true )
		{
			int		_itemCount	= this.itemList.Count;
			for( int _index = 0; _index < _itemCount; ++_index ) 
			{
				// アイテムのスケール計算
				Transform	_scaleTarget	= this.itemList[_index].GetScaleTarget();

				float		distAbs			= 0.0f;
				if( true == this.IsVertical() )
				{
					// Distance is measured from world zero on the scroll axis.
					distAbs	= Mathf.Abs( _scaleTarget.transform.position.y );
				}
				else
				{
					distAbs	= Mathf.Abs( _scaleTarget.transform.position.x );
				}

				float	_scale	= 0.0f;
				if( distAbs < this.distLimit )
				{
					// Inside distLimit the scale comes from EasingUtil.QuadIn, given how far
					// inside the limit the item is, 1, scaleMax and distLimit, then multiplied by
					// scaleFactor.
					_scale	= EasingUtil.QuadIn( this.distLimit - distAbs, 1.0f, this.scaleMax, this.distLimit ) * this.scaleFactor;
				}
				else
				{
					_scale	= this.scaleFactor;
				}

				this.itemList[_index].SetScale( _scale );
			}

			yield return	null;
		}
	}

	private IEnumerator ActItemDistance()
	{
		// Both marks are read once when the coroutine starts, so later moves of the marks aren't
		// picked up until it is restarted.
		Vector3	_centerPos				= this.centerMark.position;
		float	_maxItemDistanceInverse	= 1.0f / Math.Abs( _centerPos.x - this.maxDistanceMark.position.x );
		float	_moveRate				= 0.0f;
		while( true )
		{
			int		_itemCount	= this.itemList.Count;
			for( int _index = 0; _index < _itemCount; ++_index )
			{
				// アイテムの位置計算
				_moveRate	= Math.Abs( this.itemList[_index].transform.position.x - _centerPos.x ) * _maxItemDistanceInverse;
				if( 1.0f < _moveRate )
				{
					_moveRate	= 1.0f;
				}

				if( this.itemList[_index].transform.position.x < _centerPos.x )
				{
					this.itemList[_index].MoveVisualToLeft( _moveRate );
				}
				else
				{
					this.itemList[_index].MoveVisualToRight( _moveRate );
				}
			}

			yield return	null;
		}
	}

	/// <summary>
	/// Runs the pending initial centering once, then clears the pending index.
	/// </summary>
	private void CenterOn_Init()
	{
		if( -1 != this.dataIndexForCenterOn )
		{
			this.CenterOnDirectly( this.itemDataList[this.dataIndexForCenterOn].dataID );
			this.dataIndexForCenterOn	= -1;
		}
	}

	/// <summary>
	/// The center is the midpoint of the panel's bottom-left (corner 0) and top-right (corner 2)
	/// corners, taken from the wrap content's parent and converted into wrap content space.
	/// </summary>
	private Vector3 GetCenterLocalPos()
	{
		Vector3	_bottomLeftBaseWrapContent	= this.GetClipAreaBottomLeftBaseWrapContent();
		Vector3	_topRightBaseWrapContent	= this.GetClipAreaTopRightBaseWrapContent();

		return	Vector3.Lerp( _bottomLeftBaseWrapContent, _topRightBaseWrapContent, 0.5f );
	}

	private Vector3 GetClipAreaBottomLeftBaseWrapContent()
	{
		Vector3	_worldPos	= this.wrapContent.transform.parent.GetComponent<UIPanel>().worldCorners[0];

		return	this.wrapContent.transform.InverseTransformPoint( _worldPos );
	}

	private Vector3 GetClipAreaTopRightBaseWrapContent()
	{
		Vector3	_worldPos	= this.wrapContent.transform.parent.GetComponent<UIPanel>().worldCorners[2];

		return	this.wrapContent.transform.InverseTransformPoint( _worldPos );
	}

	private float GetClipAreaLeftBasedWrapContent()
	{
		return	this.GetClipAreaBottomLeftBaseWrapContent().x;
	}

	private float GetClipAreaRightBasedWrapContent()
	{
		return	this.GetClipAreaTopRightBaseWrapContent().x;
	}

	private float GetClipAreaTopBasedWrapContent()
	{
		return	this.GetClipAreaTopRightBaseWrapContent().y;
	}

	private float GetClipAreaBottomBasedWrapContent()
	{
		return	this.GetClipAreaBottomLeftBaseWrapContent().y;
	}

	private float GetAmountForSortOnCenter ( Vector3 _targetLocalPos )
	{
		Vector3	_centerLocalPos	= this.GetCenterLocalPos();

		float	_result	= 0.0f;

		if( true == this.IsVertical() )
		{
			_result	= _centerLocalPos.y - _targetLocalPos.y;
		}
		else
		{
			_result	= _centerLocalPos.x - _targetLocalPos.x;
		}

		return	_result;
	}

	/// <summary>
	/// Corner 1 is the panel's top-left. Vertically this is true when the last item's upper edge is
	/// at or above the clip top. Horizontally it is true when the last item's left edge is at or
	/// left of the clip left. A last item that isn't placed gives false.
	/// </summary>
	private bool IsLastItemOutsideMin()
	{
		int	_lastDataID	= this.itemDataList[this.itemDataList.Count - 1].dataID;

		int	_itemListIndex	= this.itemList.FindIndex( ( ScrollViewItemBase e ) => { return e.GetDataID() == _lastDataID; } );
		if( -1 == _itemListIndex )
		{
			return	false;
		}

		Vector3	_lastItemLocalPos	= this.itemList[_itemListIndex].transform.localPosition;

		Vector3	_itemAreaLimitMinBasedWrapContent	= this.wrapContent.transform.parent.GetComponent<UIPanel>().worldCorners[1];
		_itemAreaLimitMinBasedWrapContent	= this.wrapContent.transform.InverseTransformPoint( _itemAreaLimitMinBasedWrapContent );

		if( true == this.IsVertical() )
		{
			float	_lastItemEdge	= _lastItemLocalPos.y + this.GetItemHalfSize();

			return	_itemAreaLimitMinBasedWrapContent.y <= _lastItemEdge;
		}
		else
		{
			float	_lastItemEdge	= _lastItemLocalPos.x - this.GetItemHalfSize();

			return	_lastItemEdge <= _itemAreaLimitMinBasedWrapContent.x;
		}
	}

	/// <summary>
	/// Aligns the last item against corner 3 (bottom-right): vertically its lower edge meets the
	/// clip bottom, and horizontally its right edge meets the clip right. It relies on item
	/// localPosition being in wrap content space, since items are its children.
	/// </summary>
	private void AttachToMax()
	{
		int	_lastDataID	= this.itemDataList[this.itemDataList.Count - 1].dataID;

		int	_itemListIndex	= this.itemList.FindIndex( ( ScrollViewItemBase e ) => { return e.GetDataID() == _lastDataID; } );
		if( -1 == _itemListIndex )
		{
			return;
		}

		Vector3	_itemAreaLimitMaxBasedWrapContent	= this.wrapContent.transform.parent.GetComponent<UIPanel>().worldCorners[3];
		_itemAreaLimitMaxBasedWrapContent	= this.wrapContent.transform.InverseTransformPoint( _itemAreaLimitMaxBasedWrapContent );

		if( true == this.IsVertical() )
		{
			float	_itemAreaLimitMaxFix	= _itemAreaLimitMaxBasedWrapContent.y + this.GetItemHalfSize();
			float	_offset					= _itemAreaLimitMaxFix - this.itemList[_itemListIndex].transform.localPosition.y;

			this.Move( _offset );
		}
		else
		{
			float	_itemAreaLimitMaxFix	= _itemAreaLimitMaxBasedWrapContent.x - this.GetItemHalfSize();
			float	_offset					= _itemAreaLimitMaxFix - this.itemList[_itemListIndex].transform.localPosition.x;

			this.Move( _offset );	
		}
	}

	private void SetBeginPosition()
	{
		Bounds	_bounds			= this.scrollView.bounds;
		Vector3	_beginPosition	= Vector3.zero;

		Vector4	_clipRegion	= this.GetClipRegion();
		// Center y plus half the height is the clip's top edge. Example: y 0 and height 400 give
		// 200; with content bounds topping at 250, the view moves by -50 so the content top meets
		// the clip top. Only Y is adjusted.
		float	_regionCenter	= _clipRegion.y + _clipRegion.w * 0.5f;

		_beginPosition	= new Vector3( 0.0f, _regionCenter - _bounds.max.y, 0.0f );

		this.scrollView.MoveRelative( _beginPosition );
		this.scrollBeginPos	= this.GetScrollViewPos();

		this.SetScrollbarValue( 0 );
	}

	private void ResetPosition()
	{
		// Springs are disabled so no running animation pulls the view away from the origin.
		this.scrollView.DisableSpring();

		Vector3	_offset	= this.originScrollViewLocalPos - this.GetScrollViewPos();
		this.scrollView.MoveRelative( _offset );

		Transform	_itemTrans;
		int	_itemTransCount	= this.wrapContent.transform.childCount;
		// Every wrap child goes back to its slot and is reactivated before re-sorting. With an
		// item size of 100, child 2 goes to y -200 vertically or x 200 horizontally.
		for( int _itemTransIndex = 0; _itemTransIndex < _itemTransCount; ++_itemTransIndex )
		{
			_itemTrans	= this.wrapContent.transform.GetChild( _itemTransIndex );

			if( true == this.IsVertical() )
			{
				_itemTrans.localPosition	= new Vector3( 0.0f, -_itemTransIndex * this.GetItemSize(), 0.0f );
			}
			else
			{
				_itemTrans.localPosition	= new Vector3( _itemTransIndex * this.GetItemSize(), 0.0f, 0.0f );
			}

			_itemTrans.gameObject.SetActive( true );
		}

		this.wrapContent.SortBasedOnScrollMovement();
	}

	private void Move( float _amount )
	{
		// The step is one item size in the sign of the amount. A zero amount never enters the
		// loop, so the step computed from 0/0 is never used.
		float	_stepValue	= _amount / Mathf.Abs( _amount ) * this.GetItemSize();

		// 0になるまで繰り返す。
		while( 0.0f < ( Mathf.Abs( _amount ) ) )
		{
			// 端数を考慮するため、ガードを付ける。
			if( Mathf.Abs( _amount ) < Mathf.Abs( _stepValue ) )
			{
				// Example: 250 with size 100 moves 100, then 100, then 50, so each MoveRelative
				// stays within one item and the wrap content can recycle items step by step.
				_stepValue	= _amount;
			}

			if( true == this.IsVertical() )
			{
				this.scrollView.MoveRelative( new Vector3( 0.0f, _stepValue, 0.0f ) );
			}
			else
			{
				this.scrollView.MoveRelative( new Vector3( _stepValue, 0.0f, 0.0f ) );
			}

			_amount	-= _stepValue;
		}

		this.UpdateScrollbar( true );
	}

	private void Move( Vector3 _targetPos )
	{
		float	_amount	= 0.0f;
		if( true == this.IsVertical() )
		{
			_amount	= _targetPos.y - this.GetScrollViewPos().y;

		}
		else
		{
			_amount	= _targetPos.x - this.GetScrollViewPos().x;
		}

		this.Move( _amount );
	}

	virtual public void OnClick_Item( int _itemRealIndex, ScrollViewItemBase.DataBase _data ) {}

	/// <summary>
	/// Polls each frame until the wrap content reports its first pass is done. Then it creates
	/// items, hooks centering, applies the pending center and sort targets in that order, and
	/// starts the optional coroutines.
	/// </summary>
	private IEnumerator Init_Coroutine()
	{
		while( true )
		{
			if( false == this.wrapContent.mFirstTime )
			{
				break;
			}

			yield return	null;
		}
		this.onBeforeCreatingItems();
		this.CreateItems();

		this.centerOnChild	= this.wrapContent.GetComponent<UICenterOnChild>();
		if( null != this.centerOnChild )
		{
			this.centerOnChild.onCenter	= ( GameObject _centeredObject ) =>
			{
				ScrollViewItemBase	_centerItem				= _centeredObject.GetComponent<ScrollViewItemBase>();

				this.curCenterDataIndex	= this.itemDataList.FindIndex( ( ScrollViewItemBase.DataBase e ) => { return e.dataID == _centerItem.GetDataID(); } );

				this.onFocusItem( _centerItem );
			};
		}
		if( -1 != this.dataIndexForCenterOn )
		{
			this.CenterOn_Init();
		}

		if( -1 != this.dataIdForSort )
		{
			this.SortToShowPerfectly( this.dataIdForSort );
			this.dataIdForSort	= -1;
		}

		if( true == this.itemScaleAct )
		{
			base.StartCoroutine( "ActItemScale" );
		}

		if( true == this.itemDistanceAct )
		{
			base.StartCoroutine( "ActItemDistance" );
		}
	}

	/// <summary>
	/// Gives where the item for an ID would sit, measured from the first placed item and the data
	/// index, even when no placed item shows that row. Example: first item at y 0, size 100, index
	/// 7 vertically gives y -700.
	/// </summary>
	private Vector3 GetItemVirtualLocalPos( int _dataID )
	{
		int	_dataIndex	= this.itemDataList.FindIndex( ( ScrollViewItemBase.DataBase e ) => { return e.dataID == _dataID; } );

		Vector3	_targetLocalPos	= Vector3.zero;
		Vector3	_firstLocalPos	= this.itemList[0].transform.localPosition;
		if( true == this.IsVertical() )
		{
			_targetLocalPos	= _firstLocalPos - new Vector3( 0, this.GetItemSize() * _dataIndex, 0 );
		}
		else
		{
			_targetLocalPos	= _firstLocalPos + new Vector3( this.GetItemSize() * _dataIndex, 0, 0 );
		}

		return	_targetLocalPos;
	}

	private void AttachItem( Transform _item, Transform _parent )
	{
		_item.parent		= _parent;
		_item.localPosition	= Vector3.zero;
		_item.localScale	= Vector3.one;
	}

	private void CreateItems()
	{
		if( null == this.itemList )
		{
			this.itemList	= new List<ScrollViewItemBase>();
		}

		// When the data shrinks, surplus items are returned from the end. When it grows, at most
		// GetMaxItemNum new items are added per call. The two-digit names from the loop index give
		// the order SortAlphabetically uses.
		int	_gap	= this.itemDataList.Count - this.itemList.Count;
		if( _gap < 0 )
		{
			int	_num	= this.itemList.Count - this.itemDataList.Count;
			for( int _index = 0; _index < _num; ++_index )
			{
				int	_lastIndex	= this.itemList.Count - 1;
				this.PushItem( this.itemList[_lastIndex] );
				this.itemList.RemoveAt( _lastIndex );
			}
		}
		else
		{
			int				_max					= this.GetMaxItemNum();
			int				_num					= this.itemDataList.Count - this.itemList.Count;
			ScrollViewItemBase	_scrollViewItemBase	= null;
			for( int _index = 0; _index < _num; ++_index )
			{
				if( _max <= _index )
				{
					break;
				}

				_scrollViewItemBase	= this.PopItem();
				this.AttachItem( _scrollViewItemBase.transform, this.wrapContent.transform );

				_scrollViewItemBase.name	= string.Format( "{0:00}", _index );

				_scrollViewItemBase.Init( _index , this );

				this.itemList.Add( _scrollViewItemBase );
			}
		}

		UIDragScrollView _uiDragScrollView = null;

		for( int _index = 0; _index < this.itemList.Count; ++_index )
		{
			_uiDragScrollView = this.itemList[_index].GetComponent<UIDragScrollView>();

			if( null != _uiDragScrollView )
			{
				// Drags that start on an item then scroll this view.
				_uiDragScrollView.scrollView = this.scrollView;
			}
		}

		this.InitWrapContent();
	}

	private void InitWrapContent()
	{
		////////////////////////////////////////
		// 縦スクロールの場合と横スクロールの場合で
		// 要素の並びが逆のため、下記のように
		// minIndexとmaxIndexを設定。
		if( true == this.IsVertical() )
		{
			// ※縦スクロールの場合
			this.wrapContent.minIndex	= -1 * ( ( 0 < this.itemDataList.Count - 1 ) ? this.itemDataList.Count - 1 : 1 );
			// Example: 10 rows vertically give indices -9..0; a single row gives -1..0.
			// OnUpdateListItem takes the absolute value of the data index to map the negative
			// indices back to rows.
			this.wrapContent.maxIndex	= 0;
		}
		else
		{
			// ※横スクロールの場合
			this.wrapContent.minIndex	= 0;
			this.wrapContent.maxIndex	= this.itemDataList.Count - 1;
		}

		this.wrapContent.onInitializeItem	= OnUpdateListItem;
		this.wrapContent.SortAlphabetically();

		if( true == this.IsAllItemInClipArea() )
		{
			// Only ever set to true here; it stays set if the data later grows.
			this.scrollView.disableDragIfFits	= true;
		}
	}

	private bool IsVertical()
	{
		return	UIScrollView.Movement.Vertical == this.scrollView.movement;
	}

	private bool IsAllItemInClipArea()
	{
		// Example: 5 items of 100 against a clip length of 600 gives 500 <= 600, so everything
		// fits.
		float	_itemAllSize	= this.itemDataList.Count * this.GetItemSize();

		return	_itemAllSize <= this.GetClipAreaSize();
	}

	private float GetClipAreaSize()
	{
		float	_result	= 0.0f;

		if( true == this.IsVertical() )
		{
			_result	= this.wrapContent.GetComponentInParent<UIPanel>().finalClipRegion.w;
		}
		else
		{
			_result	= this.wrapContent.GetComponentInParent<UIPanel>().finalClipRegion.z;
		}

		return	_result;
	}

	/// <summary>
	/// The clip length in whole items plus 4. Example: 600/100 gives 6, so 10.
	/// </summary>
	private int GetMaxItemNum()
	{
		int	_result	= ( int )( this.GetClipAreaSize() / this.GetItemSize() );
		_result+=4;		// 内外判定の不具合が起きた際の補填値。

		return	_result;
	}

	/// <summary>
	/// The callback's real index is used as an index into itemList, which relies on itemList
	/// matching the wrap content's child order. A data index beyond the data count leaves that item
	/// unchanged.
	/// </summary>
	private void OnUpdateListItem( GameObject _item, int _realIndex, int _dataIndex )
	{
		int	_targetDataIndex	= Mathf.Abs( _dataIndex );
		if( this.itemDataList.Count <= _targetDataIndex )
		{
			return;
		}

		if( true == this.ignoreSetData )
		{
			this.itemList[_realIndex].SetBaseData( this.itemDataList[_targetDataIndex] );
		}
		else
		{
			this.itemList[_realIndex].SetData( this.itemDataList[_targetDataIndex] );
		}
	}

	private class	PoolItemInfo
	{
		public	bool					isUsing;
		public	ScrollViewItemBase		item;

		public PoolItemInfo( ScrollViewItemBase _item )
		{
			this.item	= _item;
			this.isUsing	= false;
		}
	}
}
