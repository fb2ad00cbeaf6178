/*
 * Shows one of two images for an on/off state; setting On or clicking flips the images and reports
 * the new value through onClick.
 */
using UnityEngine;

public class CustomToggle : MonoBehaviour
{
    [SerializeField] private GameObject imgOn;
    [SerializeField] private GameObject imgOff;

    public System.Action<bool> onClick = (bool _on) => { };

    private bool on = true;
    public bool On
    {
        get
        {
            return on;
        }

        set
        {
            on = value;
            UpdateState();
        }
    }

    void Awake()
    {
        // Syncs the images with the starting state, which is on.
        UpdateState();
    }

    private void UpdateState()
    {
        imgOn.SetActive(on);
        imgOff.SetActive(!on);
    }

    private void OnClick()
    {
        On = !On;
        onClick(On);
    }
}
