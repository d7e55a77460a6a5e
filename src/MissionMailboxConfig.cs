using System;

/// <summary>
/// How a Mailbox mission plays at the mailbox. A Payment shows sendHeader and sendBody in the coins
/// popup and takes the deliveries from the player when confirmed.
/// </summary>
[Serializable]
public class MissionMailboxConfig
{
	/// <summary>
	/// A text of the popup: the string of key when a key is set, otherwise text as written.
	/// </summary>
	[Serializable]
	public class Message
	{
		public string key;
		public string text;
	}

	public MissionMailboxDeliveryType deliveryType;
	public Message sendHeader = new Message();
	public Message sendBody = new Message();
	/// <summary>
	/// What the player pays (currency or items).
	/// </summary>
	public PlayerReward[] deliveries = new PlayerReward[0];
}
