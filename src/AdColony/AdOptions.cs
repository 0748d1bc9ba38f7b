/*
 * Holds the pre-popup and post-popup choices for AdColony interstitials and mirrors each one into
 * the _data hashtable, so the flag fields and the table stay in step.
 */
using System;
using System.Collections;

namespace AdColony
{
	/// <summary>
	/// Options that deveolpers can specify when displaying AdColony interstitial ads.
	/// </summary>
	public class AdOptions : Options
	{
		bool _showPrePopup;
		bool _showPostPopup;
		
		public AdOptions ()
		{
		}
		
		public AdOptions (Hashtable values) : base (values)
		{
			if (values != null)
			{
				// Copies the table passed in rather than keeping it; each flag stays false when
				// its key is absent.
				_data = new Hashtable (values);
				 
				if (values.ContainsKey (Constants.AdOptionsPrePopupKey))
				{
					_showPrePopup = Convert.ToBoolean (values [Constants.AdOptionsPrePopupKey]);
				}
				
				if (values.ContainsKey (Constants.AdOptionsPostPopupKey))
				{
					_showPostPopup = Convert.ToBoolean (values [Constants.AdOptionsPostPopupKey]);
				}
			}
		}
		
		public bool ShowPrePopup
		{
			get
			{
				return _showPrePopup;
			}
			
			set
			{
				_showPrePopup = value;
				_data [Constants.AdOptionsPrePopupKey] = _showPrePopup;
			}
		}
		
		public bool ShowPostPopup
		{
			get
			{
				return _showPostPopup;
			}
			
			set
			{
				_showPostPopup = value;
				_data [Constants.AdOptionsPostPopupKey] = _showPostPopup;
			}
		}
	}
}
