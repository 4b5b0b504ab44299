/*
 * Checks the asset manager's loading against real files in a fresh temporary folder per test, with
 * the data, streaming and persistent paths and the server root all pointing inside it. Each test
 * writes the bundle files it needs with put, asks the manager for loaders, then drives frames
 * through PlayerLoopStandIn until its callbacks have fired. It asserts on loader identity, state,
 * paths and callback order. Version lists built by versions feed setVersionDic, which picks
 * between the data and persistent roots and fills commonList, whose entries the HjCommonAsset
 * tests expect to be loaded. Dispose puts the three application paths back and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.loader;
using UnityEngine;
using Xunit;

public class AssetManagerTests : SceneTest, IDisposable
{
    /// <summary>
    /// Static initializers run before the first constructor changes the paths, so these hold the
    /// values in place before any test here, and Dispose restores them.
    /// </summary>
    static readonly string[] defaults = { Application.dataPath, Application.streamingAssetsPath, Application.persistentDataPath };
    /// <summary>
    /// Bundle names, without the ".unity3d" suffix, that loadSecondAsset is expected to load; the
    /// loadFirstAsset test picks nine of them by index as atlas bundles.
    /// </summary>
    static readonly string[] second = ("Fonts/Arial Fonts/Number Fonts/SimHei Atlas/ArmyIconAtlas Atlas/armySoulIconAtlas Atlas/BattleAtlas"
        + " Atlas/CommonAtlas Atlas/Common2Atlas Atlas/CopyTipsAtlas Atlas/gunKingAtlas Atlas/JunxianIconAtlas Atlas/MechaIconAtlas"
        + " Atlas/MechaSkillIconAtlas Atlas/MonsterIcoAtlas Atlas/RoleIcoAtlas Atlas/RoomBgAtlas Atlas/TitleAtlas Atlas/VipIconAtlas"
        + " Atlas/WeaponBigIconAtlas ItemAtlas/WeaponItemAtlas Atlas/WeaponSysAtlas").Split(' ');
    /// <summary>
    /// Bundle text that the tests expect to yield a GameObject carrying a UIAtlas, as the resources
    /// and wwwLoader tests assert.
    /// </summary>
    const string atlas = "GameObject: UIAtlas";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty folder.
    /// </summary>
    readonly string root = Directory.CreateTempSubdirectory().FullName;
    readonly HjAssetManager am;

    public AssetManagerTests()
    {
        Application.dataPath = root;
        Application.streamingAssetsPath = root + "/d";
        Application.persistentDataPath = root + "/p";
        // A file URL, so server downloads in these tests read files written under "s".
        HjFilePath.serverPathRoot = "file:///" + root + "/s/";
        new GameObject("UI");
        HjAssetManager.createInstance();
        am = HjAssetManager.Instance;
    }

    public void Dispose()
    {
        Application.dataPath = defaults[0];
        Application.streamingAssetsPath = defaults[1];
        Application.persistentDataPath = defaults[2];
        // Recursive delete: removes every bundle that the test wrote.
        Directory.Delete(root, true);
    }

    /// <summary>Writes a stand-in bundle file under the test's folder.</summary>
    void put(string file, string text = "t")
    {
        // File paths are relative to root: "d/x" lands under streamingAssetsPath, "p/x" under
        // persistentDataPath and "s/x" under the server root.
        Directory.CreateDirectory(Path.GetDirectoryName(root + "/" + file));
        File.WriteAllText(root + "/" + file, text);
    }

    /// <summary>A version list from "path=md5" entries; a leading * marks the entry isFirst.</summary>
    static Dictionary<string, HjVersionXmlNode> versions(params string[] pathMd5)
    {
        // For example "*Atlas/A.unity3d=1" gives key and path "Atlas/A.unity3d", md5 "1" and
        // isFirst true; a repeated path makes ToDictionary throw.
        return pathMd5.Select(s => s.Split('=')).ToDictionary(p => p[0].TrimStart('*'),
            p => new HjVersionXmlNode { path = p[0].TrimStart('*'), md5 = p[1], isFirst = p[0].StartsWith("*") });
    }

    [Fact]
    public void queuedLoadsRunOneAtATimeInRequestOrderAndImmediateOnesSkipTheQueue()
    {
        List<string> done = new List<string>();
        LoadAssetFinish add = l => done.Add(l.fileName);
        foreach (string f in new[] { "a", "b", "c", "d" })
        {
            put("d/" + f);
        }
        // a, b and d are queued in that order; c passes true as its fourth argument and is
        // expected to finish right after a, ahead of the earlier b and d.
        am.loadAsset(HjFilePath.dataPath, "a", add);
        am.loadAssetBundle("", "b", add);
        am.updateAssetBundle(HjFilePath.dataPath, "d", add);
        am.updateAssetBundle(HjFilePath.dataPath, "c", add, true);
        PlayerLoopStandIn.Run(() => done.Count == 4, 10);
        Assert.Equal(new[] { "a", "c", "b", "d" }, done);
    }

    [Fact]
    public void failedQueuedLoadIsRetriedThenDroppedWithItsSlotFreed()
    {
        put("d/b");
        int fails = 0, failsWhenNextLoaded = -1;
        // Two requests for the missing "a", each with its own failure callback; the 11 asserted
        // later is 1 from the first plus 10 from the second, so each runs exactly once before b
        // finishes.
        HjBaseLoader missing = am.loadAssetBundle("", "a", null, false, false, l => fails++);
        am.loadAssetBundle("", "a", null, false, false, l => fails += 10);
        am.loadAssetBundle("", "b", l => failsWhenNextLoaded = fails);
        PlayerLoopStandIn.Run(() => failsWhenNextLoaded >= 0, 10);
        Assert.Equal(11, failsWhenNextLoaded);
        // The missing loader is expected to have no tries left after being dropped.
        Assert.Equal(0, missing.tryLoadNum);
    }

    [Fact]
    public void cachedLoadCallsBackAtOnceJoinsOneLoadingOrDropsAFailure()
    {
        put("d/a");
        int calls = 0, fails = 0;
        HjBaseLoader a = am.loadAssetBundle("", "a", l => calls++);
        // A second request while loading returns the same loader, and both callbacks fire after
        // the one frame that completes it.
        Assert.Same(a, am.loadAssetBundle("", "a", l => calls++));
        PlayerLoopStandIn.Step();
        Assert.Equal(2, calls);
        // Once loaded, a further request calls back before returning, with no frame needed.
        am.loadAssetBundle("", "a", l => calls++);
        Assert.Equal(3, calls);

        HjBaseLoader missing = am.loadAssetBundle("", "m", null, true);
        PlayerLoopStandIn.Step();
        // A request for a failed bundle hands back the failed loader and calls its failure
        // callback at once; passing true instead gets a new loader, and neither runs a success
        // callback, so calls stays 3.
        Assert.Same(missing, am.loadAssetBundle("", "m", l => calls++, false, false, l => fails++));
        Assert.Equal(1, fails);
        Assert.NotSame(missing, am.loadAssetBundle("", "m", l => calls++, true));
        Assert.Equal(3, calls);
    }

    [Fact]
    public void loadAssetBundleTakesPersistentPathForNewOrChangedBundles()
    {
        // The first list is the local one, the second the server one: "same" keeps md5 1 and stays
        // on dataPath, while "changed" (1 to 2) and "new" (only on the server) move to
        // persistentDataPath.
        am.setVersionDic(versions("same=1", "changed=1"), versions("same=1", "changed=2", "new=3"));
        Assert.Equal(HjFilePath.dataPath, am.loadAssetBundle("", "same").path);
        Assert.Equal(HjFilePath.persistentDataPath, am.loadAssetBundle("", "changed").path);
        Assert.Equal(HjFilePath.persistentDataPath, am.loadAssetBundle("", "new").path);
    }

    [Fact]
    public void storeLocalWritesTheBundleUnderPersistentPath()
    {
        put("s/Config/v.unity3d", "1;2");
        // The seventh argument true asks for the downloaded bytes to be stored; after one frame
        // the state is Stored and the copy sits at the same relative path under "p".
        HjBaseLoader l = am.updateAssetBundle(HjFilePath.serverPathRoot, "Config/v.unity3d", null, true, false, null, true);
        PlayerLoopStandIn.Step();
        Assert.Equal(HjDownLoadState.Stored, l.state);
        Assert.Equal("1;2", File.ReadAllText(root + "/p/Config/v.unity3d"));
    }

    [Fact]
    public void resourcesAndEffectsLoadFromResourcesAtOnce()
    {
        put("Resources/ui/btn.prefab", atlas);
        put("Resources/fx/boom.prefab", atlas);
        HjBaseLoader called = null;
        // Resources load synchronously: the callback has already run when loadResources returns.
        HjResourcesLoader r = am.loadResources("ui/", "btn", l => called = l);
        Assert.Same(r, called);
        Assert.NotNull(((GameObject)r.content).GetComponent<UIAtlas>());
        Assert.Equal("boom", ((HjEffectLoader)am.loadAsset("fx/", "boom", null, AssetType.EFFECT)).content.name);
        // A missing effect is not a failure: its content is null yet its state is Loaded.
        HjEffectLoader missing = (HjEffectLoader)am.loadAsset("fx/", "none", null, AssetType.EFFECT);
        Assert.Null(missing.content);
        Assert.Equal(HjDownLoadState.Loaded, missing.state);
    }

    [Fact]
    public void unloadAssetReleasesUnderEitherRootAndRemovesOnlyWithUnloadTrue()
    {
        put("d/a");
        put("p/b");
        HjWwwLoader a = am.loadAssetBundle("", "a", null, true);
        HjWwwLoader b = am.updateAssetBundle(HjFilePath.persistentDataPath, "b", null, true);
        PlayerLoopStandIn.Step();
        AssetBundle aBundle = a.assetBundle, bBundle = b.assetBundle;
        // b was loaded from persistentDataPath yet is released here through dataPath, which is
        // what "either root" checks.
        am.unloadAsset(HjFilePath.dataPath, "a");
        am.unloadAsset(HjFilePath.dataPath, "b", AssetType.ASSET_BUNDLE, true);
        // Released bundles compare equal to null; only the unload flag true on b removes its
        // loader, so a is handed back as before while b gets a new one.
        Assert.True(aBundle == null && bBundle == null);
        Assert.Same(a, am.loadAssetBundle("", "a"));
        Assert.NotSame(b, am.updateAssetBundle(HjFilePath.persistentDataPath, "b"));
    }

    [Fact]
    public void setVersionDicListsFirstBundlesButSimHeiThenTheUiChildren()
    {
        // Of the three entries only A counts: SimHei is excluded although marked first, B is not
        // marked, and the three UI child bundles always follow.
        am.setVersionDic(versions(), versions("*Fonts/SimHei.unity3d=1", "*Atlas/A.unity3d=1", "B.unity3d=1"));
        Assert.Equal(new[] { "Atlas/A.unity3d", "UIResources/child/Loading.unity3d", "UIResources/child/ScreenMask.unity3d",
            "UIResources/child/ItemTips.unity3d" }, am.commonList);
    }

    [Fact]
    public void wwwLoaderGivesProgressComponentAndAssetsAndFinishesAnEmptyDownloadAsFailed()
    {
        put("d/a", atlas);
        put("d/e", "");
        HjBaseLoader finished = null;
        HjWwwLoader a = am.loadAssetBundle("", "a");
        HjWwwLoader e = am.loadAssetBundle("", "e", l => finished = l);
        // Before any frame the empty bundle reports progress 0; after failing it reports -1 while
        // a, which loaded, reports 1.
        Assert.Equal(0, e.getProgress());
        PlayerLoopStandIn.Run(() => finished != null, 5);
        Assert.Same(e, finished);
        Assert.Equal(HjDownLoadState.LoadFailure, e.state);
        Assert.Equal(-1, e.getProgress());
        Assert.Equal(1, a.getProgress());
        Assert.Same(a.assetBundle.mainAsset, a.GetComponent<UIAtlas>().gameObject);
        UnityEngine.Object[] all = a.LoadAllAssets();
        // Repeated LoadAllAssets returns the same array until UnloadAssetBundle, after which it
        // returns null.
        Assert.Same(all, a.LoadAllAssets());
        a.UnloadAssetBundle();
        Assert.Null(a.LoadAllAssets());
    }

    [Fact]
    public void loadFirstAssetCallsBackWhenCommonListIsLoadedThenAssignsAtlases()
    {
        // Indices into second; for example 9 is "Atlas/gunKingAtlas", expected in legendGunAtlas,
        // and 12 is "Atlas/MechaSkillIconAtlas", expected in skillAtlas, following the order of
        // got below.
        int[] atlases = { 3, 4, 6, 9, 12, 17, 18, 19, 20 };
        am.setVersionDic(versions(), versions("*Fonts/SimHei.unity3d=1"));
        // Only commonList entries after the first are written, under "p".
        am.commonList.Skip(1).ToList().ForEach(f => put("p/" + f));
        Array.ForEach(atlases, i => put("p/" + second[i] + ".unity3d", atlas));
        int called = 0;
        HjCommonAsset c = HjCommonAsset.Instance;
        c.loadFirstAsset(() => called++);
        PlayerLoopStandIn.Run(() => called > 0, 10);
        // A request with the bundle path and an empty name returns the cached loader, which lets
        // its state be read.
        Assert.All(am.commonList.Skip(1), f => Assert.Equal(HjDownLoadState.Loaded, am.loadAssetBundle(f, "").state));
        // Twelve more frames must not fire the callback a second time.
        PlayerLoopStandIn.Run(null, 12);
        Assert.Equal(1, called);
        UIAtlas[] got = { c.armyIconAtlas, c.armySoulAtlas, c.commonAtlas, c.legendGunAtlas, c.skillAtlas, c.vipIconAtlas,
            c.weaponBigIconAtlas, c.weaponItemAtlas, c.weaponAtlas };
        for (int i = 0; i < atlases.Length; i++)
        {
            Assert.Same(am.loadAssetBundle(second[atlases[i]] + ".unity3d", "").GetComponent<UIAtlas>(), got[i]);
        }
    }

    [Fact]
    public void loadSecondAssetLoadsItsBundlesOnlyWhenCommonListIsEmpty()
    {
        Array.ForEach(second, f => put("d/" + f + ".unity3d", atlas));
        int called = 0;
        HjCommonAsset.Instance.loadSecondAsset(() => called++);
        PlayerLoopStandIn.Run(() => called > 0, 30);
        // After setVersionDic with two empty lists, the next call is expected to call back before
        // any frame runs, which the count of 2 with no Step checks.
        Assert.All(second, f => Assert.Equal(HjDownLoadState.Loaded, am.loadAssetBundle(f + ".unity3d", "").state));

        am.setVersionDic(versions(), versions());
        HjCommonAsset.Instance.loadSecondAsset(() => called++);
        Assert.Equal(2, called);
    }

    [Fact]
    public void childLoadersAddTheBundleUnderTheParentWithTheType()
    {
        put("d/UIResources/child/Tip.unity3d", atlas);
        put("d/UIResources/weaponcard/Gun.unity3d", atlas);
        GameObject parent = new GameObject("P");
        List<GameObject> got = new List<GameObject>();
        object data = null;
        // BoxCollider is the type to add to the child; got.Add is called with the finished child.
        HjCommonChild tip = new HjCommonChild("Tip", parent, typeof(BoxCollider), got.Add);
        // The same bundle asked for again with no type, passing 7 as data that its second callback
        // must receive.
        new HjCommonChild("Tip", parent, null, got.Add, (g, d) => data = d, 7);
        HjWeaponCardLoader gun = new HjWeaponCardLoader("Gun", parent, typeof(BoxCollider), got.Add);
        // The run stops at two children, which must be tip's and gun's in that order.
        PlayerLoopStandIn.Run(() => got.Count == 2, 5);
        Assert.Equal(new[] { tip.child, gun.child }, got);
        Assert.Equal(7, data);
        // The weapon card child takes the bundle's name as it stands.
        Assert.Equal("Gun", gun.child.name);
        foreach (GameObject g in got)
        {
            Assert.Same(parent.transform, g.transform.parent);
            Assert.NotNull(g.GetComponent<UIAtlas>());
            Assert.NotNull(g.GetComponent<BoxCollider>());
        }
    }

    [Fact]
    public void serverBundleReleasedOnLoadIsLoadedAnewWhenRequestedAgain()
    {
        put("s/" + HjFilePath.gameVersionPath, "1;2");
        List<string> got = new List<string>();
        LoadAssetFinish read = l => got.Add(Encoding.UTF8.GetString(((HjWwwLoader)l).downloader.bytes));
        // The fifth argument true releases the loader once its callback has read the bytes.
        HjWwwLoader first = am.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.gameVersionPath, read, false, true);
        PlayerLoopStandIn.Run(() => got.Count == 1, 3);
        // So the same request afterwards creates a new loader, which downloads and reads the file
        // again.
        Assert.NotSame(first, am.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.gameVersionPath, read, false, true));
        PlayerLoopStandIn.Run(() => got.Count == 2, 3);
        Assert.Equal(new[] { "1;2", "1;2" }, got);
    }
}
