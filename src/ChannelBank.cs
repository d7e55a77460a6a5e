/// <summary>
/// The audio channels a clip can be played on
/// </summary>
public class ChannelBank
{
	public enum ChannelType
	{
		SFX
	}
}
