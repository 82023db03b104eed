/*
 * Drives the level editor through Play commands that send mouse events, clicks and direct method
 * calls. It then checks the grid by reading the tags of objects named block_row|column. The editor
 * tests start from Play.Fresh so state from an earlier test does not leak in. The first test
 * covers painting, area fill, the long-press wheel, rotation, links, the palette and grid
 * resizing. The second covers saving, opening, deleting, undo and switching to play mode, and the
 * third checks that level text survives a compress and decompress round trip.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests {

	/// <summary>
	/// Resets the game through Play.Fresh, opens the editor from the main menu and lets two frames
	/// pass before the caller sends any input.
	/// </summary>
	static void Editor () {
		Play.Fresh ();
		Play.Run ("MainMenu LoadEditor", "frames 2");
	}

	/// <summary>
	/// Makes one left-button click on a cell. Column maps to x and row to negative y, so Place(4,
	/// 5) sends "mouse 5 -4 down" and then "mouse 5 -4 up". Press and release come with no frames
	/// between them, unlike the 25-frame holds used below to open the wheel on a tile.
	/// </summary>
	static void Place (int row, int column) {
		Play.Run ("mouse " + column + " " + -row + " down", "mouse " + column + " " + -row + " up");
	}

	/// <summary>
	/// Reads the tag of the block at a cell; the asserts expect "Null" for an empty cell and the
	/// block kind otherwise.
	/// </summary>
	static string Tag (int row, int column) {
		return Play.Find ("block_" + row + "|" + column).tag;
	}

	/// <summary>
	/// One long scenario: later steps rely on cells filled earlier, so reordering steps changes
	/// what the asserts see.
	/// </summary>
	[Fact]
	public void ClicksPlaceEraseFillAndTheWheelActsOnATile () {
		Editor ();
		Assert.True (Tiler.instance.isEditorMode);
		Assert.True (Play.Shown ("OnlyEditor"));
		Assert.False (Play.Shown ("OnlyGame"));
		Assert.Equal (14, Play.Find ("Palette").transform.childCount);

		Play.Run ("click NullButton(Clone)[1]");
		Assert.Equal ("Ground", Tiler.instance.cbrush.sprite.name);
		Place (0, 0);
		Assert.Equal ("Ground", Tag (0, 0));
		// Mouse button 1 erases, turning the cell back to Null.
		Play.Run ("mouse 0 0 down 1", "mouse 0 0 up 1");
		Assert.Equal ("Null", Tag (0, 0));

		// Pressing at column 1, row 1, moving to column 3, row 2 and releasing fills rows 1 to 2
		// and columns 1 to 3. Cells 3|3 and 1|4 lie just outside that rectangle and stay empty.
		Play.Run ("mouse 1 -1 down", "frames 5", "mouse 3 -2 move", "frames 25", "mouse 3 -2 up");
		Assert.Equal ("Ground", Tag (1, 1));
		Assert.Equal ("Ground", Tag (2, 3));
		Assert.Equal ("Null", Tag (3, 3));
		Assert.Equal ("Null", Tag (1, 4));

		// Holding for 25 frames on a filled cell opens the wheel instead of placing; a plain
		// Ground block shows no Interact entry.
		Play.Run ("mouse 1 -1 down", "frames 25", "mouse 1 -1 up");
		Assert.True (Play.Get<Animator> ("Wheel").GetBool ("on"));
		Assert.False (Play.Shown ("Wheel/Interact"));
		Play.Run ("Tiler RotateBlock false");
		Assert.Equal (90f, Play.Find ("block_1|1").transform.localEulerAngles.z);
		Play.Run ("Tiler DeleteObj");
		Assert.Equal ("Null", Tag (1, 1));
		Assert.False (Play.Get<Animator> ("Wheel").GetBool ("on"));

		// Brush rotation set with Rotate is applied to each block placed afterwards, so 4|5 comes
		// out at 90 degrees.
		Play.Run ("BoxButton(Clone) BoxSet 5", "Tiler Rotate false");
		Assert.Equal (90f, Tiler.instance.cbrush.rectTransform.localEulerAngles.z);
		Place (4, 5);
		Place (4, 7);
		Assert.Equal (90f, Play.Find ("block_4|5").transform.localEulerAngles.z);
		// After this click sequence, the asserts expect the box at 4|5 to target the one at 4|7.
		Place (4, 5);
		Place (4, 5);
		Place (4, 7);
		Assert.Same (Play.Find ("block_4|7").transform, Play.Get<TeleBox> ("block_4|5").target);
		Place (4, 3);
		// Opens the wheel on 4|3, then DelBound and WheelHide close it. The next drag starts at
		// column -5, row -5, outside the grid, and fills nothing: 3|3 stays empty and 4|3 keeps
		// its box.
		Play.Run ("mouse 3 -4 down", "frames 25", "mouse 3 -4 up", "Tiler DelBound", "UIControl WheelHide");
		Play.Run ("BoxButton(Clone) BoxSet 1", "mouse -5 5 down", "frames 25", "mouse 3 -3 move", "frames 5", "mouse 3 -3 up");
		Assert.Equal ("Null", Tag (3, 3));
		Assert.Equal ("Box", Tag (4, 3));

		Play.Run ("BoxButton(Clone) BoxSet 7");
		Place (5, 1);
		Play.Run ("BoxButton(Clone) BoxSet 9");
		Place (5, 3);
		Place (5, 1);
		Place (5, 3);
		// Clicking 5|1 then 5|3 links the button to the animator of the block at 5|3.
		Assert.Same (Play.Get<Animator> ("block_5|3"), Play.Get<ButtonGame> ("block_5|1").anim);
		Play.Run ("mouse 3 -5 down", "frames 25", "mouse 3 -5 up");
		Assert.True (Play.Shown ("Wheel/InteractSecond"));
		Play.Run ("Tiler Interact true", "Tiler Interact false");
		Assert.True (Play.Get<Animator> ("block_5|3").GetBool ("secondary"));
		// Erasing 5|4 and rotating 5|3 must leave that link intact.
		Play.Run ("mouse 5 -4 down 1", "mouse 5 -4 up 1", "mouse 3 -5 down", "frames 25", "mouse 3 -5 up", "Tiler RotateBlock false");
		Assert.Same (Play.Get<Animator> ("block_5|3"), Play.Get<ButtonGame> ("block_5|1").anim);

		Play.Run ("BoxButton(Clone) BoxSet 2");
		Place (3, 0);
		// Two ChangeObj steps move the brush to index 2, and holding ScrollUp for five frames
		// scrolls the palette above position zero.
		Play.Run ("UIControl ChangeObj false", "UIControl ChangeObj false", "ScrollUp set_Pressed true", "frames 5");
		Assert.Equal ("brush", Play.Find ("BrushPreview").transform.GetChild (0).name);
		Assert.Equal (2, Tiler.instance.brush1);
		// Placing a Player at 3|2 empties 3|0, so the grid keeps only one Player.
		Place (3, 2);
		Assert.Equal ("Null", Tag (3, 0));
		Assert.Equal ("Player", Tag (3, 2));
		Assert.True (Play.Get<UnityEngine.UI.ScrollRect> ("Palette").verticalNormalizedPosition > 0);

		// Resizing to 5 columns and 4 rows keeps block_3|4, the last cell, and drops row 4.
		Play.Run ("set InputX 5", "set InputY 4", "Tiler Reload false");
		Assert.NotNull (GameObject.Find ("block_3|4"));
		Assert.Null (GameObject.Find ("block_4|0"));
		// An empty width leaves the grid as it was: 3|4 still exists and 3|5 does not.
		Play.Run ("set InputX ", "Tiler Reload false", "set  InputY 5");
		Assert.NotNull (GameObject.Find ("block_3|4"));
		Assert.Null (GameObject.Find ("block_3|5"));
		Assert.Equal ("5", Tiler.instance.inpy.text);
		// Clear empties the grid, and the asserts expect the width text "8" afterwards.
		Play.Run ("Tiler Clear");
		Assert.Equal ("Null", Tag (5, 7));
		Assert.Equal ("8", Tiler.instance.inpx.text);
		Assert.Empty (Engine.errors);
	}

	/// <summary>
	/// Builds links, rotation, activity and a background step, saves them as text, then checks
	/// opening, deletion, undo and play mode.
	/// </summary>
	[Fact]
	public void SaveOpenDeleteUndoAndTestPlay () {
		Editor ();
		Play.Run ("BoxButton(Clone) BoxSet 5");
		Place (0, 1);
		Place (0, 3);
		Place (0, 1);
		Place (0, 3);
		Play.Run ("BoxButton(Clone) BoxSet 7");
		Place (0, 0);
		Play.Run ("BoxButton(Clone) BoxSet 8", "Tiler Rotate false");
		Place (2, 3);
		Place (0, 0);
		Place (2, 3);
		Play.Run ("mouse 3 -2 down", "frames 25", "mouse 3 -2 up", "Tiler Interact true", "BoxButton(Clone) BoxSet 2", "Tiler Rotate true");
		Place (4, 0);
		// SaveText writes one line per row. The first number of each token is the BoxSet index
		// placed there, so row 0 reads 7 at column 0 and 5 at columns 1 and 3. After the =====
		// separator, each link line lists source row, source column, target row and target column:
		// 0|0 to 2|3 and 0|1 to 0|3.
		Play.Run ("UIControl SetBackgroundStep true", "set FileName first", "Tiler SaveText");
		string[] text = File.ReadAllLines ("sdcard/TiledBall/local/first.txt");
		Assert.Equal ("7r0a0|5r0a0|0r0a0|5r0a0|0r0a0|0r0a0|0r0a0|0r0a0|", text [0]);
		Assert.Equal ("0r0a0|0r0a0|0r0a0|8r1a10|0r0a0|0r0a0|0r0a0|0r0a0|", text [2]);
		Assert.Equal (new[] { "=====", "0.0.2.3.", "0.1.0.3.", "1b" }, text [6..10]);

		// SaveTo writes a second copy that is deleted later. Clear and stepping the background
		// back give the reopen something to restore.
		Play.Run ("set FileName second", "Tiler SaveTo", "Tiler Clear", "UIControl SetBackgroundStep false");
		Assert.Equal ("Null", Tag (0, 1));
		// Opening first must rebuild both links, the on state, the 90 degree rotation and
		// background 1.
		Play.Run ("ButtonFileName=first SetNameButton");
		Assert.Same (Play.Find ("block_0|3").transform, Play.Get<TeleBox> ("block_0|1").target);
		Assert.Same (Play.Get<Animator> ("block_2|3"), Play.Get<ButtonGame> ("block_0|0").anim);
		Assert.True (Play.Get<Animator> ("block_2|3").GetBool ("on"));
		Assert.Equal (90f, Play.Find ("block_2|3").transform.localEulerAngles.z);
		Assert.Equal (1, Tiler.instance.uic.bg_id);

		// The delete dialog shows the chosen name; confirming removes second.lvl and leaves one
		// entry in FileList.
		Play.Run ("OpenScrollPanel SetActive true", "ButtonFileName=second Del");
		Assert.Equal ("second", Play.Text ("DeleteDialog/Text"));
		Play.Run ("DeleteDialog DeleteFile");
		Assert.False (File.Exists ("sdcard/TiledBall/local/second.lvl"));
		Assert.False (Play.Shown ("DeleteDialog"));
		Assert.Equal (1, Play.Find ("FileList").transform.childCount);

		// After two placements, Undo false twice removes them newest first, and Undo true puts 5|0
		// back.
		Play.Run ("BoxButton(Clone) BoxSet 1");
		Place (5, 0);
		Place (5, 1);
		Play.Run ("Tiler Undo false");
		Assert.Equal ("Ground", Tag (5, 0));
		Assert.Equal ("Null", Tag (5, 1));
		Play.Run ("Tiler Undo false");
		Assert.Equal ("Null", Tag (5, 0));
		Play.Run ("Tiler Undo true");
		Assert.Equal ("Ground", Tag (5, 0));

		// ChangeMode switches to play. ToStartPos returns the ball to the Player placed at 4|0,
		// which is x 0, y -4.
		Play.Run ("Tiler ChangeMode", "frames 1");
		Assert.False (Tiler.instance.isEditorMode);
		Assert.True (Play.Shown ("OnlyGame"));
		Play.Run ("UIControl InputRight true", "frames 3");
		Play.Ball.transform.position = new Vector3 (3, -3, 0);
		Play.Run ("Tiler ToStartPos");
		Assert.Equal (new Vector2 (0, -4), (Vector2)Play.Ball.transform.position);
		// Switching back to the editor keeps the edited grid.
		Play.Run ("Tiler ChangeMode");
		Assert.True (Tiler.instance.isEditorMode);
		Assert.Equal ("Ground", Tag (5, 0));
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void LevelFilesArePackedAndComeBackTheSame () {
		Play.Level (0, 1);
		string level = Tiler.instance.levels_easy [0].text.TrimEnd ('\n');
		string repeats = new string ('7', 5000) + "|" + string.Concat (System.Linq.Enumerable.Repeat ("1r0a0|", 800));
		foreach (string text in new[] { level, repeats }) {
			Tiler.instance.CompressText (text.Split ('\n'), "sdcard/packed.lvl");
			Assert.Equal (text + "\n", Tiler.instance.DecompressFile ("sdcard/packed.lvl"));
		}
		Assert.True (new FileInfo ("sdcard/packed.lvl").Length < repeats.Length / 20);
	}
}
