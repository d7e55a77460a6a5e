/// <summary>
/// What an ActionMeter ability does to the target's action meter.
/// </summary>
public enum ActionMeterEffect
{
	None,
	Fill,
}
