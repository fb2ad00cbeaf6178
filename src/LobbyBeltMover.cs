/*
 * Scrolls its object left at 30 units per second, and once local x drops below -81 moves it back
 * to x = maxR.
 */
using UnityEngine;

public class LobbyBeltMover : MonoBehaviour
{
    private float maxL = -81f;
    private float maxR;
    private float speed = 30f;
    private Vector3 speedVector;
    private Transform tf;

    void Start ()
    {
        tf = gameObject.transform;
        speedVector = new Vector3(speed, 0, 0);
    }
	
	void LateUpdate ()
    {
        tf.localPosition -= speedVector * Time.deltaTime;
        if(tf.localPosition.x < maxL)
        {
            // The y and z coordinates are set to zero here as well.
            tf.localPosition = new Vector3(maxR, 0, 0);
        }
    }
}
