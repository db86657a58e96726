/*
 * Static pool of hint and quote lines shown on the death screen. GameDirector.Awake fills it
 * through populateList, and retreiveQuote picks a random line.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hints {
	/// <summary>
	/// Shared across scenes; populateList appends without clearing, so each call adds another copy
	/// of all 26 lines, keeping their odds equal.
	/// </summary>
	public static List<string> hints = new List<string>();
	
	public static void populateList()
	{
		// Each entry is the text, a newline, then an attribution line.
		hints.Add("Swipe down to counter enemy attacks\n- Rennelio Nortevia");
		hints.Add("Swipe left/right to dodge enemy attacks\n- Rennelio Nortevia");
		hints.Add("Swipe left/right in the air to attack\n- Rennelio Nortevia");
		hints.Add("Try juggling enemies\n- Rennelio Nortevia");
		hints.Add("Spamming attacks will not put you atop the leaderboards\n- Rennelio Nortevia");
		hints.Add("Remember to take a break!\n- Rennelio Nortevia");
		hints.Add("Like the game? Rate it on the app store!\n- Your Conscience");
		hints.Add("Tutorials don't teach you everything. Experiment!\n- Your Conscience");
		hints.Add("Get some upgrades to help you out\n- Rennelio Nortevia");
		hints.Add("Use the Gun to maintain a high combo count\n- Rennelio Nortevia");
		hints.Add("You don't need to tap on enemies to attack them\n- Rennelio Nortevia");
		hints.Add("Red orbs increase your score multiplier if you're at max health\n- Rennelio Nortevia");
		hints.Add("Score multiplier is key to a high score\n- Rennelio Nortevia");
		hints.Add("Swipe up/down on either side to attack left/right\n- Rennelio Nortevia");
		hints.Add("Think you're tough? Switch to a higher difficulty!\n- Rennelio Nortevia");
		hints.Add("The less time you take, the higher the score!\n- Rennelio Nortevia");
		hints.Add("You can switch weapons in the air\n- Rennelio Nortevia");
		hints.Add("What we are is God's gift to us. What we become is our gift to God\n- Eleanor Powell");
		hints.Add("If you want anything said, ask a man. If you want anything done, ask a woman\n- Margaret Thatcher");
		hints.Add("If you have knowledge, let others light their candles in it\n- Margaret Fuller");
		hints.Add("The future belongs to those who believe in the beauty of their dreams\n- Eleanor Roosevelt");
		hints.Add("The secret of getting ahead is getting started\n- Sally Berger");
		hints.Add("Don't look for big things, just do small things with great love\n- Mother Teresa");
		hints.Add("The question isn't who is going to let me; it's who is going to stop me\n- Ayn Rand");
		hints.Add("If you don't risk anything, you risk more\n- Erica Jong");
		hints.Add("Love is a fruit in season at all times, and within reach of every hand\n- Mother Teresa");
	}
	
	
	public static string retreiveQuote()
	{
		// The int overload excludes the upper bound, so the index is 0 to Count-1; on an empty
		// list Range returns 0 and indexing throws.
		return hints[Random.Range(0, hints.Count)];
	}
}
