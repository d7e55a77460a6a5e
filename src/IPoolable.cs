/// <summary>
/// An object kept in the ObjectPool. ResetObject is called as the pool takes the object back,
/// so it is clean for its next use.
/// </summary>
public interface IPoolable
{
	void ResetObject();
}
