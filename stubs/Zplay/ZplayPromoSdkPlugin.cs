// Stands in for the Zplay promo SDK component (ZplayPromoSdkPlugin): it only logs what it is asked.
using System;
using UnityEngine;

public class ZplayPromoSdkPlugin : MonoBehaviour
{
    public void ShowInterstitial() { Console.WriteLine("[Zplay] show interstitial"); }

    public void ShowIconTitle() { Console.WriteLine("[Zplay] show icon and title"); }

    public void RemoveIconTitle() { Console.WriteLine("[Zplay] remove icon and title"); }
}
