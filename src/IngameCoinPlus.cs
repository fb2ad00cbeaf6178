/*
 * Floats a "+N" label upward from the screen spot of a world object while an alpha tween plays.
 * Init caches both cameras, gives the two tweens one duration and hides the object. Play places
 * the label and starts both tweens. IsActing reports true from Play until the alpha tween
 * finishes.
 */
using UnityEngine;

public class IngameCoinPlus : MonoBehaviour
{
    readonly float MOVE_DISTANCE = 200f;

    [SerializeField]
    private UILabel lblDesc;
    [SerializeField]
    private TweenAlpha tweenAlpha;
    [SerializeField]
    private TweenPosition tweenPos;

    private Camera mainCamera;
    private Camera uiCamera;

    private bool acting;

    public void Init()
    {
        mainCamera = Camera.main;
        uiCamera = UICamera.mainCamera;

        tweenAlpha.enabled = false;
        tweenAlpha.value = 1;
        tweenAlpha.SetOnFinished(OnFinishAct);

        tweenPos.enabled = false;
        // The shared duration makes both tweens end together, which matters because only the alpha
        // tween's finish clears acting.
        tweenPos.duration = tweenAlpha.duration;

        gameObject.SetActive(false);
    }

    public void Play(Transform _target, int _count)
    {
        acting = true;
        gameObject.SetActive(true);

        Vector3 screenPos = mainCamera.WorldToScreenPoint(_target.position);
        Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
        // The world point passes through screen space into the UI camera's world, and z is zeroed
        // onto the UI plane.
        transform.position = new Vector3(uiPos.x, uiPos.y, 0);
        lblDesc.text = string.Format("+{0}", _count);

        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();

        // The start is read after the position is set, so the rise begins at the target; a start y
        // of 100 ends at 300.
        tweenPos.from = transform.localPosition;
        tweenPos.to = new Vector3(tweenPos.from.x, tweenPos.from.y + MOVE_DISTANCE, 0);
        tweenPos.ResetToBeginning();
        tweenPos.PlayForward();
    }

    public bool IsActing()
    {
        return acting;
    }

    void OnFinishAct()
    {
        acting = false;
    }
}
