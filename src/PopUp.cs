/*
 * While enabled, moves TransBG to the world origin and disables every active BoxCollider2D in the
 * scene. On disable, it moves TransBG to (500, 500, 0) and enables every collider it finds.
 */
using UnityEngine;

public class PopUp : MonoBehaviour
{
    public GameObject TransBG;

    private void OnEnable()
    {
        TransBG.transform.position = new Vector3(0, 0, 0);
        BoxCollider2D[] colliders = GameObject.FindObjectsOfType<BoxCollider2D>();
        foreach (BoxCollider2D boxCollider in colliders)
        {
            boxCollider.enabled = false;
        }
    }
    private void OnDisable()
    {
        TransBG.transform.position = new Vector3(500, 500, 0);
        BoxCollider2D[] colliders = GameObject.FindObjectsOfType<BoxCollider2D>();
        foreach (BoxCollider2D boxCollider in colliders)
        {
            boxCollider.enabled = true;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
