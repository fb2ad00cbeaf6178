/*
 * Routes EasyTouch touch and drag events to callbacks registered per GameObject, and measures
 * pointer speed to report when a drag is released. OnEnable hooks the EasyTouch events and
 * OnDisable unhooks them. A touch start locks onto the picked object if it has a touch-start
 * callback, and later down and up events reach only that object. While that lock holds, Update
 * samples the velocity each frame, and drag end passes the average of the recent samples to the
 * drag target. SetActive(false) makes the handlers ignore events, but up and drag-end events still
 * release the held targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchChecker : SingletonMB<TouchChecker>
{
    /// <summary>
    /// While this is set, every new touch start is refused until a touch up on this object, or any
    /// touch up while turned off, clears it.
    /// </summary>
    private GameObject touchTarget = null;
    /// <summary>
    /// This is kept apart from touchTarget, so a drag can start on an object that has no
    /// touch-start callback.
    /// </summary>
    private GameObject dragTarget = null;
    private Dictionary<GameObject, System.Action<Vector3>> onTouchStart = new Dictionary<GameObject, System.Action<Vector3>>();
    private Dictionary<GameObject, System.Action<Vector3>> onTouchDown = new Dictionary<GameObject, System.Action<Vector3>>();
    private Dictionary<GameObject, System.Action<Vector3>> onTouchUp = new Dictionary<GameObject, System.Action<Vector3>>();
    private Dictionary<GameObject, System.Action> onDragStart = new Dictionary<GameObject, System.Action>();
    private Dictionary<GameObject, System.Action<Vector2>> onDragEnd = new Dictionary<GameObject, System.Action<Vector2>>();
    /// <summary>
    /// Holds at most five per-frame velocities in world units per second, and is filled only while
    /// touchTarget is set.
    /// </summary>
    private Queue<Vector2> dragForceQueue = new Queue<Vector2>();
    private Vector3 touchPosOld = Vector3.zero;
    private bool turnOn = true;
    /// <summary>
    /// Each Add method here keeps the first callback for an object and ignores later ones, so to
    /// replace a callback, call the matching Remove first. Removing an object that was never added
    /// does nothing.
    /// </summary>
    public void AddCallback_TouchStart(GameObject _target, System.Action<Vector3> _callback)
    {
        if (onTouchStart.ContainsKey(_target) == true)
        {
            return;
        }

        onTouchStart.Add(_target, _callback);
    }
    public void RemoveCallback_TouchStart(GameObject _target)
    {
        if (onTouchStart.ContainsKey(_target) == false)
        {
            return;
        }

        onTouchStart.Remove(_target);
    }
    public void AddCallback_TouchDown(GameObject _target, System.Action<Vector3> _callback)
    {
        if (onTouchDown.ContainsKey(_target) == true)
        {
            return;
        }

        onTouchDown.Add(_target, _callback);
    }
    public void RemoveCallback_TouchDown(GameObject _target)
    {
        if (onTouchDown.ContainsKey(_target) == false)
        {
            return;
        }

        onTouchDown.Remove(_target);
    }
    public void AddCallback_TouchUp(GameObject _target, System.Action<Vector3> _callback)
    {
        if (onTouchUp.ContainsKey(_target) == true)
        {
            return;
        }

        onTouchUp.Add(_target, _callback);
    }
    public void RemoveCallback_TouchUp(GameObject _target)
    {
        if (onTouchUp.ContainsKey(_target) == false)
        {
            return;
        }

        onTouchUp.Remove(_target);
    }
    public void AddCallback_DragStart(GameObject _target, System.Action _callback)
    {
        if (onDragStart.ContainsKey(_target) == true)
        {
            return;
        }

        onDragStart.Add(_target, _callback);
    }
    public void RemoveCallback_DragStart(GameObject _target)
    {
        if (onDragStart.ContainsKey(_target) == false)
        {
            return;
        }

        onDragStart.Remove(_target);
    }
    public void AddCallback_DragEnd(GameObject _target, System.Action<Vector2> _callback)
    {
        if (onDragEnd.ContainsKey(_target) == true)
        {
            return;
        }

        onDragEnd.Add(_target, _callback);
    }
    public void RemoveCallback_DragEnd(GameObject _target)
    {
        if (onDragEnd.ContainsKey(_target) == false)
        {
            return;
        }

        onDragEnd.Remove(_target);
    }
    public void SetActive(bool _enabled)
    {
        turnOn = _enabled;
    }
    void Awake()
    {
        // Only one finger is followed, which fits the single touchTarget and dragTarget slots.
        Input.multiTouchEnabled = false;
    }
    void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchDown += OnTouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_DragStart += On_DragStart;
        EasyTouch.On_DragEnd += On_DragEnd;
    }
    void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchDown -= OnTouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_DragEnd -= On_DragEnd;
    }
    void Update()
    {
        if (null != touchTarget)
        {
            const int forceQueueCount = 5;
            //캐릭터 이동속도
            var touchPos = GetTouchPos();
            // Velocity is the world-space move divided by the frame time; a move of 0.1 units in a
            // 0.02 s frame gives 5.
            var velocity = ((Vector2)touchPos - (Vector2)touchPosOld) / Time.deltaTime;

            // Once five samples are held the oldest is dropped, so the average covers the latest
            // five frames.
            if (forceQueueCount <= dragForceQueue.Count)
            {
                dragForceQueue.Dequeue();
            }

            dragForceQueue.Enqueue(velocity);
            touchPosOld = touchPos;
        }
    }

    private Vector3 GetTouchPos()
    {
        // Touch positions are in the main camera's world space, so the callbacks and the velocity
        // samples share that space.
        return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
    }
    /// <summary>
    /// Average of the queued samples. For example, (4,0) and (6,0) give (5,0). With no samples,
    /// as when no touch start was tracked, the force is zero.
    /// </summary>
    private Vector2 GetDragForce()
    {
        var dragForceArray = dragForceQueue.ToArray();
        if (0 == dragForceArray.Length)
        {
            return Vector2.zero;
        }
        var dragForceSum = Vector2.zero;
        for (int i = 0; i < dragForceArray.Length; ++i)
        {
            dragForceSum += dragForceArray[i];
        }
        return dragForceSum / dragForceArray.Length;
    }
    bool IsTurnOff()
    {
        return false == turnOn;
    }
    void OnTouchStart(Gesture g)
    {
        if (IsTurnOff())
        {
            return;
        }

        if (null != touchTarget)
        {
            return;
        }
        if (null == g.pickObject)
        {
            return;
        }
        // Objects with no touch-start callback never become the target, so their down and up
        // events are ignored too.
        if (false == onTouchStart.ContainsKey(g.pickObject))
        {
            return;
        }

        touchTarget = g.pickObject;
        // Setting touchPosOld here makes the first velocity sample start from the touch point and
        // not from where an earlier touch ended.
        touchPosOld = GetTouchPos();
        onTouchStart[touchTarget].Invoke(touchPosOld);
    }

    void OnTouchDown(Gesture g)
    {
        if (IsTurnOff())
        {
            return;
        }

        if (null == g.pickObject)
        {
            return;
        }
        if (touchTarget != g.pickObject)
        {
            return;
        }

        // The target must also have a touch-down callback, because the indexer throws if that key
        // is missing.
        onTouchDown[touchTarget].Invoke(GetTouchPos());
    }

    void On_TouchUp(Gesture g)
    {
        // A finger lifted while turned off still lets go of its target, or every later touch
        // start would be refused.
        if (IsTurnOff())
        {
            touchTarget = null;
            dragForceQueue.Clear();
            return;
        }

        if (null == g.pickObject)
        {
            return;
        }
        if (touchTarget != g.pickObject)
        {
            return;
        }

        // The target must also have a touch-up callback registered, for the same reason as touch
        // down.
        onTouchUp[touchTarget].Invoke(GetTouchPos());
        touchTarget = null;
        dragForceQueue.Clear();
    }

    void On_DragStart(Gesture g)
    {
        if (IsTurnOff())
        {
            return;
        }

        if (null != dragTarget)
        {
            return;
        }
        if (null == g.pickObject)
        {
            return;
        }
        if (false == onDragStart.ContainsKey(g.pickObject))
        {
            return;
        }

        dragTarget = g.pickObject;
        onDragStart[dragTarget].Invoke();
    }

    void On_DragEnd(Gesture g)
    {
        if (IsTurnOff())
        {
            dragTarget = null;
            return;
        }

        if (null == g.pickObject)
        {
            return;
        }

        // Only a drag end on the object whose drag start was accepted reaches a callback; any
        // other drag end leaves dragTarget unchanged.
        if (dragTarget != g.pickObject)
        {
            return;
        }

        // The held object must also have a drag-end callback, and it receives the averaged
        // velocity as the release force.
        onDragEnd[dragTarget].Invoke(GetDragForce());
        dragTarget = null;
        dragForceQueue.Clear();
    }
}
