// Stand-in for the TalkingData analytics SDK (TalkingDataGA, TDGAAccount): an analytics service that
// can't be reached here. It logs what the game reports.
using System;
using UnityEngine;

public static class TalkingDataGA {
	public static void OnStart(string appId, string channelId) {
		Debug.Log("TalkingDataGA: started " + appId + " on channel " + channelId);
	}

	public static string GetDeviceId() {
		return Environment.MachineName;
	}
}

public class TDGAAccount {
	public static TDGAAccount SetAccount(string accountId) {
		Debug.Log("TDGAAccount: account " + accountId);
		return new TDGAAccount();
	}
}
