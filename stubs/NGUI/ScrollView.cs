// Stand-in for NGUI's clipped panel and scrolling list (UIPanel, UIDrawCall.Clipping, UIScrollView,
// UIWrapContent, UICenterOnChild, UIDragScrollView). Geometry is plain local units; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping
    {
        None,
        SoftClip,
    }
}

public class UIPanel : MonoBehaviour
{
    public int depth = 0;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    /// <summary>Clip area in the panel's local space: center x, y and size z, w.</summary>
    public Vector4 baseClipRegion = Vector4.zero;
    public Vector2 clipSoftness = Vector2.zero;
    public bool softBorderPadding = true;

    private Vector2 mClipOffset = Vector2.zero;

    /// <summary>Raised whenever the clip offset changes (the content scrolled).</summary>
    public System.Action onClipMove;

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; onClipMove?.Invoke(); }
    }

    public Vector4 finalClipRegion
    {
        get { return new Vector4(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y, baseClipRegion.z, baseClipRegion.w); }
    }

    /// <summary>Corners of the clip area in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 _r = finalClipRegion;
            float _x0 = _r.x - _r.z * 0.5f, _x1 = _r.x + _r.z * 0.5f;
            float _y0 = _r.y - _r.w * 0.5f, _y1 = _r.y + _r.w * 0.5f;
            return new Vector3[]
            {
                transform.TransformPoint(new Vector3(_x0, _y0, 0f)),
                transform.TransformPoint(new Vector3(_x0, _y1, 0f)),
                transform.TransformPoint(new Vector3(_x1, _y1, 0f)),
                transform.TransformPoint(new Vector3(_x1, _y0, 0f)),
            };
        }
    }

    public Vector2 GetViewSize()
    {
        return new Vector2(baseClipRegion.z, baseClipRegion.w);
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool disableDragIfFits = false;
    /// <summary>Nothing here scrolls with momentum, so this is never raised.</summary>
    public OnDragNotification onMomentumMove;

    /// <summary>
    /// The content in this object's local space: each child of a wrap content below takes one
    /// item-size cell along the scrolling axis.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            bool _vertical = Movement.Vertical == movement;
            Vector3 _min = Vector3.zero, _max = Vector3.zero;
            bool _first = true;
            foreach (UIWrapContent _wrap in GetComponentsInChildren<UIWrapContent>())
            {
                for (int i = 0; i < _wrap.transform.childCount; ++i)
                {
                    Transform _child = _wrap.transform.GetChild(i);
                    if (!_child.gameObject.activeSelf)
                    {
                        continue;
                    }
                    Vector3 _p = transform.InverseTransformPoint(_child.position);
                    Vector3 _half = _vertical ? new Vector3(0f, _wrap.itemSize * 0.5f, 0f) : new Vector3(_wrap.itemSize * 0.5f, 0f, 0f);
                    Vector3 _lo = _p - _half, _hi = _p + _half;
                    if (_first)
                    {
                        _min = _lo;
                        _max = _hi;
                        _first = false;
                    }
                    _min = new Vector3(Mathf.Min(_min.x, _lo.x), Mathf.Min(_min.y, _lo.y), 0f);
                    _max = new Vector3(Mathf.Max(_max.x, _hi.x), Mathf.Max(_max.y, _hi.y), 0f);
                }
            }
            return new Bounds((_min + _max) * 0.5f, _max - _min);
        }
    }

    /// <summary>There is no spring here; nothing to stop.</summary>
    public void DisableSpring()
    {
    }

    /// <summary>Moves the content; the panel's clip area stays where it is in the world.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel _panel = GetComponent<UIPanel>();
        if (null != _panel)
        {
            _panel.clipOffset -= new Vector2(relative.x, relative.y);
        }
    }

    /// <summary>
    /// Moves the content back inside the clip area on the allowed axes; content smaller than the area
    /// goes to its left or top. True when it moved.
    /// </summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Bounds _b = bounds;
        Vector4 _r = GetComponent<UIPanel>().finalClipRegion;
        Vector3 _offset = Vector3.zero;
        if (horizontal)
        {
            _offset.x = Constrain(_b.min.x, _b.max.x, _r.x - _r.z * 0.5f, _r.x + _r.z * 0.5f, true);
        }
        if (vertical)
        {
            _offset.y = Constrain(_b.min.y, _b.max.y, _r.y - _r.w * 0.5f, _r.y + _r.w * 0.5f, false);
        }
        if (Vector3.zero == _offset)
        {
            return false;
        }
        MoveRelative(_offset);
        return true;
    }

    private static float Constrain(float _min, float _max, float _viewMin, float _viewMax, bool _toMin)
    {
        if (_max - _min <= _viewMax - _viewMin)
        {
            return _toMin ? _viewMin - _min : _viewMax - _max;
        }
        if (_viewMin < _min)
        {
            return _viewMin - _min;
        }
        if (_max < _viewMax)
        {
            return _viewMax - _max;
        }
        return 0f;
    }
}

