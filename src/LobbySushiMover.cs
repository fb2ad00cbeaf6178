/*
 * Slides its object left at 30 units per second and, once local x drops below -1024, moves it back
 * to x 1439 so the scroll repeats.
 */
using UnityEngine;

public class LobbySushiMover : MonoBehaviour
{
    [SerializeField] private UISprite sprSushi;
    private float maxL = -1024f;
    private float maxR = 1439f;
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
        // Scaling by deltaTime keeps the speed independent of frame rate; at 60 fps each frame
        // moves 0.5 units.
        tf.localPosition -= speedVector * Time.deltaTime;
        if(tf.localPosition.x < maxL)
        {
            tf.localPosition = new Vector3(maxR, 0, 0);
        }
    }
}
