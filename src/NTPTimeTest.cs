/*
 * Debug display that each frame writes the device clock into one label and, once NTP sync has
 * finished, the current NTP server and synchronized time into another.
 */
using UnityEngine;
using System;

public class NTPTimeTest : MonoBehaviour {
    [SerializeField] UILabel lblLocal;
    [SerializeField] UILabel lblServer;

    /// <summary>
    /// Starts hidden, so Update runs only after something reactivates the object.
    /// </summary>
    void Awake() {
        gameObject.SetActive(false);
    }

	void Update() {
        lblLocal.text = string.Format("{0}", DateTime.Now);
        
        if (SingletonMB<NtpDateTime>.instance.DateSynchronized) {
            string append = string.Empty;
            if (UnityUtil.IsChina()) {
                append = "China - ";
            }

            string serverAddress = SingletonMB<NtpDateTime>.instance.GetCurNtpServer();

            lblServer.text = string.Format(append + "{0}\nTime: {1}", serverAddress, TimeUtil.Now);
        } 
    }
}
