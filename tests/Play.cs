/*
 * Test helper that resets the game state, feeds text commands to Game.Run one at a time, and turns
 * spec strings into objects, components, label text or visibility.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Plays the game through the start program, as a person types it.</summary>
static class Play {

	public static void Fresh () {
		PlayerPrefs.DeleteAll ();
		if (Directory.Exists ("sdcard")) {
			Directory.Delete ("sdcard", true);
		}
		// The difficulty, gravity and error list are reset before Boot, so one test's changes do
		// not carry over into the next.
		Directory.Delete (Application.temporaryCachePath, true);
		Stats.difficulty = 0;
		Physics2D.gravity = new Vector2 (0, -9.81f);
		Engine.errors.Clear ();
		Game.Boot ();
	}

	/// <summary>A fresh start, then a built-in level.</summary>
	public static void Level (int difficulty, int level) {
		Fresh ();
		Run ("MainMenu SetDifficulty " + difficulty, "MainMenu LoadGame " + level, "frames 2");
	}

	public static void Run (params string[] lines) {
		foreach (string line in lines) {
			Game.Run (line);
		}
	}

	/// <summary>What the commands print.</summary>
	public static string Out (params string[] lines) {
		TextWriter was = Console.Out;
		StringWriter w = new StringWriter ();
		// Console is restored in the finally block, so a command that throws still leaves output
		// going to the real console for later tests.
		Console.SetOut (w);
		try {
			Run (lines);
		} finally {
			Console.SetOut (was);
		}
		return w.ToString ();
	}

	public static GameObject Find (string spec) {
		return Game.Find (spec);
	}

	public static T Get<T> (string spec) where T : Component {
		return Game.Find (spec).GetComponent<T> ();
	}

	public static string Text (string spec) {
		return Get<Text> (spec).text;
	}

	public static bool Shown (string spec) {
		return Game.Find (spec, true).activeInHierarchy;
	}

	public static PlayerControl Ball { get { return PlayerControl.instance; } }
	public static Rigidbody2D Body { get { return PlayerControl.instance.GetComponent<Rigidbody2D> (); } }
}
