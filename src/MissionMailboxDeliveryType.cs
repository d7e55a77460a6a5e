/// <summary>
/// What a Mailbox mission does at the mailbox: mail is delivered to the player (Delivery), or the
/// player pays the mission's deliveries to send it (Payment).
/// </summary>
public enum MissionMailboxDeliveryType
{
	Delivery,
	Payment,
}
