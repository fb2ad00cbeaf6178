/*
 * Pressing Q moves this object along a curve through the waypoint objects' positions over one
 * second. Awake captures those positions once. The named value tween passes the path fraction to
 * OnUpdateTweenCurve, and Update places the object on the path each frame while the tween flag is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurveTest : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> waypoints;
	private float currentPathPercent;
	private List<Vector3> waypointPosList;

	private bool tween = false;
	private float percentsPerSecond = 0.2f;
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{

	}

	/// <summary>
	/// Plaies the tween.
	/// </summary>
	public void PlayTween()
	{
	}

	void Awake()
	{
		this.waypointPosList = new List<Vector3>();
		for (int i = 0; i < this.waypoints.Count; i++) {
			this.waypointPosList.Add(this.waypoints[i].transform.position);
		}
	}

	private void Update()
	{
		if (tween) {
    		iTween.PutOnPath(this.gameObject, this.waypointPosList.ToArray(), currentPathPercent);
		}

		if (Input.GetKeyDown(KeyCode.Q)) {
			// Stopping the named tween first means a repeated Q press restarts from 0, so two
			// tweens never write the fraction at once.
			iTween.StopByName("TweenCurve");

			this.tween = true;
			
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "TweenCurve",
				"from", 0,
				"to", 1,
				"time", 1,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnUpdateTweenCurve",
				"oncomplete", "OnEndTweenCurve"
			));
		}
	}

	private void OnUpdateTweenCurve(float _value)
	{
		this.currentPathPercent = _value;
	}

	private void OnEndTweenCurve()
	{
		iTween.PutOnPath(this.gameObject, this.waypointPosList.ToArray(), currentPathPercent);
		this.tween = false;
	}
}
