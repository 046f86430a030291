/*
 * Listens on Messenger for in-app purchase events and turns restore, purchase, pick and an early
 * close of the purchase UI into analytics events under one key. Each sent event is also written to
 * the log as a key = value list. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class CheckMessengerEventsIAP : MonoBehaviour 
{
    string key;
    Dictionary<string, object> anal;
    string topic = "ia";
    string eventName = "clicks";

	void Start () 
    {
        Messenger.AddListener<IAPAction,string,bool,string>(GlobalEvents.mg_iapActionComplete,OnActionComplete);
        Messenger.AddListener<IAPAction, string>(GlobalEvents.mg_iapUICommand, OnClose);
        key = AnalyticsKey.Create(new AppAnalyticsKey(topic, eventName).SetStore());
	}

    /// <summary>
    /// Only action decides the event; productId, didSucceed and error are not read. For any other
    /// action anal stays empty and nothing is tracked, but the log still prints the header with no
    /// entries.
    /// </summary>
    void OnActionComplete(IAPAction action,string productId,bool didSucceed,string error)
    {
        anal = new Dictionary<string, object>();
        switch (action)
        {
            case IAPAction.Restore:
                anal = new Dictionary<string, object> 
                    { 
                        {"appVersion",MgCommonUtils.appVersion},
                        {"action","restore"}
                    };
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(key, anal);
                break;
            case IAPAction.Purchase:
                // Parses the first-run time stored as DateTime text by RZ_FirstPurchase, so the
                // key must exist and parse in the current culture for this branch to work.
                var span = System.DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FirstDayDate"));
                anal = new Dictionary<string, object> 
                    { 
                        {"appVersion",MgCommonUtils.appVersion},
                        {"action","purchase"},
                        { "minigame_number", PlayerPrefs.GetInt("MiniGameNumber", 0)},
                        { "game_launch_number", PlayerPrefs.GetInt("GameLoadCount", 0)},
                        { "play_time", (int)(PlayerPrefs.GetFloat("TotalPlayingTime") / 60)},
                        { "time", (int)span.TotalMinutes} 
                    };
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(key, anal);                
                break;
            case IAPAction.PurchasePick:
                anal = new Dictionary<string, object> 
                    { 
                        {"appVersion",MgCommonUtils.appVersion},
                        {"action","purchase"}
                    };
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(key, anal);
                break;
        }

         var sb = new StringBuilder();
        sb.AppendLine();
        sb.AppendLine("!!!!! EVENT " + key);

        foreach (var item in anal)
        {
            sb.AppendLine("     * " + item.Key + " = " + item.Value);
        }

        sb.Append("FINISHED");
        Debug.Log(sb.ToString());
        
    }

    void OnClose(IAPAction action, string str)
    {
        // Reports a close only when the IAP/TryBuy flag is 0.
        if (action == IAPAction.Close && PlayerPrefs.GetInt("IAP/TryBuy") == 0)
        {
            anal = new Dictionary<string, object> 
                { 
                    {"appVersion",MgCommonUtils.appVersion},
                    {"action","touchClose"}
                };

            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(key, anal);
            PlayerPrefs.SetInt("IAP/TryBuy", 0);
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine("!!!!! EVENT " + key);

            foreach (var item in anal)
            {
                sb.AppendLine("     * " + item.Key + " = " + item.Value);
            }

            sb.Append("FINISHED");
            Debug.Log(sb.ToString());
        }       
    }

    void OnDestroy()
    {
        // Listeners are removed only when their event still has an entry in the Messenger event
        // table.
        if (Messenger.eventTable.ContainsKey(GlobalEvents.mg_iapActionComplete))
        {
            Messenger.RemoveListener<IAPAction, string, bool, string>(GlobalEvents.mg_iapActionComplete, OnActionComplete);
        }
        if (Messenger.eventTable.ContainsKey(GlobalEvents.mg_iapUICommand))
        {
            Messenger.RemoveListener<IAPAction, string>(GlobalEvents.mg_iapUICommand, OnClose);
        }
    }
}
