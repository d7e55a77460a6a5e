using System.Collections.Generic;

/// <summary>
/// One page of a PageController: the portraits it shows.
/// </summary>
public class Page
{
	public List<CharacterSelectPortrait> items = new List<CharacterSelectPortrait>();
}
