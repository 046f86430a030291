/*
 * PlayMaker action that stamps the first-run time into PlayerPrefs once, and then, while its state
 * stays active, adds one to a saved seconds counter for each elapsed second. The counter resumes
 * from its saved value on each entry.
 */
using UnityEngine;

	
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("RZActions")]
	[Tooltip("Counts the game time, before first purchase using PlayerPrefs")]

    public class RZ_FirstPurchase : FsmStateAction
    {
        int seconds;
        int day;
        int minute;
        int hour;
        int month;
        int year;
        float ticker;
        string firstDay;
        string dayS;
		System.DateTime date;
		
		public override void OnEnter()
		{
			dayS = PlayerPrefs.GetString("FirstDay");
			
			if (dayS.Length==0)
			{
				minute = System.DateTime.Now.Minute;
				hour = System.DateTime.Now.Hour;
				day = System.DateTime.Now.Day;
				month = System.DateTime.Now.Month;
				year = System.DateTime.Now.Year;
				// Field order is year, month, day, hour, minute, each followed by an underscore;
				// RZ_FirstPurchaseConvertor parses exactly this layout.
				firstDay = year.ToString() + "_" + month.ToString() + "_" + day.ToString() + "_" +hour.ToString() + "_" + minute.ToString() + "_";
				PlayerPrefs.SetString("FirstDay",firstDay);
				// A second copy in DateTime text form, read back with Convert.ToDateTime by
				// CheckMessengerEventsIAP.
				PlayerPrefs.SetString("FirstDayDate",System.DateTime.Now.ToString());
			}
			
			seconds = PlayerPrefs.GetInt("TimeToFirstPurchase",0);
		}

		public override void OnUpdate()
		{
			ticker+= Time.deltaTime;
			// The ticker is set to 0 rather than reduced by one, so the overshoot is dropped: 1.02
			// seconds counts one second and the 0.02 is lost.
			if (ticker >= 1)
			{
				PlayerPrefs.SetInt("TimeToFirstPurchase", ++seconds);
				ticker = 0;
			}
		}
	}
}
