/*
 * Holds a list of reward balances plus a list of receipts, and converts them to and from a JSON
 * object with "balances" and "receipts" arrays. Balances are merged by reward id, compared
 * case-insensitively, through AddByRewardId, which Deserialize and the + operator both use.
 * Enumeration walks an array snapshot of the balances, so the copy constructor, +, and Serialize
 * read that snapshot rather than the live list.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Globalization;
using BelteVia.UnityPlugin;

public class BelteViaRewardData : IEnumerable {
	/// <summary>
	/// Holds BelteViaReward items; AddByRewardId keeps reward ids unique when balances are added
	/// through it.
	/// </summary>
	private ArrayList balances;
	public ArrayList Receipts;

	public BelteViaRewardData(){
		balances = new ArrayList();
		Receipts = new ArrayList();
	}

	/// <summary>
	/// Wraps each balance of other in a new BelteViaReward instead of adding other's objects to
	/// this list; receipts are added as the same objects.
	/// </summary>
	public BelteViaRewardData(BelteViaRewardData other){
		balances = new ArrayList();
		Receipts = new ArrayList();
		foreach(BelteViaReward b in other){
			balances.Add(new BelteViaReward(b));
		}
		Receipts.AddRange(other.Receipts);
	}

	IEnumerator IEnumerable.GetEnumerator ()
	{
		return GetEnumerator();
	}
	
	/// <summary>
	/// Builds the list from a fresh array via ToArray, so adding to balances afterwards does not
	/// change an enumeration already in progress.
	/// </summary>
	public BelteViaRewardList GetEnumerator ()
	{
		return new BelteViaRewardList( (BelteViaReward[])this.balances.ToArray(typeof(BelteViaReward)) );
	}

	public int Count{
		get{
			return this.balances.Count;
		}
	}

	/// <summary>
	/// Merges by reward id, ignoring case: with "Gold" 5 stored, adding "gold" 3 gives "Gold" 8.
	/// With no match, b itself is stored, not a new object.
	/// </summary>
	public void AddByRewardId(BelteViaReward b){
		foreach(BelteViaReward balance in this.balances){
			if( string.Compare(balance.RewardId, b.RewardId, true)==0 ){
				balance.Amount += b.Amount;
				return;
			}
		}
		this.balances.Add(b);
	}

	public void Clear(){
		this.balances.Clear();
		this.Receipts.Clear();
	}

	/// <summary>
	/// Neither operand is changed. Balances are wrapped again and merged by id, and receipts are
	/// deduplicated with Contains: receipts [r1] and [r1, r2] give [r1, r2].
	/// </summary>
	public static BelteViaRewardData operator + ( BelteViaRewardData a, BelteViaRewardData b ) {
		BelteViaRewardData dataCopy = new BelteViaRewardData();
		foreach(BelteViaReward balance in a){
			dataCopy.AddByRewardId(new BelteViaReward(balance));
		}
		foreach(BelteViaReward balance in b){
			dataCopy.AddByRewardId(new BelteViaReward(balance));
		}
		foreach(object receipt in a.Receipts){
			if (!dataCopy.Receipts.Contains(receipt)) {
				dataCopy.Receipts.Add(receipt);
			}
		}
		foreach(object receipt in b.Receipts){
			if (!dataCopy.Receipts.Contains(receipt)) {
				dataCopy.Receipts.Add(receipt);
			}
		}
		return dataCopy;
	}

	public override string ToString()
	{
		string retDebugStr = "BelteViaRewardData:";
		foreach( object balance in this.balances) {
			retDebugStr += "\n\tBalance: " + balance.ToString();
		}

		if (this.Receipts.Count > 0) {
			retDebugStr += "\n\tReceipts: [";
			// Despite its name, this flag turns true after the first receipt, so commas go only
			// between receipts.
			bool isFirst = false;
			foreach( object receipt in this.Receipts ) {
				if (isFirst) {
					retDebugStr += ",";
				}
				isFirst = true;
				retDebugStr += (string)receipt;
			}
			retDebugStr += "]";
		}

		return retDebugStr;
	}

	/// <summary>
	/// A null or empty string yields an empty object. On any exception, such as a missing key or a
	/// failed cast, the exception is logged and the entries parsed so far are returned.
	/// </summary>
	public static BelteViaRewardData Deserialize(string json){
		BelteViaRewardData retData = new BelteViaRewardData();
		if (String.IsNullOrEmpty(json)){
			return retData;
		}
		try {
			IDictionary<string, object> rewardDataObj = BelteViaMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			List<string> receiptList = new List<string>();
			if (rewardDataObj != null && rewardDataObj.ContainsKey("receipts") ){
				List<object> objList = (List<object>)rewardDataObj["receipts"];
				if ( objList != null ){
					foreach( object receipt in objList ){
						// Entries that are not strings are skipped.
						if ( receipt is string ){
							receiptList.Add((string)receipt);	
						}
					}
				}
				retData.Receipts.AddRange(receiptList);
			}

			if (rewardDataObj != null && rewardDataObj.ContainsKey("balances") ){
				List<object> objList = (List<object>)rewardDataObj["balances"];
				if ( objList != null ){
					foreach( object balanceObj in objList ) {
						BelteViaReward b = new BelteViaReward();

						IDictionary<string, object> tempDict = ( balanceObj as Dictionary<string, object> );
						if ( tempDict != null ) {
							b.RewardName = (string)tempDict["DisplayName"];
							b.RewardId = (string)tempDict["ExternalCurrencyId"];
							// MiniJSON may give a number as long or double; strings are parsed
							// with the invariant culture, and any other type becomes 0.
							if ( tempDict["Amount"] is long ){
								b.Amount = (long)tempDict["Amount"];
							}else if ( tempDict["Amount"] is double ){
								b.Amount = (double)tempDict["Amount"];
							}else if ( tempDict["Amount"] is string ){
								b.Amount = Convert.ToDouble( (string)tempDict["Amount"], CultureInfo.InvariantCulture );
							}else {
								UnityEngine.Debug.Log("Reward Data: unknown type!!");
								b.Amount = 0.0;
							}
							// Balances repeated in the JSON are summed by id here.
							retData.AddByRewardId(b);
						}else{
							UnityEngine.Debug.Log("unable to convert balance to Dictionary<string,object>!");
						}
					}
				}
			}
		} catch (Exception e) {
			BelteViaLog.Exception( "Caught exception with currency data: " + e.Message, e );
		}
		return retData;
	}

	/// <summary>
	/// Writes the same keys that Deserialize reads, so output can round-trip; returns an empty
	/// string if an exception is thrown.
	/// </summary>
	public static string Serialize(BelteViaRewardData rewardData){
		string retJsonStr = string.Empty;
		try {
			Dictionary<string, object> rewardDataObj = new Dictionary<string, object>();

			List<object> balanceList = new List<object>();
			foreach( BelteViaReward balance in rewardData ){
				balanceList.Add(new Dictionary<string,object>(){
					{ "DisplayName",balance.RewardName},
					{ "ExternalCurrencyId",balance.RewardId},
					{ "Amount",balance.Amount}
				});
			}
			rewardDataObj["balances"] = balanceList;

			List<object> receiptList = new List<object>( rewardData.Receipts.ToArray() );
			rewardDataObj["receipts"] = receiptList;

			retJsonStr = BelteViaMiniJSON.Json.Serialize(rewardDataObj);

			return retJsonStr;
		} catch (Exception e) {
			BelteViaLog.Exception( "Caught exception with currency data: " + e.Message, e );
			return string.Empty;
		}
	}
}
