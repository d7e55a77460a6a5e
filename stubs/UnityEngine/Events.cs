// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, which the code only declares as a field type).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent { }
}