/// <summary>
/// Lays its children out in a row (right from 0) or a column (down from 0), itemSize apart, and
/// moves children that scroll more than half the row away to the other end. Each laid out or moved
/// child is reported to onInitializeItem with its index in the sorted children and its real index
/// (position / itemSize: 0, 1, 2... in a row, 0, -1, -2... in a column), kept within
/// minIndex..maxIndex unless the two are equal.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public int minIndex = 0;
    public int maxIndex = 0;
    public OnInitializeItem onInitializeItem;

    /// <summary>True until Start has laid the children out once.</summary>
    public bool mFirstTime = true;

    private List<Transform> children = new List<Transform>();
    private UIPanel panel;

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        mFirstTime = false;
    }

    private UIPanel Panel
    {
        get
        {
            if (null == panel)
            {
                panel = GetComponentInParent<UIPanel>();
                if (null != panel)
                {
                    panel.onClipMove += WrapContent;
                }
            }
            return panel;
        }
    }

    private bool IsVertical()
    {
        UIScrollView _scroll = null == Panel ? null : Panel.GetComponent<UIScrollView>();
        return null != _scroll && UIScrollView.Movement.Vertical == _scroll.movement;
    }

    private float Axis(Vector3 _v)
    {
        return IsVertical() ? _v.y : _v.x;
    }

    /// <summary>Children in their current order along the scrolling axis (left to right, top to bottom).</summary>
    public void SortBasedOnScrollMovement()
    {
        GatherChildren();
        bool _vertical = IsVertical();
        children.Sort((Transform _a, Transform _b) => _vertical ? _b.localPosition.y.CompareTo(_a.localPosition.y) : _a.localPosition.x.CompareTo(_b.localPosition.x));
        ResetChildPositions();
    }

    public void SortAlphabetically()
    {
        GatherChildren();
        children.Sort((Transform _a, Transform _b) => string.CompareOrdinal(_a.name, _b.name));
        ResetChildPositions();
    }

    private void GatherChildren()
    {
        children.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            children.Add(transform.GetChild(i));
        }
    }

    private void ResetChildPositions()
    {
        bool _vertical = IsVertical();
        for (int i = 0; i < children.Count; ++i)
        {
            children[i].localPosition = _vertical ? new Vector3(0f, -i * itemSize, 0f) : new Vector3(i * itemSize, 0f, 0f);
            UpdateItem(children[i], i);
        }
    }

    /// <summary>Recycles children that left the area around the clip center to the other end.</summary>
    public virtual void WrapContent()
    {
        if (null == Panel || 0 == children.Count)
        {
            return;
        }

        Vector3[] _corners = Panel.worldCorners;
        float _center = Axis(transform.InverseTransformPoint(Vector3.Lerp(_corners[0], _corners[2], 0.5f)));
        float _span = itemSize * children.Count;
        bool _vertical = IsVertical();

        for (int i = 0; i < children.Count; ++i)
        {
            Transform _child = children[i];
            bool _moved = false;
            while (true)
            {
                float _distance = Axis(_child.localPosition) - _center;
                float _shift = _distance < -_span * 0.5f ? _span : (_span * 0.5f < _distance ? -_span : 0f);
                if (0f == _shift)
                {
                    break;
                }
                Vector3 _pos = _child.localPosition;
                if (_vertical)
                {
                    _pos.y += _shift;
                }
                else
                {
                    _pos.x += _shift;
                }
                int _realIndex = Mathf.RoundToInt(Axis(_pos) / itemSize);
                if (minIndex != maxIndex && (_realIndex < minIndex || maxIndex < _realIndex))
                {
                    break;
                }
                _child.localPosition = _pos;
                _moved = true;
            }

            if (_moved || mFirstTime)
            {
                UpdateItem(_child, i);
            }
        }
    }

    private void UpdateItem(Transform _item, int _index)
    {
        if (null != onInitializeItem)
        {
            onInitializeItem(_item.gameObject, _index, Mathf.RoundToInt(Axis(_item.localPosition) / itemSize));
        }
    }
}

/// <summary>Centers its scroll view on one child at once and reports it.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    public void CenterOn(Transform target)
    {
        UIPanel _panel = GetComponentInParent<UIPanel>();
        UIScrollView _scroll = _panel.GetComponent<UIScrollView>();
        Vector3[] _corners = _panel.worldCorners;
        Transform _panelTrans = _panel.transform;
        Vector3 _offset = _panelTrans.InverseTransformPoint(target.position) - _panelTrans.InverseTransformPoint(Vector3.Lerp(_corners[0], _corners[2], 0.5f));
        if (UIScrollView.Movement.Vertical == _scroll.movement)
        {
            _offset.x = 0f;
        }
        else
        {
            _offset.y = 0f;
        }
        _offset.z = 0f;
        _scroll.MoveRelative(-_offset);

        if (null != onCenter)
        {
            onCenter(target.gameObject);
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView { get; set; }
}
