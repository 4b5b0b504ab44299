using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTouchUiTests : SceneTest
{
    /// <summary>
    /// Records the last speed rate passed to it, so a test can see whether a speed change reached
    /// its object.
    /// </summary>
    class SpeedProbe : NcEffectBehaviour
    {
        public float rate;

        public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
        {
            rate = fSpeedRate;
        }
    }

    static Touch touch(int id, float x, float y, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
    }

    /// <summary>
    /// The finger marker must be active, sit at the camera's world point for the screen position
    /// with z kept at 7, and have its texture offset at (0, 0.75).
    /// </summary>
    static void shownAt(GameObject finger, Renderer r, float x, float y)
    {
        Vector3 p = HjTouchBase.camera.ScreenToWorldPoint(new Vector3(x, y, 0));
        Assert.True(finger.activeSelf);
        Assert.Equal(new Vector3(p.x, p.y, 7), finger.transform.position);
        Assert.Equal(new Vector2(0, 0.75f), r.material.mainTextureOffset);
    }

    [Fact]
    public void barrageShootsIntoTheTurnedBoxAndExplodes()
    {
        GameObject go = new GameObject("launcher");
        go.transform.position = new Vector3(10, 0, 0);
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 5);
        box.size = new Vector3(2, 4, 6);
        HjBarrage b = go.AddComponent<HjBarrage>();
        b.prefab = new GameObject("bullet");
        b.explode = new GameObject("explode");
        b.box = box;
        b.delay = 0.26f;
        b.duration = 0.03f;
        b.minFrame = 3;
        b.maxFrame = 5;
        b.EHdestroyTime = 0.11f;
        // At 60 frames a second: first shot in frame 16, it lands in 18, its explosion lasts to 25.
        Assert.Equal(16, PlayerLoopStandIn.Run(() => b.currentNum < 10, 100));
        GameObject shot = null, boom = null;
        Queue<Vector3> aims = new Queue<Vector3>();
        List<int> at = new List<int>();
        for (int f = 16; f < 140; f++)
        {
            // Each frame a bullet clone different from the last one counts as a new shot; its
            // forward direction is queued as the aim for its explosion.
            GameObject next = GameObject.Find("bullet(Clone)");
            if (next != null && next != shot)
            {
                at.Add(f);
                shot = next;
                aims.Enqueue(next.transform.rotation * Vector3.forward);
            }
            // currentNum counts the shots still to fire, 10 at the start.
            Assert.Equal(10 - at.Count, b.currentNum);
            // Each explosion found is renamed "seen", so Find moves on to the next one in the same
            // frame.
            for (GameObject e; (e = GameObject.Find("explode(Clone)")) != null; e.name = "seen")
            {
                boom = f == 18 ? e : boom;
                Vector3 to = e.transform.position - go.transform.position;
                // An explosion must lie on its bullet's aim line from the launcher.
                Assert.True(Vector3.Distance(aims.Dequeue(), to.normalized) < 1e-4f);
                // Taken into the launcher's local frame and centred on the box, it must lie within
                // the half extents of size (2, 4, 6), that is 1, 2 and 3.
                Vector3 p = Quaternion.Inverse(go.transform.rotation) * to - box.center;
                Assert.InRange(p.x, -1, 1);
                Assert.InRange(p.y, -2, 2);
                Assert.InRange(p.z, -3, 3);
            }
            // The first explosion, caught in frame 18, compares equal to null once destroyed,
            // which must have happened by frame 25.
            Assert.Equal(f >= 18 && f < 25, boom != null);
            PlayerLoopStandIn.Step();
        }
        Assert.Equal(10, at.Count);
        // The gaps between the ten shots must be 3 or 4 frames, and both must occur.
        Assert.Equal(new[] { 3, 4 }, new SortedSet<int>(at.Zip(at.Skip(1), (x, y) => y - x)));

        // Deactivating and reactivating refills the shot count and restarts the same 16-frame
        // delay.
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal(10, b.currentNum);
        Assert.Equal(16, PlayerLoopStandIn.Run(() => b.currentNum < 10, 100));
    }

    [Fact]
    public void effectDelayStartHidesUntilTheDelayHasPassed()
    {
        GameObject go = new GameObject("effect");
        go.AddComponent<HjEffectDelayStart>().delay = 0.51f;
        PlayerLoopStandIn.Step();
        // The script hides its object in the first frame.
        Assert.False(go.activeSelf);
        Assert.InRange(PlayerLoopStandIn.Run(() => go.activeSelf, 100), 31, 33);
    }

    [Fact]
    public void renderMaterialShowsTheMaterialsItsStateNames()
    {
        Renderer r = new GameObject("model").AddComponent<Renderer>();
        r.materials = new[] { new Material("a"), new Material("b"), new Material("c") };
        HjRenderMaterial m = r.gameObject.AddComponent<HjRenderMaterial>();
        PlayerLoopStandIn.Step();
        // After Start every digit is 1, one per material, so all three show.
        Assert.Equal(111, m.matState);
        m.updateStateNow(101);
        // The lowest digit goes with the first material: 101 keeps a and c; below, 10 leaves the
        // first of two materials out and keeps b, even before Start.
        Assert.Equal(new[] { "a (Instance)", "c (Instance)" }, Array.ConvertAll(r.materials, x => x.name));

        r = new GameObject("early").AddComponent<Renderer>();
        r.materials = new[] { new Material("a"), new Material("b") };
        r.gameObject.AddComponent<HjRenderMaterial>().updateStateNow(10);
        Assert.Equal(new[] { "b (Instance)" }, Array.ConvertAll(r.materials, x => x.name));
    }

    [Fact]
    public void materialGradientTintsByTimeTimesMultiplier()
    {
        Renderer r = new GameObject("fx").AddComponent<Renderer>();
        r.material = new Material("m");
        r.material.SetColor("_TintColor", Color.white);
        Fgt_materialGradient g = r.gameObject.AddComponent<Fgt_materialGradient>();
        g.timeMultiplier = 2;
        // With no gradient yet, Update fails after Start: what Start set shows.
        printed(PlayerLoopStandIn.Step);
        // Start clears the tint to transparent black.
        Assert.Equal(new Color(0, 0, 0, 0), r.material.GetColor("_TintColor"));
        g.Gradient = new Gradient();
        g.Gradient.colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) };
        PlayerLoopStandIn.Run(null, 5);
        // Six frames give time 0.1 s; times the multiplier 2 that is 0.2 along the black-to-white
        // gradient, so red is 0.2.
        Assert.Equal(0.2f, r.material.GetColor("_TintColor").r, 4);
    }

    [Fact]
    public void particleSystemParamsKeepTheStartValuesFromAwake()
    {
        GameObject go = new GameObject("ps");
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        ps.duration = 1;
        ps.startDelay = 2;
        ps.startLifetime = 3;
        ps.startSpeed = 4;
        ps.startSize = 6;
        ps.startRotation = 7;
        ps.startColor = Color.black;
        HjParticleSystemParams p = go.AddComponent<HjParticleSystemParams>();
        // Awake runs on AddComponent, so the values are captured before any frame.
        Assert.Equal(new object[] { 1f, 2f, 3f, 4f, 6f, 7f, Color.black }, new object[] { p.Original_Duration,
            p.Original_StartDelay, p.Original_StartLifetime, p.Original_StartSpeed, p.Original_StartSize,
            p.Original_StartRotation, p.Original_StartColor });
    }

    [Fact]
    public void addForcePushesTheRigidbodyAtStart()
    {
        Rigidbody rb = new GameObject("rb").AddComponent<Rigidbody>();
        rb.mass = 2;
        NcAddForce f = rb.gameObject.AddComponent<NcAddForce>();
        f.m_AddForce = new Vector3(100, 300, -200);
        f.m_RandomRange = new Vector3(10, 20, 30);
        Assert.Equal(Vector3.zero, rb.velocity);
        PlayerLoopStandIn.Step();
        // Turns the change in velocity back into a force over one fixed step; the ranges are each
        // configured component plus or minus its random range.
        Vector3 force = rb.velocity * (rb.mass / Time.fixedDeltaTime);
        Assert.InRange(force.x, 90, 110);
        Assert.InRange(force.y, 280, 320);
        Assert.InRange(force.z, -230, -170);
    }

    [Fact]
    public void detachObjectPassesSpeedAndActivationToTheLinkedObject()
    {
        GameObject parent = new GameObject("effect"), link = new GameObject("detached");
        SpeedProbe probe = link.AddComponent<SpeedProbe>();
        // Links the detached object to the effect parent.
        NcDetachObject.Create(parent, link);
        NsEffectManager.AdjustSpeedRuntime(parent, 2);
        Assert.Equal(2, probe.rate);
        NsEffectManager.SetActiveRecursively(parent, false);
        Assert.False(link.activeSelf);
        NsEffectManager.SetActiveRecursively(parent, true);
        Assert.True(link.activeSelf);
    }

    [Fact]
    public void dontActiveDestroysItsObjectAsItWakes()
    {
        GameObject go = new GameObject("fx");
        go.SetActive(false);
        // The script sits disabled on an inactive object and must leave it alone while inactive.
        go.AddComponent<NcDontActive>().enabled = false;
        PlayerLoopStandIn.Step();
        Assert.True(go != null);
        go.SetActive(true);
        PlayerLoopStandIn.Step();
        // The object compares equal to null once destroyed.
        Assert.True(go == null);
    }

    [Fact]
    public void touchesBecomeRecordsAndShowFingerTouch()
    {
        GameObject ui = new GameObject("UI"), eye = new GameObject("eye");
        eye.transform.parent = ui.transform;
        eye.AddComponent<Camera>().orthographic = true;
        new GameObject("sceneCamera").AddComponent<Camera>();
        GameObject finger = new GameObject("FingerTouch"), sprite = new GameObject("sprite");
        finger.transform.position = new Vector3(0, 0, 7);
        sprite.transform.parent = finger.transform;
        sprite.AddComponent<Animator>();
        Renderer r = sprite.AddComponent<Renderer>();
        r.material = new Material("uv");
        sprite.AddComponent<UvAnimation>();
        HjTouchBase.TOUCH_LIST.Clear();
        HjTouchBase.TOUCH_LIST_ID.Clear();
        // Creating the touch instance hides the finger marker.
        HjTouchBase.createInstance();
        Assert.False(finger.activeSelf);

        Input.touches = new[] { touch(3, 960, 540, TouchPhase.Began) };
        PlayerLoopStandIn.Step();
        HjTouch three = HjTouchBase.TOUCH_LIST[0];
        shownAt(finger, r, 960, 540);
        Input.touches = new[] { touch(3, 320, 180, TouchPhase.Moved) };
        PlayerLoopStandIn.Run(null, 10);
        Input.touches = new[] { touch(5, 100, 100, TouchPhase.Began), touch(3, 320, 180, TouchPhase.Moved) };
        PlayerLoopStandIn.Step();
        shownAt(finger, r, 100, 100);
        // Hidden 20 frames after the second finger's, that frame counted.
        Assert.Equal(19, PlayerLoopStandIn.Run(() => !finger.activeSelf, 100));
        // The second finger's record is expected at index 0, pushing finger 3's to index 1; finger
        // 3's record keeps its start point, last move and phase.
        Assert.Same(three, HjTouchBase.TOUCH_LIST[1]);
        Assert.Equal(new Vector3(960, 540, 0), three.startPos);
        Assert.Equal(new Vector3(320, 180, 0), three.position);
        Assert.Equal(TouchPhase.Moved, three.phase);

        Input.touches = new[] { touch(3, 320, 180, TouchPhase.Ended) };
        PlayerLoopStandIn.Step();
        Input.touches = new Touch[0];
        PlayerLoopStandIn.Step();
        // A changed offset checks that a new touch puts it back to (0, 0.75).
        r.material.mainTextureOffset = new Vector2(0.5f, 0.5f);
        Input.touches = new[] { touch(3, 640, 90, TouchPhase.Began) };
        PlayerLoopStandIn.Step();
        shownAt(finger, r, 640, 90);
        // A new Began for the reused id 3 starts a record at its own position.
        Assert.Equal(new Vector3(640, 90, 0), HjTouchBase.TOUCH_LIST[0].startPos);

        HjTouch mouse = new HjTouch(true);
        mouse.initMouse(new Vector3(1, 1, 0));
        Assert.Equal(new Vector3(1, 1, 0), mouse.lastPos);
        mouse.setMouse(new Vector3(2, 2, 0));
        // Each setMouse moves the previous position into lastPos.
        mouse.setMouse(new Vector3(3, 3, 0));
        // initTouch on this record must leave the three mouse positions unchanged.
        mouse.initTouch(touch(3, 9, 9, TouchPhase.Began));
        Assert.Equal(new[] { new Vector3(1, 1, 0), new Vector3(2, 2, 0), new Vector3(3, 3, 0) },
            new[] { mouse.startPos, mouse.lastPos, mouse.position });
    }

    [Fact]
    public void bgFitsTheScreenWidthAtStartAndOnResize()
    {
        Screen.width = 800;
        Screen.height = 1280;
        new GameObject("camera").AddComponent<UICamera>();
        GameObject root = new GameObject("root"), bg = new GameObject("bg");
        root.AddComponent<UIRoot>().manualHeight = 640;
        bg.transform.parent = root.transform;
        UIWidget w = bg.AddComponent<UIWidget>();
        w.width = 1000;
        w.height = 500;
        bg.AddComponent<UIBg>();
        PlayerLoopStandIn.Step();
        // The expected width equals Screen.width times manualHeight over Screen.height, 800 * 640
        // / 1280 = 400, with height kept at half the width as in 1000x500; 1000 * 640 / 2560 = 250
        // gives the next result.
        Assert.Equal(new[] { 400, 200 }, new[] { w.width, w.height });
        Screen.width = 1000;
        Screen.height = 2560;
        PlayerLoopStandIn.Step();
        Assert.Equal(new[] { 250, 125 }, new[] { w.width, w.height });
        Screen.width = 2560;
        Screen.height = 640;
        PlayerLoopStandIn.Step();
        // On this wide screen the test expects the size to stay as it was.
        Assert.Equal(new[] { 250, 125 }, new[] { w.width, w.height });
    }

    [Fact]
    public void spriteCutSetsAndResetsColourChannels()
    {
        UISprite sp = new GameObject("sprite").AddComponent<UISprite>();
        sp.color = new Color(0.5f, 0.6f, 0.7f, 0.8f);
        Action<UISprite>[] cuts = { SpriteCutUtil.setCut, SpriteCutUtil.setCutCircle, SpriteCutUtil.resetCut, SpriteCutUtil.resetCutCircle };
        Color[] after = { new Color(0.5f, 0, 0.7f, 0.8f), new Color(0.5f, 0, 0, 0.8f), new Color(0.5f, 1, 0, 0.8f), new Color(0.5f, 1, 1, 0.8f) };
        for (int i = 0; i < cuts.Length; i++)
        {
            // Each helper must accept null without throwing.
            cuts[i](null);
            cuts[i](sp);
            // The helpers act in turn on the same colour, leaving red and alpha unchanged: setCut
            // zeroes green, setCutCircle also blue, resetCut sets green back to 1, resetCutCircle
            // blue too.
            Assert.Equal(after[i], sp.color);
        }
        Assert.Equal(new[] { "ItemAtlas_1", "ItemAtlas_2", "ItemAtlas_3", "WeaponItem" }, SpriteCutUtil.nameList);
    }

    [Fact]
    public void globalEventCallsCallbacksInOrderUntilRemoved()
    {
        List<string> calls = new List<string>();
        GameObject button = new GameObject("button");
        NGUIGlobalEvent.Callback a = (go, e) => calls.Add("a " + (go == button) + " " + e);
        NGUIGlobalEvent.Callback b = (go, e) => calls.Add("b " + (go == button) + " " + e);
        NGUIGlobalEvent.Instance.addAnyUIOperationCallback(a);
        NGUIGlobalEvent.Instance.addAnyUIOperationCallback(b);
        NGUIGlobalEvent.Instance.notifyUIOperationOccured(button, NGUIGlobalEvent.ONCLICK);
        NGUIGlobalEvent.Instance.removeAnyUIOperationCallback(a);
        NGUIGlobalEvent.Instance.notifyUIOperationOccured(button, NGUIGlobalEvent.ONPRESS);
        NGUIGlobalEvent.Instance.removeAnyUIOperationCallback(b);
        // Callbacks run in the order added, each with the object and the event name; a removed
        // callback gets no later events.
        Assert.Equal(new[] { "a True OnClick", "b True OnClick", "b True OnPress" }, calls);
    }
}
