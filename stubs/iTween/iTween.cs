// Stand-in for iTween: MoveTo / ScaleTo / ValueTo tweens as components that run over frames, end
// exactly on their end value and report by method name (oncomplete, onupdate) through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates iTween's move, scale and value tweens as components that update each frame, end on
/// their end value and call oncomplete and onupdate by name through SendMessage. Unlike iTween,
/// whose default easetype is easeOutExpo, every tween here runs linearly whatever easetype is
/// given. A path is followed along straight segments between its points rather than along a curve
/// through them.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
    }

    private enum Kind
    {
        move,
        scale,
        value,
    }

    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private string tweenName;
    private float time;
    private float elapsed;
    private Vector3[] points;
    private float from;
    private float to;
    private string onComplete;
    private GameObject onCompleteTarget;
    private string onUpdate;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable _hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            _hash[args[i]] = args[i + 1];
        }
        return _hash;
    }

    /// <summary>Moves in world space to "position", or along "path" from where the object is.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 _start = target.transform.position;
        Vector3[] _path = args["path"] as Vector3[];
        List<Vector3> _points = new List<Vector3>() { _start };
        if (null != _path)
        {
            _points.AddRange(_path);
        }
        else
        {
            _points.Add((Vector3)args["position"]);
        }
        Launch(target, args, Kind.move).points = _points.ToArray();
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.scale).points = new Vector3[] { target.transform.localScale, (Vector3)args["scale"] };
    }

    /// <summary>Runs a float from "from" to "to", sending each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween _tween = Launch(target, args, Kind.value);
        _tween.from = Convert.ToSingle(args["from"]);
        _tween.to = Convert.ToSingle(args["to"]);
    }

    /// <summary>Places the object at a fraction (0..1, by length) of the way along the path.</summary>
    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    /// <summary>Stops every running tween of that name; their oncomplete is not called.</summary>
    public static void StopByName(string name)
    {
        foreach (iTween _tween in running.ToArray())
        {
            if (name == _tween.tweenName)
            {
                _tween.Stop();
            }
        }
    }

    /// <summary>A new move or scale replaces one of the same kind already running on the object.</summary>
    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        running.RemoveAll((iTween _gone) => null == _gone);
        if (Kind.value != kind)
        {
            foreach (iTween _old in running.ToArray())
            {
                if (_old.gameObject == target && _old.kind == kind)
                {
                    _old.Stop();
                }
            }
        }

        iTween _tween = target.AddComponent<iTween>();
        _tween.kind = kind;
        _tween.tweenName = args["name"] as string;
        _tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        _tween.onComplete = args["oncomplete"] as string;
        _tween.onCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
        _tween.onUpdate = args["onupdate"] as string;
        running.Add(_tween);
        return _tween;
    }

    private void Stop()
    {
        running.Remove(this);
        Destroy(this);
    }

    private void Update()
    {
        if (!running.Contains(this))
        {
            return;
        }

        elapsed += Time.deltaTime;
        float _t = 0f < time ? Mathf.Clamp01(elapsed / time) : 1f;
        float _value = Mathf.Lerp(from, to, _t);
        if (Kind.move == kind)
        {
            transform.position = PointOnPath(points, _t);
        }
        else if (Kind.scale == kind)
        {
            transform.localScale = Vector3.Lerp(points[0], points[1], _t);
        }

        if (null != onUpdate)
        {
            if (Kind.value == kind)
            {
                gameObject.SendMessage(onUpdate, _value);
            }
            else
            {
                gameObject.SendMessage(onUpdate);
            }
        }

        if (_t < 1f)
        {
            return;
        }

        Stop();
        if (null != onComplete)
        {
            onCompleteTarget.SendMessage(onComplete);
        }
    }

    private static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        float _length = 0f;
        for (int i = 1; i < path.Length; ++i)
        {
            _length += Vector3.Distance(path[i - 1], path[i]);
        }

        float _left = Mathf.Clamp01(percent) * _length;
        for (int i = 1; i < path.Length; ++i)
        {
            float _segment = Vector3.Distance(path[i - 1], path[i]);
            if (_left <= _segment && 0f < _segment)
            {
                return Vector3.Lerp(path[i - 1], path[i], _left / _segment);
            }
            _left -= _segment;
        }
        return path[path.Length - 1];
    }
}
