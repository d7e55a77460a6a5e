using System;

/// <summary>
/// A unique id for a placed object, made new when the object is made; the saved value is kept from
/// then on.
/// </summary>
[Serializable]
public class NewGUID
{
	public string guid = Guid.NewGuid().ToString();
}
