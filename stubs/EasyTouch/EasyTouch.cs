// Stand-in for HedgehogTeam's EasyTouch: the one-finger gesture events, raised by host calls that
// move a finger (Input.mousePosition) over frames.
using UnityEngine;

public class Gesture
{
    /// <summary>The object under the finger where the gesture began; the same for all its events.</summary>
    public GameObject pickObject;
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event DragStartHandler On_DragStart;
    public static event DragEndHandler On_DragEnd;

    private const int HOLD_FRAMES = 5;

    /// <summary>
    /// Host call: a finger put on pick, held one frame and lifted.
    /// </summary>
    public static void Tap(GameObject pick)
    {
        Gesture _gesture = Press(pick);
        EngineHost.RunFrame();
        Raise(On_TouchUp, _h => _h(_gesture));
    }

    /// <summary>
    /// Host call: a finger put on pick, held one frame, then dragged in equal steps to toWorld over
    /// moveFrames frames (a touch down each frame), held still there for HOLD_FRAMES frames so that it
    /// lifts without a flick, and lifted: drag end, then touch up.
    /// </summary>
    public static void Drag(GameObject pick, Vector3 toWorld, int moveFrames)
    {
        Gesture _gesture = Press(pick);
        Vector3 _from = Input.mousePosition;
        Vector3 _to = new Vector3(toWorld.x, toWorld.y, 0f);
        EngineHost.RunFrame();
        Raise(On_DragStart, _h => _h(_gesture));
        for (int i = 1; i <= moveFrames + HOLD_FRAMES; ++i)
        {
            Input.mousePosition = Vector3.Lerp(_from, _to, Mathf.Min(1f, (float)i / moveFrames));
            Raise(On_TouchDown, _h => _h(_gesture));
            EngineHost.RunFrame();
        }
        Raise(On_DragEnd, _h => _h(_gesture));
        Raise(On_TouchUp, _h => _h(_gesture));
    }

    /// <summary>Handlers of objects already destroyed (e.g. forgotten by EngineHost.Reset) are skipped.</summary>
    private static void Raise<T>(T _event, System.Action<T> _call) where T : System.Delegate
    {
        if (null == _event)
        {
            return;
        }
        foreach (System.Delegate _handler in _event.GetInvocationList())
        {
            Object _owner = _handler.Target as Object;
            if (ReferenceEquals(_owner, null) || null != _owner)
            {
                _call((T)_handler);
            }
        }
    }

    private static Gesture Press(GameObject pick)
    {
        Vector3 _pos = pick.transform.position;
        Input.mousePosition = new Vector3(_pos.x, _pos.y, 0f);
        Gesture _gesture = new Gesture();
        _gesture.pickObject = pick;
        Raise(On_TouchStart, _h => _h(_gesture));
        return _gesture;
    }
}
