/*
 * PlayMaker action that turns the saved seconds-before-first-purchase counter into a duration
 * label in GroupName and the time since the stamped first run into a label in GroupLongName. It
 * depends on the FirstDay string written by RZ_FirstPurchase and finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("RZActions")]
	[Tooltip("Staticstic ready last first purchase")]
    public class RZ_FirstPurchaseConvertor : FsmStateAction
    {
		public FsmString GroupName;
		public FsmString GroupLongName;
        int seconds;
        int day;
        int minute;
        int hour;
        int month;
        int year;
        int seporatorIndexM;
        int seporatorIndexD;
        int seporatorIndexH;
        int seporatorIndexMin;
		
		public override void OnEnter()
		{
			seconds = PlayerPrefs.GetInt("TimeToFirstPurchase",0);
			// Upper bounds are inclusive: 600 seconds gives "0-10 minutes" and 601 gives "10-30
			// minutes".
			if (seconds <=600)
			{
				GroupName.Value = "0-10 minutes";
			}
			else if (seconds <=1800)
			{
				GroupName.Value = "10-30 minutes";
			}
			else if (seconds <=3600)
			{
				GroupName.Value = "30-60 minutes";
			}
			else if (seconds <=7200)
			{
				GroupName.Value = "1-2 hour";
			}
			else if (seconds <=10800)
			{
				GroupName.Value = "2-3 hour";
			}
			else if (seconds <=18000)
			{
				GroupName.Value = "3-5 hour";
			}
			else if (seconds <=36000)
			{
				GroupName.Value = "5-10 hour";
			}
			else if (seconds <=72000)
			{
				GroupName.Value = "10-20 hour";
			}
			else 
			{
				GroupName.Value = "20+ hour";
			}

			var timeS = PlayerPrefs.GetString("FirstDay");
			// The year is taken as the first four characters; each later field runs up to the next
			// underscore. The minute search relies on the trailing underscore that the writer
			// appends.
			year = int.Parse(timeS.Substring(0,4));
            seporatorIndexM = timeS.IndexOf("_", 5);
            month = int.Parse(timeS.Substring(5, seporatorIndexM - 5));
            seporatorIndexD = timeS.IndexOf("_", seporatorIndexM + 1);
            day = int.Parse(timeS.Substring(seporatorIndexM + 1, seporatorIndexD - (seporatorIndexM + 1)));
            seporatorIndexH = timeS.IndexOf("_", seporatorIndexD + 1);
            hour = int.Parse(timeS.Substring(seporatorIndexD + 1, seporatorIndexH - (seporatorIndexD + 1)));
            seporatorIndexMin = timeS.IndexOf("_", seporatorIndexH + 1);
            minute = int.Parse(timeS.Substring(seporatorIndexH + 1, seporatorIndexMin - (seporatorIndexH + 1)));

            var tp = new System.DateTime(year, month, day, hour, minute, 0);
            var span = System.DateTime.Now - tp;
			// Under one day the label uses the Hours component, which is 0 to 23 there, so one of
			// the four hour labels is always chosen.
			if (span.Days <1)
			{
				if ((System.DateTime.Now - tp).Hours <=3)
					GroupLongName.Value = "0-3 hour";
				else if ((System.DateTime.Now - tp).Hours <=5)
					GroupLongName.Value = "3-5 hour";
				else if ((System.DateTime.Now - tp).Hours <=10)
					GroupLongName.Value = "5-10 hour";
				else if ((System.DateTime.Now - tp).Hours <=23)
					GroupLongName.Value = "10-23 hour";
				
			}else
			{
				// One full day or more falls here, so a span of 1 day is still labelled "2-3
				// days"; 31 days or more gives "30+ days".
				if ((System.DateTime.Now - tp).Days <=3)
					GroupLongName.Value = "2-3 days";
				else if ((System.DateTime.Now - tp).Days <=7)
					GroupLongName.Value = "3-7 days";
				else if ((System.DateTime.Now - tp).Days <=10)
					GroupLongName.Value = "7-10 days";
				else if ((System.DateTime.Now - tp).Days <=15)
					GroupLongName.Value = "10-15 days";
				else if ((System.DateTime.Now - tp).Days <=30)
					GroupLongName.Value = "15-30 days";
				else if ((System.DateTime.Now - tp).Days >=30)
					GroupLongName.Value = "30+ days";
			}
			Finish();
		}
    }
}
