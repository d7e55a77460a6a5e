using System;
using UnityEngine;

/// <summary>
/// A conversation asset: its lines, shown one a tap by the DialogueTree, and the mission it gives
/// when it ends (missionUID -1 for none). It counts as played under its name in the save.
/// </summary>
public class Conversation : ScriptableObject
{
	/// <summary>
	/// One line: who says it and what, as string keys.
	/// </summary>
	[Serializable]
	public class Line
	{
		public string speakerKey;
		public string textKey;
	}

	public Line[] lines = new Line[0];
	public int missionUID = -1;
}
