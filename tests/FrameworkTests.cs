/*
 * Checks the screen manager, the screen queue, scene loading, the prefab pool, the JSON writer and
 * readers, encrypted prefs and server calls by driving the program's own classes inside a test
 * world. xUnit builds a new instance of this class, and so a fresh TestWorld, for every test, and
 * calls Dispose after each one. Dispose also clears the two config singletons that the tests
 * replace or edit. The tests run frames explicitly through EngineLoop or the TestWorld helpers, so
 * destruction, coroutine work and server replies are checked only after such calls. Screen names
 * other than the message box's exist only once UseScreens has installed them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Torrobex.API;
using Torrobex.Game;
using UnityEngine;
using Xunit;

// The framework's jobs (issue 4): screens, scene loads, the prefab pool, Json, SecurePrefs and a
// call to the server stand-in, each through the program's own code.
public class FrameworkTests : IDisposable
{
    /// <summary>
    /// Used to reach the private static instance fields that hold the config singletons.
    /// </summary>
    const BindingFlags PrivateStatic = BindingFlags.NonPublic | BindingFlags.Static;

    readonly TestWorld world = new TestWorld();

    public void Dispose()
    {
        // These are static fields, so a list set by UseScreens or a PlatformConfig edited by a
        // server test would still be there for the next test; they are cleared before the world is
        // disposed.
        typeof(UIListConfig).GetField("instance", PrivateStatic).SetValue(null, null);
        typeof(PlatformConfig).GetField("instance", PrivateStatic).SetValue(null, null);
        world.Dispose();
    }

    // Every screen name given opens the message box view.
    static UIListConfig UseScreens(params string[] names)
    {
        // Each call builds a new list and installs it over any earlier one, so only the names of
        // the latest call open. The list is returned so a test can add its own entries, such as
        // one whose view is missing.
        UIListConfig config = ScriptableObject.CreateInstance<UIListConfig>();
        foreach (string name in names)
        {
            config.uis.Add(new UIListConfig.Entry() { name = name, path = "UI/UIMsgBoxOK" });
        }
        typeof(UIListConfig).GetField("instance", PrivateStatic).SetValue(null, config);
        return config;
    }

    /// <summary>
    /// Added to a screen's object to log, at each close message, whether UIMgr still counts the
    /// screen as open. name is the object's name, which is the screen name, since screens open as
    /// roots named after themselves.
    /// </summary>
    class CloseRecorder : MonoBehaviour
    {
        public List<string> calls = new List<string>();

        void OnUIClosing() { calls.Add("closing, open " + UIMgr.IsOpen(name)); }

        void OnUIClose() { calls.Add("close, open " + UIMgr.IsOpen(name)); }
    }

    /// <summary>
    /// Has no behaviour of its own; it only gives the pool's loading coroutine an object to run on.
    /// </summary>
    class Owner : MonoBehaviour
    {
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void AScreenOpensAsARootNamedAfterItAndClosingTellsItThenDestroysIt()
    {
        Canvas box = UIMgr.Open(UIMsgBoxOK.uiName);
        Assert.NotNull(box);
        Assert.Same(box.gameObject, GameObject.Find(UIMsgBoxOK.uiName));
        Assert.Null(box.transform.parent);
        Assert.NotNull(box.GetComponent<UIMsgBoxOK>());
        Assert.True(UIMgr.IsOpen(UIMsgBoxOK.uiName));

        CloseRecorder recorder = box.gameObject.AddComponent<CloseRecorder>();
        UIMgr.Close(UIMsgBoxOK.uiName);
        // The expected log fixes the order: OnUIClosing arrives while the screen still counts as
        // open, and OnUIClose arrives after IsOpen has turned false.
        Assert.Equal(new[] { "closing, open True", "close, open False" }, recorder.calls);
        Assert.False(UIMgr.IsOpen(UIMsgBoxOK.uiName));
        // Closing only schedules destruction, which this frame carries out. box == null then holds
        // through Unity's overloaded equality for destroyed objects, which Assert.Null would miss
        // because it checks the plain reference.
        EngineLoop.Frame();
        Assert.True(box == null);
        Assert.Null(GameObject.Find(UIMsgBoxOK.uiName));

        UseScreens("ScreenA", "ScreenB", "ScreenC");
        Canvas b = UIMgr.Open("ScreenB");
        UIMgr.Open("ScreenC");
        UIMgr.Open("ScreenA");
        // B keeps its place while C and A close. It was hidden when C opened over it and is shown
        // again once it is the only screen left.
        UIMgr.CloseAll(new[] { "ScreenB" });
        Assert.Equal(1, UIMgr.GetActiveUICount());
        Assert.Equal("ScreenB", UIMgr.GetTopLocation());
        Assert.True(b.enabled);
        // The frame destroys only the closed screens; the kept one survives it.
        EngineLoop.Frame();
        Assert.True(b != null);
        Assert.Null(GameObject.Find("ScreenC"));
    }

    [Fact]
    public void AScreenOpenedToHideOthersHidesThoseBelowUntilItCloses()
    {
        UseScreens("Port", "Toast", "Popup");
        Canvas port = UIMgr.Open("Port");
        // false as Open's second argument lets Toast open without hiding Port.
        Canvas toast = UIMgr.Open("Toast", false);
        Assert.True(port.enabled && toast.enabled);

        Canvas popup = UIMgr.Open("Popup");
        Assert.False(port.enabled || toast.enabled);
        Assert.True(popup.enabled);
        Assert.Equal("Popup", UIMgr.GetTopLocation());

        // Closing Popup shows both again. Toast, the latest screen still open, becomes the top.
        UIMgr.Close("Popup");
        Assert.True(port.enabled && toast.enabled);
        Assert.Equal("Toast", UIMgr.GetTopLocation());
    }

    [Fact]
    public void AScreenWithNoViewOpensNothingAndClosingAScreenNotOpenDoesNothing()
    {
        // NoFile is listed but its view path has no file. The two nulls below therefore have
        // different causes: a name absent from the list, and a listed view that does not load.
        UseScreens("Listed").uis.Add(new UIListConfig.Entry() { name = "NoFile", path = "UI/NoSuchView" });

        Assert.Null(UIMgr.Open("NotListed"));
        Assert.Null(UIMgr.Open("NoFile"));
        Assert.Equal(0, UIMgr.GetActiveUICount());
        Assert.Null(UIMgr.GetTopLocation());

        // Closing a name that was never opened leaves the open screen and the count untouched.
        UIMgr.Open("Listed");
        UIMgr.Close("NotListed");
        Assert.Equal(1, UIMgr.GetActiveUICount());
    }

    [Fact]
    public void QueuedScreensOpenOneAtATimeEachAfterThePreviousHasClosed()
    {
        UseScreens("First", "Second", "Third", "Other");
        UIQueue queue = new UIQueue();
        // The three entries differ only in their two flags. The trace below shows what each pair
        // does while Other is open: Other is no longer open once First (false, false) opens,
        // Second (true, false) opens beside it, and Third (true, true) waits until it has closed.
        queue.EnqueueUI(() => UIMgr.Open("First"), false, false);
        queue.EnqueueUI(() => UIMgr.Open("Second"), true, false);
        queue.EnqueueUI(() => UIMgr.Open("Third"), true, true);
        UIMgr.Open("Other");

        queue.Update();
        Assert.False(UIMgr.IsOpen("Other"));
        Assert.True(UIMgr.IsOpen("First"));
        queue.Update();
        // Second stays queued while First is still open.
        Assert.False(UIMgr.IsOpen("Second"));

        UIMgr.Close("First");
        // A frame after each close lets the closed screen be destroyed before the queue is asked
        // again.
        EngineLoop.Frame();
        UIMgr.Open("Other");
        queue.Update();
        Assert.True(UIMgr.IsOpen("Second") && UIMgr.IsOpen("Other"));

        UIMgr.Close("Second");
        EngineLoop.Frame();
        queue.Update();
        Assert.False(UIMgr.IsOpen("Third"));
        UIMgr.Close("Other");
        queue.Update();
        Assert.True(UIMgr.IsOpen("Third"));
        // The queue still counts Third while its screen is open. It is empty only once that screen
        // has closed and a frame has run.
        Assert.False(queue.IsEmpty());
        UIMgr.Close("Third");
        EngineLoop.Frame();
        Assert.True(queue.IsEmpty());
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void ASceneLoadsThroughSceneMgrAndTakesTheRootsNotKeptWithIt()
    {
        UseScreens("Hud");
        GameObject plain = new GameObject("Plain");
        GameObject child = new GameObject("Child");
        child.transform.SetParent(plain.transform);
        GameObject kept = new GameObject("Kept");
        UnityEngine.Object.DontDestroyOnLoad(kept);
        UIMgr.Open("Hud");
        List<string> loaded = new List<string>();
        // Records each scene name the load reports, so the test can check that the event fires
        // once and for the scene asked.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

        SceneMgr mgr = SceneMgr.Instance;
        mgr.Load("Next");
        // Loading is spread over frames, so right after Load nothing has progressed yet.
        Assert.True(mgr.IsLoading());
        Assert.Equal(0f, mgr.GetProgress());

        Assert.True(TestWorld.RunUntil(() => !mgr.IsLoading(), 5));
        Assert.Equal(new[] { "Next" }, loaded);
        Assert.Equal(1f, mgr.GetProgress());
        // Plain went as a root of the old scene, and its child went with it. Kept survives through
        // DontDestroyOnLoad. The open Hud screen is closed by the load, while SceneMgr stays the
        // same instance.
        Assert.True(plain == null && child == null);
        Assert.True(kept != null);
        Assert.Same(mgr, SceneMgr.Instance);
        Assert.False(UIMgr.IsOpen("Hud"));
        Assert.Equal(0, UIMgr.GetActiveUICount());
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void APooledObjectComesBackFromThePoolAfterItIsReleased()
    {
        // Loaded through Resources.Load, which reads the PrefabPoolConfig JSON under
        // Assets/Resources. The first entry whose prefab resolved is used, so the pool has
        // something to copy.
        PrefabPoolConfig config = Resources.Load<PrefabPoolConfig>("PrefabPoolConfig");
        Assert.NotNull(config);
        string name = config.entries.Find(x => x.prefab != null).name;
        Owner owner = new GameObject("Loader").AddComponent<Owner>();
        float progress = 0f;
        // Filling the pool runs as a coroutine on the owner and reports progress through the
        // callback, reaching 1 when done.
        owner.StartCoroutine(PrefabPool.InitFromConfigCR(owner, true, x => progress = x));
        Assert.True(TestWorld.RunUntil(() => progress == 1f, 5));

        // A copy comes out inactive and at the root, so the caller places and activates it.
        GameObject first = PrefabPool.Get(name);
        Assert.NotNull(first);
        Assert.False(first.activeSelf);
        Assert.Null(first.transform.parent);
        first.SetActive(true);
        GameObject second = PrefabPool.Get(name);
        // An active copy that has not been released is not handed out again, so the pool gives
        // another.
        Assert.NotSame(first, second);

        PrefabPool.Release(first);
        Assert.False(first.activeSelf);
        // Release deactivates the copy and makes it the next one Get returns.
        Assert.Same(first, PrefabPool.Get(name));
        Assert.Null(PrefabPool.Get("NoSuchPooledPrefab"));

        // The spare copies outlive a scene load; one handed out goes with its scene.
        PrefabPool.Release(second);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        EngineLoop.Frame();
        // First was handed out again by the Get above and so belongs to the scene, which is why
        // the load destroys it. Second had been released before the load and comes back out.
        Assert.True(first == null);
        Assert.Same(second, PrefabPool.Get(name));
    }

    [Fact]
    public void AnObjectThePoolDidNotMakeIsDestroyedOnRelease()
    {
        GameObject stranger = new GameObject("Stranger");
        // An object the pool did not make is not kept as a spare but destroyed, and like any
        // destroy this takes effect only once a frame has run.
        PrefabPool.Release(stranger);
        EngineLoop.Frame();
        Assert.True(stranger == null);
    }

    // Issue 12: a fired shot falls under gravity below its limit and goes back to the pool.
    [Fact]
    public void AFiredCannonballFallsBelowItsLimitAndReturnsToThePool()
    {
        Owner owner = new GameObject("Loader").AddComponent<Owner>();
        float progress = 0f;
        owner.StartCoroutine(PrefabPool.InitFromConfigCR(owner, true, x => progress = x));
        Assert.True(TestWorld.RunUntil(() => progress == 1f, 5));

        GameObject ball = PrefabPool.Get("Cannonball");
        ball.SetActive(true);
        ball.GetComponent<Projectile>().Launch(null, null, new Vector3(0f, 1.5f, 0f), new Vector3(0f, 5f, 20f), null);
        // Ten frames at the loop's 1/30 s make a third of a second. The z check therefore needs an
        // average forward speed above 15 per second, and the ball must still be active.
        EngineLoop.Frames(10);
        Assert.True(ball.activeSelf);
        Assert.True(ball.transform.position.z > 5f);
        // Ninety frames give the ball three seconds to fall below its limit and deactivate. Get
        // then returns that same ball.
        Assert.True(TestWorld.FramesUntil(() => !ball.activeSelf, 90));
        Assert.Same(ball, PrefabPool.Get("Cannonball"));
    }

    //_____________________________________________________________________________________________
    // Issue 12: a touch on the scene, as the host gives it, reaches the level: a tap closes the
    // open screen and a drag turns the free camera.
    [Fact]
    public void ATapOnTheSceneClosesTheOpenScreenAndADragTurnsTheCamera()
    {
        GameplayTests.Boot();
        // SendMessage calls OnStashBtn by name on UIBase's components; the stash screen must then
        // open within 10 frames.
        GameObject.Find("UIBase").SendMessage("OnStashBtn");
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UIStash.uiName), 10));
        // A down and an up with no frame between and no movement make the tap.
        EngineLoop.TouchDown(new Vector3(640f, 360f, 0f));
        EngineLoop.TouchUp();
        Assert.True(TestWorld.FramesUntil(() => !UIMgr.IsOpen(UIStash.uiName), 10));

        FreeRotateCam cam = Camera.main.GetComponent<ShipCamera>().FreeRotateMode;
        float angle = cam.currAngle;
        // The drag moves 400 points across and 20 in y, with a frame after each step so the camera
        // can read it.
        EngineLoop.TouchDown(new Vector3(400f, 300f, 0f));
        EngineLoop.Frame();
        EngineLoop.TouchMove(new Vector3(800f, 320f, 0f));
        // The check below wraps the change into -180 to 180, so a turn across 0 counts by its
        // size. For example, from 350 to 5 degrees the raw difference is -345; Repeat(-165, 360)
        // gives 195, and minus 180 that is 15.
        EngineLoop.Frame();
        // Issue 19: with the sensitivity inside its range, a 400-point drag turns it over 10 degrees.
        Assert.InRange(Mathf.Abs(Mathf.Repeat(cam.currAngle - angle + 180f, 360f) - 180f), 10f, 180f);
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void JsonRoundTripGivesTheTypesTheCallersCast()
    {
        // Covers each kind the writer must handle: every escape JSON needs, control characters
        // included, an int, a long beyond the int range, a double, both booleans, a null and empty
        // nested containers.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["text"] = "quote \" back \\ slash / line\nfeed\ttab\r\b\f \u0001 é";
        data["int"] = -42;
        data["long"] = 3000000000L;
        data["double"] = 0.1;
        data["yes"] = true;
        data["no"] = false;
        data["nothing"] = null;
        data["list"] = new List<object> { 1, "two", new Dictionary<string, object>(), new List<object>() };

        string json = Torrobex.Game.Json.Serialize(data);
        // The server stand-in reads what the game writes with a strict reader.
        System.Text.Json.JsonDocument.Parse(json).Dispose();
        // Read back by a second reader. The casts below pin each type: small whole numbers must
        // come back as int, larger ones as long and fractions as double.
        Dictionary<string, object> back = (Dictionary<string, object>)Flight.Utils.Json.Deserialize(json);

        Assert.Equal(data["text"], (string)back["text"]);
        Assert.Equal(-42, (int)back["int"]);
        Assert.Equal(3000000000L, (long)back["long"]);
        Assert.Equal(0.1, (double)back["double"]);
        Assert.True((bool)back["yes"]);
        Assert.False((bool)back["no"]);
        // A null value is kept under its key, not dropped.
        Assert.True(back.ContainsKey("nothing") && back["nothing"] == null);
        List<object> list = (List<object>)back["list"];
        Assert.Equal(1, (int)list[0]);
        Assert.Equal("two", (string)list[1]);
        Assert.Empty((Dictionary<string, object>)list[2]);
        Assert.Empty((List<object>)list[3]);
    }

    [Fact]
    public void JsonReadsTextAsOtherProgramsWriteIt()
    {
        // Whitespace of every kind around tokens, an escaped slash in a key, exponent forms in
        // either case, a number one past the long range, and unicode escapes.
        string json = " {\r\n  \"a\\/b\" : [ 1e3 , -2.5E-1, 9223372036854775808 ],\n\t\"u\": \"\\u0041\\u00e9\" } ";
        Dictionary<string, object> back = (Dictionary<string, object>)Torrobex.Game.Json.Deserialize(json);
        List<object> numbers = (List<object>)back["a/b"];
        // Numbers written with an exponent come back as double even when they are whole: 1e3 gives
        // 1000.0.
        Assert.Equal(1000.0, (double)numbers[0]);
        Assert.Equal(-0.25, (double)numbers[1]);
        // 9223372036854775808 is one more than long.MaxValue, so it cannot be a long and comes
        // back as a double.
        Assert.Equal(9223372036854775808.0, (double)numbers[2]);
        Assert.Equal("Aé", (string)back["u"]);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("{\"a\":1} x")]
    [InlineData("{\"a\":1,}")]
    [InlineData("{\"a\" 1}")]
    [InlineData("{a\":1}")]
    [InlineData("[1 2]")]
    [InlineData("[1,")]
    [InlineData("\"open")]
    [InlineData("\"\\x\"")]
    [InlineData("\"\\u12\"")]
    [InlineData("tru")]
    [InlineData("1-2")]
    public void InvalidJsonGivesNull(string text)
    {
        // Each case breaks the grammar once: trailing text, a trailing comma, a missing colon, a
        // key without its opening quote, a missing comma, an unfinished array or string, an
        // unknown escape, a short unicode escape, a partial literal, and a number followed by
        // more. Null and empty text also give null rather than an exception.
        Assert.Null(Flight.Utils.Json.Deserialize(text));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void SecurePrefsSavesEncryptedAndReadsBackInAFreshWorld()
    {
        // Set with no fourth argument writes at once: the files are read below without any save
        // call.
        SecurePrefs.Set("game", "name", "Blackbeard");
        SecurePrefs.Set("game", "gold", 1234);
        SecurePrefs.Set("game", "verified", true);

        // Each profile has a folder holding two files, 0 and 1, written with the same bytes; the
        // stored text does not appear in them as UTF-8.
        string dir = Path.Combine(world.dataPath, "_sp_game");
        byte[] primary = File.ReadAllBytes(Path.Combine(dir, "0"));
        Assert.Equal(primary, File.ReadAllBytes(Path.Combine(dir, "1")));
        Assert.DoesNotContain("Blackbeard", System.Text.Encoding.UTF8.GetString(primary));

        TestWorld.Restart();
        // After Restart these values must be read back from the files written above.
        Assert.Equal("Blackbeard", SecurePrefs.Get<string>("game", "name"));
        Assert.Equal(1234, SecurePrefs.Get<int>("game", "gold"));
        Assert.True(SecurePrefs.Get<bool>("game", "verified"));
        // A missing key gives the default passed in, whatever its type.
        Assert.Equal("none", SecurePrefs.Get("game", "missing", "none"));
        Assert.Equal(5, SecurePrefs.Get("game", "missing", 5));
    }

    [Fact]
    public void SecurePrefsWritesUncommittedValuesOnlyOnSave()
    {
        // With false as the last argument the value stays in memory only: the profile is marked
        // dirty, and a restart loses it.
        SecurePrefs.Set("pltfrm", "sId", "abc", false);
        Assert.True(SecurePrefs.IsDirty("pltfrm"));
        TestWorld.Restart();
        Assert.Null(SecurePrefs.Get<string>("pltfrm", "sId"));

        PlatformData.sessionID = "abc";
        // PlatformData.Save writes the dirty profile and clears the flag, so the session id
        // survives the next restart.
        Assert.True(PlatformData.Save());
        Assert.False(PlatformData.IsDirty());
        TestWorld.Restart();
        Assert.Equal("abc", PlatformData.sessionID);
    }

    [Fact]
    public void SecurePrefsFallsBackToTheCopyAndToAnEmptyProfileWhenNeitherReads()
    {
        SecurePrefs.Set("game", "gold", 7);
        string dir = Path.Combine(world.dataPath, "_sp_game");
        // Three bytes make file 0 unreadable, so after the restart the value comes from file 1.
        File.WriteAllBytes(Path.Combine(dir, "0"), new byte[] { 1, 2, 3 });
        TestWorld.Restart();
        Assert.Equal(7, SecurePrefs.Get<int>("game", "gold"));

        // With file 1 overwritten too, neither copy reads. The profile starts empty, and Get gives
        // the type's default.
        File.WriteAllBytes(Path.Combine(dir, "1"), new byte[40]);
        TestWorld.Restart();
        Assert.Equal(0, SecurePrefs.Get<int>("game", "gold"));
        Assert.Empty(SecurePrefs.GetProfile("game"));
    }

    //_____________________________________________________________________________________________
    static int Now()
    {
        // Seconds since the Unix epoch in UTC, to compare with the token expiry.
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    [Fact]
    public void ATokenFromTheServerIsStoredAndItsAnswersAreReadBack()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            PlatformManager manager = new PlatformManager();
            ApiResponse tokenResult = ApiResponse.Failed;
            bool tokenOk = false;
            bool called = false;
            // The call itself returns a non-null value. Its callback arrives only while RunUntil
            // is running frames.
            Assert.NotNull(manager.GetAccessToken((r, ok) => { tokenResult = r; tokenOk = ok; called = true; }, true));
            Assert.True(TestWorld.RunUntil(() => called, 20));
            Assert.Equal(ApiResponse.Success, tokenResult);
            Assert.True(tokenOk);
            // The token has 32 characters, and its expiry is one hour ahead with ten seconds of
            // slack either way: Now() plus 3600 gives the range 3590 to 3610.
            Assert.Equal(32, PlatformData.accessToken.Length);
            Assert.InRange(PlatformData.accessTokenExpiry, Now() + 3590, Now() + 3610);

            // The token goes out in the Authorization header and the inbox answer is read.
            PlatformData.playerID = "p1";
            PlatformData.sessionID = "s1";
            ApiResponse inboxResult = ApiResponse.Failed;
            Dictionary<string, object> inbox = null;
            called = false;
            manager.PlayerGetNotifications("p1", (r, d) => { inboxResult = r; inbox = d; called = true; });
            Assert.True(TestWorld.RunUntil(() => called, 20));
            Assert.Equal(ApiResponse.Success, inboxResult);
            Assert.Empty((List<object>)inbox["notifications"]);

            // A form body reaches the server and the answer outlives a scene load: the ids it marks come back.
            called = false;
            // The scene load straight after the call checks that the reply is still delivered
            // across it. The marked ids come back as the ints 3 and 7.
            manager.PlayerMarkNotifications("p1", new[] { 3, 7 }, (r, d) => { inboxResult = r; inbox = d; called = true; });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
            Assert.True(TestWorld.RunUntil(() => called, 20));
            Assert.Equal(ApiResponse.Success, inboxResult);
            Assert.Equal(new object[] { 3, 7 }, ((List<object>)((Dictionary<string, object>)inbox["read_notifs"])["marked"]).ToArray());

            // A token the server does not know: its 401 answer is read and the token dropped.
            PlatformData.accessToken = "stale";
            called = false;
            manager.PlayerGetNotifications("p1", (r, d) => { inboxResult = r; inbox = d; called = true; });
            Assert.True(TestWorld.RunUntil(() => called, 20));
            // With an unknown token the 401 gives AccessTokenInvalid and no data, and the stored
            // expiry is reset to 0.
            Assert.Equal(ApiResponse.AccessTokenInvalid, inboxResult);
            Assert.Null(inbox);
            Assert.Equal(0, PlatformData.accessTokenExpiry);
        }
    }

    [Fact]
    public void AServerNotReachedGivesGatewayTimeoutAndAllowsANewTokenRequest()
    {
        // The PlatformConfig asset the program loads, pointed at a port where nothing listens.
        PlatformConfig.Instance.ActiveDetails.torrobexURL = "http://127.0.0.1:" + TestServer.FreePort();
        PlatformManager manager = new PlatformManager();
        List<ApiResponse> results = new List<ApiResponse>();
        bool tokenOk = true;
        // Nothing listens on that port, so the connection fails. The reply is GatewayTimeout, the
        // callback's flag is false and no token is stored.
        manager.GetAccessToken((r, ok) => { results.Add(r); tokenOk = ok; }, true);
        Assert.True(TestWorld.RunUntil(() => results.Count == 1, 20));
        Assert.Equal(ApiResponse.GatewayTimeout, results[0]);
        Assert.False(tokenOk);
        Assert.Equal(string.Empty, PlatformData.accessToken);

        // A failed grant does not block the next one: a second request is sent and answered.
        Assert.NotNull(manager.GetAccessToken((r, ok) => results.Add(r), true));
        Assert.True(TestWorld.RunUntil(() => results.Count == 2, 20));

        // A device without a network: the grant fails at once and the next one is sent.
        Application.internetReachability = NetworkReachability.NotReachable;
        manager.GetAccessToken((r, ok) => results.Add(r), true);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The callback has already run when GetAccessToken returns, since results[2] is read with
        // no frame in between. Reachability is restored before the next request is sent.
        Assert.Equal(ApiResponse.GatewayTimeout, results[2]);
        Assert.NotNull(manager.GetAccessToken((r, ok) => results.Add(r), true));
        Assert.True(TestWorld.RunUntil(() => results.Count == 4, 20));
    }
}
