using ArabicSupport;
using UnityEngine;
using Xunit;

// The Arabic text components, and the rules of the Arabic fixer they rest on.
public class ArabicTextTests
{
	// "بِسلامٍ 15": beh+kasra, seen, lam+alef, meem+kasratan, space, 1, 5.
	const string Source = "\u0628\u0650\u0633\u0644\u0627\u0645\u064D 15";
	// Shown: the number (left to right) on the left, then meem isolated (after lam-alef, which does not join on)
	// with its kasratan, lam-alef final, seen medial, beh initial with its kasra.
	const string Word = "\uFEE1\u064D\uFEFC\uFEB4\uFE91\u0650";
	const string WordNoMarks = "\uFEE1\uFEFC\uFEB4\uFE91";

	[Fact]
	public void Fix3dTextCS_ShowsFixedTextWithMarksAndHinduDigits()
	{
		EngineHost.Reset();
		var go = new GameObject("label");
		TextMesh mesh = go.AddComponent<TextMesh>();
		Fix3dTextCS fix = go.AddComponent<Fix3dTextCS>();
		fix.text = Source;
		EngineHost.Frame();
		Assert.Equal("\u0661\u0665 " + Word, mesh.text);
	}

	[Fact]
	public void FixGUITextCS_ShowsFixedTextWithAsciiDigitsWhenAsked()
	{
		EngineHost.Reset();
		var go = new GameObject("label");
		GUIText gui = go.AddComponent<GUIText>();
		FixGUITextCS fix = go.AddComponent<FixGUITextCS>();
		fix.text = Source;
		fix.tashkeel = true;
		fix.hinduNumbers = false;
		EngineHost.Frame();
		Assert.Equal("15 " + Word, gui.text);
	}

	[Fact]
	public void SetArabicTextExample_ShowsRawAndFixedTextWithoutMarksOrHinduDigits()
	{
		EngineHost.Reset();
		var go = new GameObject("example");
		GUIText gui = go.AddComponent<GUIText>();
		go.AddComponent<SetArabicTextExample>().text = Source;
		EngineHost.Frame();
		Assert.Equal("This sentence (wrong display):\n" + Source + "\n\nWill appear correctly as:\n15 " + WordNoMarks, gui.text);
	}

	[Fact]
	public void NonJoiningLettersBreakTheJoinAndMarksDoNot()
	{
		// "مَدْرَسَةٌ": meem initial, dal final (dal never joins on), reh isolated, seen initial, teh marbuta final;
		// each keeps its mark after it.
		string fixedText = ArabicFixer.Fix("\u0645\u064E\u062F\u0652\u0631\u064E\u0633\u064E\u0629\u064C", true, false);
		Assert.Equal("\uFE94\u064C\uFEB3\u064E\uFEAD\u064E\uFEAA\u0652\uFEE3\u064E", fixedText);
	}

	[Fact]
	public void LatinWordsAndNumbersKeepTheirOrderInsideTheReversedLine()
	{
		// "في (Unity 5) الآن": the Latin run with its number stays left to right, brackets are mirrored,
		// alef stays isolated before the lam-alef-madda ligature.
		string fixedText = ArabicFixer.Fix("\u0641\u064A (Unity 5) \u0627\u0644\u0622\u0646", false, false);
		Assert.Equal("\uFEE5\uFEF5\uFE8D (Unity 5) \uFEF2\uFED3", fixedText);
	}
}
