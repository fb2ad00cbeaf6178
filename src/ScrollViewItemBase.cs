/*
 * Base behaviour for scroll view items: it holds a data record, a wrap index and its owning scroll
 * view, and it can scale itself and slide its direct children sideways. Call Init first. When
 * moveLimitMark is set, Init records the travel limit and snapshots each direct child with its
 * local position. The left and right methods then turn a rate into an x offset that MoveVisual
 * applies to those children.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class ScrollViewItemBase : MonoBehaviour
{
    #region variable
    // MOVE
    [SerializeField]
    private Transform                   moveLimitMark;                      // 최대 이동 거리
    List<Transform>                     children = new List<Transform>();   // 자식 아이템
    List<Vector3>                       childrenOriginLocalPos = new List<Vector3>();   // 자식 아이템
    float                               moveLimit;                          // 최대이동 거리 (위에 moveLimitMark로 마킹)
    float                               curMoveX = 0.0f;                    // 현재 이동한 x 값

    public DataBase                     data;                               // 데이터

    protected ScrollViewBase            scrollView;                         // 속해 있는 스크롤 뷰

    #endregion

    #region virtual methods

    public virtual void SetData(DataBase _data)
    {
        data = _data;
    }

    public virtual void SetScale(float _scaleFactor)
    {
        Transform scaleTarget = GetScaleTarget();
        // Applies the same factor to all three axes of whatever GetScaleTarget returns, which
        // subclasses may override.
        scaleTarget.transform.localScale = Vector3.one * _scaleFactor;
    }

    /// <summary>
    /// Get ItemBase UI Object's Transform
    /// </summary>
    public virtual Transform GetScaleTarget()
    {
        return this.transform;
    }

    #endregion

    #region local methods

    public int WrapIndex { get; set; }

    public void SetBaseData(DataBase _data)
    {
        data = _data;
    }

    public void Init(int _wrapIndex, ScrollViewBase _scrollView)
    {
        WrapIndex = _wrapIndex;
        scrollView = _scrollView;

        // moveLimit 설정
        if (null != moveLimitMark)
        {
            // Only the size of the mark's x is kept; the left and right methods supply the sign.
            moveLimit = Mathf.Abs(this.moveLimitMark.localPosition.x);

            // children 추가
            Transform childTransform = null;
            // The lists are appended to, not cleared, so each Init call adds the children again.
            for (int i = 0; i < this.transform.childCount; i++)
            {
                childTransform = this.transform.GetChild(i);

                children.Add(childTransform);
                childrenOriginLocalPos.Add(childTransform.localPosition);
            }
        }
    }

    public int GetDataID()
    {
        // data must first be set through SetData or SetBaseData, or this dereferences null.
        return data.dataID;
    }

    public void MoveVisualToLeft(float _rate)
    {
        // With moveLimit 50 and rate 0.4 the offset is -20. Without a mark, moveLimit stays 0 and
        // every offset is 0.
        float moveX = -1.0f * moveLimit * _rate;

        MoveVisual(moveX);
    }

    public void MoveVisualToRight(float _rate)
    {
        float moveX = moveLimit * _rate;

        MoveVisual(moveX);
    }

    protected virtual void MoveVisual(float _moveX)
    {
        // curMoveX starts at 0, so a first call with offset 0 does nothing.
        if (curMoveX == _moveX)
        {
            return;
        }

        curMoveX = _moveX;

        float toX = 0.0f;
        for (int i = 0; i < children.Count; i++)
        {
            // The offset is measured from the snapshot, not added to the current x, so repeated
            // calls never drift.
            toX = childrenOriginLocalPos[i].x + _moveX;
            children[i].localPosition = new Vector3(toX, children[i].localPosition.y, children[i].localPosition.z);
        }
    }

    #endregion

    public class DataBase
    {
        public int dataID;
        public DataBase(int _dataID)
        {
            this.dataID = _dataID;
        }
    }


}
