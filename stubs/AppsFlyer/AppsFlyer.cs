// Stands in for the AppsFlyer Unity plugin (legacy static API): it only logs what it is asked.
using System;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Console.WriteLine("[AppsFlyer] key set"); }

    public static void setAppID(string appId) { Console.WriteLine("[AppsFlyer] app id " + appId); }

    public static void init(string devKey, string callbackObjectName) { Console.WriteLine("[AppsFlyer] init, callbacks to " + callbackObjectName); }
}
