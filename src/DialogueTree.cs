using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a conversation one line a tap. After the last line it hides, the conversation counts as
/// played, and a conversation with a mission gives that mission to the player.
/// </summary>
public class DialogueTree : MonoBehaviour
{
	public static DialogueTree instance { get; private set; }

	[SerializeField] private TextMeshPro _speakerText;	// Who says the line.
	[SerializeField] private TextMeshPro _lineText;		// The line.
	[SerializeField] private tk2dUIItem _tapItem;		// Covers the screen; a tap shows the next line.

	public Conversation conversation { get; private set; }
	private int lineIndex;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		_tapItem.OnClick += ShowNextLine;
	}

	void OnDisable()
	{
		_tapItem.OnClick -= ShowNextLine;
	}

	/// <summary>
	/// Shows the first line of the conversation, in place of any conversation showing.
	/// </summary>
	public void Show(Conversation conversation)
	{
		this.conversation = conversation;
		lineIndex = -1;
		gameObject.SetActive(true);
		ShowNextLine();
	}

	private void ShowNextLine()
	{
		lineIndex++;
		if(lineIndex >= conversation.lines.Length)
		{
			// Taps while the conversation ends change nothing.
			if(lineIndex == conversation.lines.Length)
				StartCoroutine(End());
			return;
		}

		Conversation.Line line = conversation.lines[lineIndex];
		_speakerText.text = Language.Get(line.speakerKey, "NPCS,FIGS");
		_lineText.text = Language.Get(line.textKey, "CONVERSATIONS");
		Debug.Log(_speakerText.text + ": " + _lineText.text);
	}

	private IEnumerator End()
	{
		// Hidden a frame later, so that the tap ending the conversation is not also taken as a tap
		// on the map.
		yield return null;
		gameObject.SetActive(false);
		Player.instance.SetConversationPlayed(conversation);
		if(conversation.missionUID > -1)
			Player.instance.AddMission(conversation.missionUID, true);
	}
}
