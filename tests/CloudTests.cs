/*
 * Starts the CloudSyncServer as a separate process on a free loopback port for each test instance.
 * Each simulated device gets its own data folder whose cached settings point at that server. The
 * tests then cover save conflicts, silently taking a newer save from another device, and resyncing
 * after an interrupted upload. Cloud() reads the stored slot directly over HTTP, so in-game state
 * can be compared with what the server holds. Dispose stops the server and the client before the
 * base teardown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Analytics;
using UnityEngine;
using Xunit;

/// <summary>Two devices of one player against the cloud-sync server stand-in, started on a free loopback port.</summary>
public class CloudTests : GameTest, IDisposable
{
	readonly Process server;
	readonly string url;
	readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public CloudTests()
	{
		// Binding port 0 makes the OS choose a free port; the listener is stopped straight away so
		// that the server process can bind that number.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "CloudSyncServer.dll"), "--port", port.ToString() }) start.ArgumentList.Add(arg);
		server = Process.Start(start);
		var ready = server.StandardOutput.ReadLineAsync();
		// The server is expected to print a line containing "listening" once it is ready; a null
		// line means its output closed before that.
		if (!ready.Wait(TimeSpan.FromSeconds(30)) || ready.Result == null || !ready.Result.Contains("listening"))
		{
			// A constructor that throws leaves no instance for the test runner to dispose, so the
			// process and the HTTP client are released here.
			Dispose();
			throw new InvalidOperationException("The cloud-sync server did not start");
		}
		url = "http://127.0.0.1:" + port + "/";
	}

	/// <summary>
	/// Because the class redeclares IDisposable, this method, which hides GameTest.Dispose, is the
	/// one called through the interface; it must still call base.Dispose itself.
	/// </summary>
	public new void Dispose()
	{
		if (!server.HasExited) { server.Kill(); server.WaitForExit(5000); }
		server.Dispose();
		http.Dispose();
		base.Dispose();
	}

	/// <summary>The game on one device (a data folder of its own, pointed at the server), logged in.</summary>
	string Device(string name)
	{
		string path = Path.Combine(DataPath, name);
		Directory.CreateDirectory(Path.Combine(path, "StringCache"));
		// The game on this device reads CloudSyncUrl from this cached settings file, which points
		// it at the test server instead of any default.
		File.WriteAllText(Path.Combine(path, "StringCache", "Settings"), "{\"CloudSyncUrl\": \"" + url + "\"}");
		Start(dataPath: path);
		Run("tap Facebook FacebookManager.LoginFromFarmersDialog");
		Host.Wait(2);
		// The originatorId identifies this device; the tests compare it with the OriginatorId
		// stored in the cloud to tell whose save is there.
		return Player.originatorId;
	}

	string Slot { get { return url + "saved-game/" + Game.settings.FacebookAppId + "/100000000000001/android"; } }
	/// <summary>
	/// Blocks on .Result so tests can read the slot's JSON synchronously between game steps.
	/// </summary>
	JsonNode Cloud() { return JsonNode.Parse(http.GetStringAsync(Slot).Result); }
	bool SyncMenuShown { get { return Host.Find("HUD/CloudSyncMenu").activeSelf; } }

	/// <summary>Device A saves 42 gems on pause; device B with 7 gems of its own meets A's save on resume.</summary>
	string ConflictOnDeviceB()
	{
		Device("A");
		Player.Gems.Value = 42;
		Run("pause");
		Host.Wait(1);
		Run("quit");
		string b = Device("B");
		Player.Gems.Value = 7;
		// B's own pause save must not overwrite A's save, because that save came from another
		// originator; the resume that follows then finds a conflict.
		Run("pause");
		Host.Wait(1);
		Run("resume");
		Host.Wait(2);
		return b;
	}

	/// <summary>
	/// Gems are stored as mantissa-exponent strings: 7 is "7e0" and 42 is "4.2e1".
	/// </summary>
	[Theory]
	[InlineData("Local", 7, "7e0")]
	[InlineData("Cloud", 42, "4.2e1")]
	public void TheConflictChoiceDecidesTheProgressAndAPlainSaveNeverOverwritesAnotherDevice(string keep, int gems, string savedGems)
	{
		string b = ConflictOnDeviceB();
		Assert.True(SyncMenuShown && Find<CloudSyncPopupManager>().ReadyToSync.activeSelf);
		Assert.Equal("Level 01", Find<CloudSyncPopupManager>().LocalXp.text);
		Assert.NotEqual(b, (string)Cloud()["OriginatorId"]);
		// Events are cleared so that Single later sees only the conflict event caused by this
		// choice.
		Flurry.Events.Clear();

		// Choosing a side takes two taps, Use then Confirm, on the same popup.
		Run("tap HUD/CloudSyncMenu CloudSyncPopupManager.Use" + keep + "Progress", "tap HUD/CloudSyncMenu CloudSyncPopupManager.Confirm" + keep + "Progress");
		Host.Wait(3);
		Assert.Equal(gems, Player.Gems.Value.ToInt());
		// Whichever progress is kept, the device keeps its own originatorId, so the cloud
		// afterwards holds B's identity.
		Assert.Equal(b, Player.originatorId);
		Assert.Equal(savedGems, (string)Cloud()["Body"]["Gems"]);
		Assert.Equal(b, (string)Cloud()["OriginatorId"]);
		Assert.Equal(keep.ToUpper(), Flurry.Events.Single(e => e.Name == "Sync_Conflict").Parameters["LoadedFrom"]);

		// The device's own save in the cloud: no popup at the next resume.
		Run("tap HUD UIManager.CloseCloudSyncMenu", "pause");
		Host.Wait(1);
		Run("resume");
		Host.Wait(2);
		Assert.False(SyncMenuShown);
	}

	[Fact]
	public void ResumeTakesANewerSaveOfAnotherDeviceWithoutAskingWhenThisDeviceMadeNoProgress()
	{
		string b = Device("B");
		Run("pause");
		Host.Wait(1);
		var other = Cloud().AsObject();
		// The stored save is rewritten to look as if another device made it, with 42 gems, and is
		// then forced back into the slot.
		other["OriginatorId"] = "other device";
		other["Body"]["originatorId"] = "other device";
		other["Body"]["Gems"] = "4.2e1";
		// A friend gone from the Graph, then one whose picture this device lacks.
		other["Body"]["FriendFarmers"] = JsonNode.Parse("{\"100000000000009\": {\"Id\": \"100000000000009\", \"Name\": \"Sam\"}, \"100000000000004\": {\"Id\": \"100000000000004\", \"Name\": \"Kim\"}}");
		http.PostAsync(Slot + "?forceSave=true", new StringContent(other.ToJsonString(), Encoding.UTF8)).Result.EnsureSuccessStatusCode();

		Run("resume");
		Host.Wait(3);
		Assert.False(SyncMenuShown);
		Assert.Equal(42, Player.Gems.Value.ToInt());
		Assert.Equal(b, Player.originatorId);
		// The friend whose picture this device lacked has its image downloaded into B's own data
		// folder during the takeover.
		Assert.True(File.Exists(Path.Combine(DataPath, "B", "100000000000004.png")));
	}

	[Fact]
	public void AKeptLoginSyncsAtTheNextStartAfterAnotherDeviceQuitAtOnceAndOneDroppedItsConnection()
	{
		Device("A");
		Run("quit");
		Device("B");
		Run("quit");
		// A device that closes with its save in flight: the connection drops before the answer.
		var at = new Uri(url);
		using (var gone = new TcpClient(at.Host, at.Port))
		{
			// The request claims a body of 99 bytes but sends only "{", so the server is left
			// waiting on an incomplete upload.
			gone.GetStream().Write(Encoding.ASCII.GetBytes("POST " + new Uri(Slot).AbsolutePath + " HTTP/1.1\r\nHost: " + at.Authority + "\r\nContent-Length: 99\r\n\r\n{"));
			System.Threading.Thread.Sleep(500);
			// A linger time of zero makes the close at the end of the using block an abortive
			// reset rather than a normal shutdown.
			gone.LingerState = new LingerOption(true, 0);
		}

		// B restarts from its existing folder with no login tap; the login it kept is what
		// triggers the sync check at startup.
		Start(dataPath: Path.Combine(DataPath, "B"));
		Host.Wait(3);
		Assert.True(SyncMenuShown && Find<CloudSyncPopupManager>().ReadyToSync.activeSelf);
	}
}
