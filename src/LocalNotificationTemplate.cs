/*
 * Holds a notification's id, title, message and fire time. It is built either from separate fields
 * or from a "|||"-separated string whose fields are the id, title, message and tick count.
 */
using System;
using System.Text;

public class LocalNotificationTemplate
{
	private int _id;
	private string _title;
	private string _message;
	private DateTime _fireDate;
	
	private const string DATA_SPLITTER = "|||";
	
	public LocalNotificationTemplate(string data)
	{
		// StringSplitOptions.None keeps empty fields, so an empty title or message still leaves
		// the tick count at index 3.
		string[] dataArray = data.Split(new string[] {DATA_SPLITTER}, StringSplitOptions.None);
		
		_id = Convert.ToInt32(dataArray[0]);
		
		_title = dataArray[1];
		_message = dataArray[2];
		
		_fireDate = new DateTime(Convert.ToInt64(dataArray[3]));
	}

	public LocalNotificationTemplate(int nId, string ttl, string msg, DateTime date)
	{
		_id = nId;
		_title = ttl;
		_message = msg;
		
		_fireDate = date;
	}

	public int id
	{
		get
		{
			return _id;
		}
	}

	public string title
	{
		get
		{
			return _title;
		}
	}

	public string message
	{
		get
		{
			return _message;
		}
	}

	public DateTime fireDate
	{
		get
		{
			return _fireDate;
		}
	}
	
	public string SerializedString
	{
		get
		{
			string data = id.ToString() + DATA_SPLITTER
				+ title + DATA_SPLITTER
					+ message + DATA_SPLITTER
					+ fireDate.Ticks.ToString();
			
			// The joined fields are UTF-8 encoded and returned as Base64 text.
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
		}
	}
	
	public bool IsFired
	{
		get
		{
			// Only raw tick counts are compared, so the fire date's DateTimeKind plays no part.
			return DateTime.Now.Ticks > fireDate.Ticks;
		}
	}
}
