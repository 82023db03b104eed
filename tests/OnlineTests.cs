/*
 * Runs the online level features against LevelServer, an HTTP server on a free loopback port that
 * the game reaches through the http_proxy variable. xUnit builds a new instance for each test, so
 * each test gets its own temporary server folder, seeded with two packed levels, plus one level
 * already in the downloaded folder. Dispose closes the server, clears the variable and deletes the
 * folder. The tests move server files aside to make requests fail, then move them back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The levels server stand-in on a loopback port, the game's requests pointed at it by http_proxy.</summary>
public class OnlineTests : IDisposable {

	readonly string folder = Path.Combine (Path.GetTempPath (), "tiledball-server-" + Guid.NewGuid ().ToString ("N"));
	readonly HttpListener server;

	public OnlineTests () {
		// Binding to port 0 lets the system choose a free port; the number is read and the probe
		// is stopped so the server can take that port.
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		server = LevelServer.Start (port, folder);
		Environment.SetEnvironmentVariable ("http_proxy", "http://127.0.0.1:" + port);
		// Fresh runs only after the proxy is set, and it wipes sdcard, so the local level files
		// are written after it.
		Play.Fresh ();
		Pack (folder + "/Levels/far.lvl");
		Pack (folder + "/Levels/near.lvl");
		Pack ("sdcard/TiledBall/online/near.lvl");
	}

	public void Dispose () {
		server.Close ();
		Environment.SetEnvironmentVariable ("http_proxy", null);
		Directory.Delete (folder, true);
	}

	static void Pack (string path) {
		// Every packed level has the same content, the text level easy1 compressed with CLZF2, so
		// the byte comparisons below check which file was copied rather than which level it holds.
		File.WriteAllBytes (path, CLZF2.Compress (Encoding.ASCII.GetBytes (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Levels", "easy1.txt")))));
	}

	[Fact]
	public void TheMenuListsLocalDownloadedAndServerLevelsAndPlaysThem () {
		Pack ("sdcard/TiledBall/local/mine.lvl");
		Play.Run ("MainMenu UpdateOpenMenu", "frames 20");
		// Three entries: the local mine, plus near and far from the server; near is also already
		// downloaded but appears only once.
		Assert.Equal (3, Play.Find ("OpenLevelsList").transform.childCount);
		Assert.True (Play.Get<MainMenuOpenLevel> ("ButtonFileName=far").isNeedToDownload);
		// With far moved out of Levels the download fails, so the menu stays in main and writes no
		// local copy.
		File.Move (folder + "/Levels/far.lvl", folder + "/far.lvl");
		Play.Run ("ButtonFileName=far OpenLvl", "frames 3");
		Assert.Equal ("main", SceneManager.current);
		Assert.False (File.Exists ("sdcard/TiledBall/online/far.lvl"));
		File.Move (folder + "/far.lvl", folder + "/Levels/far.lvl");

		Play.Run ("ButtonFileName=far OpenLvl", "frames 3");
		Assert.Equal (File.ReadAllBytes (folder + "/Levels/far.lvl"), File.ReadAllBytes ("sdcard/TiledBall/online/far.lvl"));
		Assert.Equal ("level", SceneManager.current);
		Assert.Equal ("far", Tiler.instance.levelname);
		// "0/1" is the key counter of the loaded level, showing that the downloaded file was
		// parsed.
		Assert.Equal ("0/1", Play.Text ("TextKeys"));

		Play.Run ("UIControl ExitApp", "frames 1", "MainMenu UpdateOpenMenu", "frames 20", "ButtonFileName=mine OpenLvl", "frames 3");
		Assert.Equal ("mine", Tiler.instance.levelname);
		Assert.Empty (Engine.errors);
	}

	[Fact]
	public void ServerListDownloadShareOverwriteAndRefusals () {
		Play.Run ("MainMenu LoadEditor", "frames 2", "UIControl ServerGetFiles", "frames 20");
		// near is already in the downloaded folder, so only far is expected to be flagged as still
		// on the server.
		Assert.Equal (2, Play.Find ("ServerFileList").transform.childCount);
		Assert.True (Play.Get<Animator> ("ButtonFileName=far").GetBool ("isOnServer"));
		Assert.False (Play.Get<Animator> ("ButtonFileName=near").GetBool ("isOnServer"));
		Play.Run ("Tiler DownloadFile far", "frames 3");
		Assert.Equal (File.ReadAllBytes (folder + "/Levels/far.lvl"), File.ReadAllBytes ("sdcard/TiledBall/online/far.lvl"));

		// Sharing under a name the server already has opens the overwrite prompt instead of
		// uploading.
		Play.Run ("set FileName far", "Tiler SaveTo", "ButtonShare=far SetSendFile", "frames 3", "ButtonSend SendFile", "frames 10");
		Assert.True (Play.Shown ("PanelSendExist"));
		Play.Run ("ButtonOverwrite Back");
		// Uploads are expected under Upload with the file name followed by "@", the user name and
		// "_id".
		string uploaded = folder + "/Upload/shared.lvl@" + Environment.UserName + "_id";
		Play.Run ("set FileName shared", "Tiler SaveTo", "ButtonShare=shared SetSendFile", "frames 3", "ButtonSend SendFile", "frames 10");
		Assert.Equal (File.ReadAllBytes ("sdcard/TiledBall/local/shared.lvl"), File.ReadAllBytes (uploaded));
		Assert.Equal ("File shared.lvl@" + Environment.UserName + "_id uploaded", Play.Text ("PanelInfo/Text"));

		// One box is changed and the level saved again, so the overwrite sends an edited file to
		// the same upload name.
		Play.Run ("BoxButton(Clone) BoxSet 1", "mouse 0 0 down", "mouse 0 0 up", "Tiler SaveTo", "ButtonShare=shared SetSendFile", "frames 3", "ButtonSend SendFile");
		Assert.True (Play.Shown ("PanelSendExist"));
		Play.Run ("ButtonOverwrite SendFileOverwrite", "frames 10");
		Assert.Equal (File.ReadAllBytes ("sdcard/TiledBall/local/shared.lvl"), File.ReadAllBytes (uploaded));

		// A zero-filled file of 102400 bytes is expected to be refused as too big, with nothing
		// uploaded.
		File.WriteAllBytes ("sdcard/TiledBall/local/big.lvl", new byte[102400]);
		Play.Run ("UIControl Tst false", "ButtonShare=big SetSendFile", "frames 3", "ButtonSend SendFile", "frames 10");
		Assert.Equal ("Error!      File too big.", Play.Text ("PanelInfo/Text"));
		Assert.False (File.Exists (folder + "/Upload/big.lvl@" + Environment.UserName + "_id"));

		// Listing the user name in Blacklist.txt makes the server deny the upload; downloads are
		// expected to keep working without showing the Inet panel.
		File.WriteAllText (folder + "/Blacklist.txt", Environment.UserName + "\n");
		Play.Run ("ButtonShare=shared SetSendFile", "frames 3", "ButtonSend SendFile", "ButtonOverwrite SendFileOverwrite", "frames 10");
		Assert.Equal ("Access denied", Play.Text ("PanelInfo/Text"));
		File.Move (folder + "/Levels/far.lvl", folder + "/far.lvl");
		Play.Run ("Tiler DownloadFile far", "frames 3");
		Assert.Equal (File.ReadAllBytes (folder + "/far.lvl"), File.ReadAllBytes ("sdcard/TiledBall/online/far.lvl"));
		Assert.False (Play.Shown ("Inet"));
		Assert.Empty (Engine.errors);
	}
}
