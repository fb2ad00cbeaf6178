/*
 * Plays every child Animation at once; BlockMovement keeps one of these active per movement state.
 * Play before Awake does nothing.
 */
using UnityEngine;

public class BlockState : MonoBehaviour
{
    private Animation[] animList;

    public void Play()
    {
        if (animList == null)
        {
            return;
        }
        for (int i = 0; i < animList.Length; i++)
        {
            animList[i].Play();
        }
    }

    private void Awake()
    {
        animList = transform.GetComponentsInChildren<Animation>();
    }
}
