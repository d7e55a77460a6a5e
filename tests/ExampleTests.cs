/*
 * Runs the built example program as a child process, feeding it typed commands on standard input
 * and asserting on the text it prints. Play gives each run its own data folder, optionally seeded
 * with the README's example save plus extra tutorial steps marked done, and fails any run whose
 * output mentions an exception. The three tests cover a new player's first mission and title
 * screen, a full battle started from the pre-battle screen, and the character select elevator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

// The example program, run as its own process on typed commands from its start.
public class ExampleTests
{
	// Runs the example on the commands, from the README's example save (with these tutorial steps done) or as a
	// new player, in a data folder of its own; returns what it printed, which names no exception.
	static string Play(bool exampleSave, string[] stepsDone, params string[] commands)
	{
		string data = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N")), save = Path.Combine(data, "unity3d", "DefaultCompany", "Game");
		Directory.CreateDirectory(save);
		if (exampleSave)
		{
			JsonObject prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"))).AsObject();
			// stepsDone is only read here, so passing null is fine whenever exampleSave is false.
			// A step named "First Cast" becomes the key TutorialStepDone_First Cast with value 1.
			foreach (string step in stepsDone) prefs["TutorialStepDone_" + step] = 1;
			File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), prefs.ToJsonString());
		}
		var start = new ProcessStartInfo("dotnet", "Example.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["XDG_DATA_HOME"] = data;
		using Process process = Process.Start(start);
		// The trailing newline ends the last command. Closing input then signals end of input, so
		// the program runs out of commands and exits, and ReadToEnd can return.
		process.StandardInput.Write(string.Join("\n", commands) + "\n");
		process.StandardInput.Close();
		// Output is read to the end before WaitForExit, so a full output pipe cannot leave the
		// child blocked while this process waits for it to exit.
		string printed = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		Directory.Delete(data, true);
		Assert.DoesNotContain("Exception", printed);
		return printed;
	}

	[Fact]
	public void NewPlayer_TheCitizensConversationGivesTheFindMission_BothParcelsCompleteIt_TheTowerLeavesTheTitleScreenClosed()
	{
		// The two DialogueTree taps step through the conversation before the parcels are
		// collected. The waits give the mission time to complete and the title screen time to open
		// and close.
		string printed = Play(false, null, "tap StartButton", "tap NPC", "tap DialogueTree", "tap DialogueTree", "tap Parcel_1", "tap Parcel_2",
			"wait 1", "tap TitanTowerButton", "wait 2", "tap ExitButton", "wait 2");
		Assert.Contains("coins 0 | missions: 2 (1) |", printed);
		Assert.Contains("coins 100 | missions:  |", printed);
		// Only the last line that mentions the title screen is checked, so an earlier "opened"
		// line does not satisfy the assertion.
		Assert.StartsWith("  title screen closed", printed.Split('\n').Last(l => l.Contains("title screen")));
	}

	[Fact]
	public void ExampleSave_BattleFromThePreBattleScreen_SmokeBombUsedWhenFull_RunsToItsEnd()
	{
		string printed = Play(true, new[] { "First Cast", "First Channel", "First Tofu", "Battle Tutorial Part 2", "Accessory PreBattle Equip and Usage", "Accessory Battle How to Charge" },
			new[] { "battle 2 1", "wait 2", "tap Selected", "tap SmokeBomb", "tap GoButton", "wait 13", "tap AccessoryButton" }.Concat(Enumerable.Repeat("wait 5", 20)).ToArray());
		Assert.Contains("party (Slot0, Slot1, Slot2) Beast Boy level 5, Starfire level 10 | bar (Selected): Boomtube, SmokeBomb | chosen: SmokeBomb", printed);
		Assert.Contains("battle waiting | player Beast Boy level 5", printed);
		Assert.Contains("AccessoryButton 100% | pickups:", printed);
		// Without a Singleline option, .* cannot cross a newline, so the 0% line has to come
		// directly after the echoed tap.
		Assert.Matches("> tap AccessoryButton\n  battle running .* AccessoryButton 0%", printed);
		Assert.Contains("  battle ended | player Starfire level 10", printed);
	}

	[Fact]
	public void Elevator_APortraitAfterTheBanner_ConfirmMakesRavenTheCityCharacter()
	{
		// The first tap on Raven comes before the banner has finished and is expected to do
		// nothing. The tap after "wait 1.2" is the one that opens the popup.
		string printed = Play(false, null, "tap StartButton", "elevator", "tap Raven", "wait 1.2", "tap Raven", "wait 1", "tap ConfirmButton", "tap Nope");
		Assert.Contains("popup gui_popup_head_raven, Raven (ConfirmButton", printed);
		Assert.Contains("city character Raven", printed);
		Assert.Contains("nothing named Nope is showing", printed);
	}
}
