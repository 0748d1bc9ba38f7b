using UnityEngine;
using System;
using MelveTia;
using ValvitixKRLS.Models;

public class NotificationWithQuotes : MonoBehaviour {   
	static NotificationWithQuotes instance;
	private static NotificationWithQuotes Instance{
		get{
			if(instance==null) {				
				GameObject go= new GameObject("NotificationWithQuotes");
				instance = go.AddComponent<NotificationWithQuotes>();
				var pm = FindObjectOfType(typeof(PluginManager)) as PluginManager;
				if(pm!=null)
					go.transform.parent = pm.transform;
				else
				DontDestroyOnLoad(go);							
			}
			return instance;
		}
	}
	
	public static void ClearNotifications()
	{
		#if UNITY_IPHONE && !UNITY_EDITOR
		PushNotifications.ClearIosNotifications();
		#endif
	}
	
	public static void SetLocalNotifWithDifferentText(string days, int hours, int minutes)
	{
		DayOfWeek[] selectedDays = SetDays(days);
		SetLocalNotifWithDifferentText(selectedDays, hours, minutes);
	}
	
	public static void SetLocalNotifWithDifferentText(DayOfWeek[] days, int hours, int minutes)
	{
		Instance.setLocalNotifWithDifferentText(days, hours, minutes);
	}
	
	void setLocalNotifWithDifferentText (DayOfWeek[] days, int hours, int minutes)
	{				
	}
	
	private static DayOfWeek[] SetDays (string daysString)
	{
		DayOfWeek[] days;
		
		if(daysString == "mon-fri")
			days = new DayOfWeek[]{DayOfWeek.Monday,DayOfWeek.Tuesday,DayOfWeek.Wednesday,DayOfWeek.Thursday,DayOfWeek.Friday};
		else if(daysString == "sat-sun")
			days = new DayOfWeek[]{DayOfWeek.Saturday,DayOfWeek.Sunday};
		else if(daysString == "mon-sun")
			days = new DayOfWeek[]{DayOfWeek.Monday,DayOfWeek.Tuesday,DayOfWeek.Wednesday,DayOfWeek.Thursday,DayOfWeek.Friday,DayOfWeek.Saturday,DayOfWeek.Sunday};
		else
		{
			var daysStringSplit = daysString.SplitWithoutEmpty(';');
			var daysNum=0;
			for (int i = 0; i != daysStringSplit.Length; i++) {
				if(daysStringSplit[i]=="mon" ||daysStringSplit[i]=="tue" || daysStringSplit[i]=="wed" || daysStringSplit[i]=="thu" || daysStringSplit[i]=="fri" || daysStringSplit[i]=="sat" || daysStringSplit[i]=="sun")
				{
					daysNum++;
				}
			}
			days = new DayOfWeek[daysNum];
			var n=0;
			for (int i = 0; i != daysStringSplit.Length; i++) {
				DayOfWeek dayOfWeek;
				if(TryStringToDayOfWeek(daysStringSplit[i], out dayOfWeek))
				{
					days[n]=dayOfWeek;
					n++;
				}
			}				
		}
		return days;
	}
	
	static bool TryStringToDayOfWeek(string day, out DayOfWeek dayOfWeek)
	{
		if(day=="mon")
		{
			dayOfWeek = DayOfWeek.Monday;
			return true;
		}
		else if(day=="tue")
		{
			dayOfWeek = DayOfWeek.Tuesday;
			return true;
		}
		else if(day=="wed")
		{
			dayOfWeek = DayOfWeek.Wednesday;
			return true;
		}
		else if(day=="thu")
		{
			dayOfWeek = DayOfWeek.Thursday;
			return true;
		}
		else if(day=="fri")
		{
			dayOfWeek = DayOfWeek.Friday;
			return true;
		}
		else if(day=="sat")
		{
			dayOfWeek = DayOfWeek.Saturday;
			return true;
		}
		else if(day=="sun")
		{
			dayOfWeek = DayOfWeek.Sunday;
			return true;
		}
		dayOfWeek = DayOfWeek.Friday;
		return false;
	}
}
