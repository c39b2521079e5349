/*
 * Builds small widgets and quiz puzzles in code, runs them inside the engine, and checks their
 * visible results and the flags their events change. Each object is set up on a template with Add
 * and On. It is then either copied with Spawn or loaded through QuizMgr.QuizLoad by Quiz, and the
 * test reads the returned copy. Puzzle outcomes come through events made by Ev, each adding 1 to a
 * chosen flag, so F shows whether an outcome fired and how often. Physics contacts are imitated by
 * Touch, which sends OnTriggerStay2D with a tagged collider.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using D = QuizPart_ScrollCube.Type_DragMethod;

public class WidgetsAndPuzzlesTests : EngineTest
{
    /// <summary>
    /// Creates an object, parents it if p is given, and sets its active state last, so a child made
    /// with on false starts hidden.
    /// </summary>
    static GameObject Go(string n, GameObject p = null, bool on = true)
    {
        GameObject o = new GameObject(n, true);
        if (p != null) { o.transform.SetParent(p.transform); }
        o.SetActive(on);
        return o;
    }

    /// <summary>
    /// Adds T on a new child of p named after the type. With p null, the new object is a root.
    /// </summary>
    static T Add<T>(GameObject p) where T : Component, new() => Go(typeof(T).Name, p).AddComponent<T>();

    /// <summary>
    /// Adds T to the same object as c.
    /// </summary>
    static T On<T>(Component c) where T : Component, new() => c.gameObject.AddComponent<T>();

    static RectTransform R(Component p) => (RectTransform)Go("r", p.gameObject).transform;

    // An event inside p that adds 1 to flag f on each run.
    static AIQSGEng_Event Ev(GameObject p, int f)
    {
        GameObject e = EventPrefab(false, (AIQSGEng_Event.Command.FlagChange, new AIQSGEng_Event.Args_IdAndValue { id = f, value = 1 }));
        e.transform.SetParent(p.transform);
        return e.GetComponent<AIQSGEng_Event>();
    }

    /// <summary>
    /// Makes a root object with a CircleCollider2D carrying the given tag, and sends
    /// OnTriggerStay2D to o's object the way a physics contact would.
    /// </summary>
    static void Touch(Component o, string tag)
    {
        CircleCollider2D c = Add<CircleCollider2D>(null);
        c.gameObject.tag = tag;
        o.gameObject.SendMessage("OnTriggerStay2D", c);
    }

    byte F(int f) => engine.SaveMgr.saveData.flags[f];

    /// <summary>
    /// Instantiates c's object and steps 0.05 s so the copy can initialize before it is read.
    /// </summary>
    static T Spawn<T>(T c) where T : Component
    {
        T copy = Object.Instantiate(c.gameObject).GetComponent<T>();
        Step(0.05f);
        return copy;
    }

    /// <summary>
    /// Loads c's object as a quiz and returns component T on the quiz manager's first child, which
    /// is the loaded copy.
    /// </summary>
    T Quiz<T>(T c) where T : Component
    {
        engine.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject { gameObject = c.gameObject });
        Step(0.05f);
        return engine.QuizMgr.transform.GetChild(0).GetComponent<T>();
    }

    [Fact]
    public void Fps_AveragesFramesInUnscaledTime()
    {
        // Uses an update window of 0.48 s with timeScale 0. The text is still bare before the
        // first window, and it shows 20.0 FPS after 0.45 s of stepping, so timing ignores the
        // scale.
        Fps f = Add<Fps>(null);
        (f.txt, f.updateFreq) = (On<Text>(f), 0.48f);
        f = Spawn(f);
        Assert.Equal(" FPS", f.txt.text);
        Time.timeScale = 0;
        Step(0.45f);
        Assert.Equal("20.0 FPS", f.txt.text);
    }

    [Fact]
    public void TxtVersion_FillsLocaleFormat()
    {
        engine.MenuMgr.globalSaveData.localeId = 1;
        engine.SaveMgr.instanceVersion = 7;
        // Locale 1 picks the second format, and its last placeholder takes instanceVersion 7. The
        // verbatim format holds a backslash followed by n, yet the expected text has a real line
        // break, so that escape is turned into a newline.
        TxtVersion v = Add<TxtVersion>(null);
        (v.main, v.txt, v.str_versionFormat) = (AIQSGEng.globalRoom, On<Text>(v), new[] { "{0}", @"{0} {1}\n{2}.{3}.{4} v{5}" });
        Assert.Equal("Example Adventure 1.0\n1.1.1 v7", Spawn(v).txt.text);
    }

    [Fact]
    public void AutoText_CopiesTarget()
    {
        // TxtChange copies str_target into the input field.
        AutoText a = Add<AutoText>(null);
        (a.txt, a.str_target) = (On<InputField>(a), "fs 3 7");
        a = Spawn(a);
        a.TxtChange();
        Assert.Equal("fs 3 7", a.txt.text);
    }

    [Fact]
    public void BlackCover_SizesBars()
    {
        // A canvas of 1000x800 around a main area of 600x500 leaves (1000 - 600) / 2 = 200 for
        // each side bar's width and (800 - 500) / 2 = 150 for the top and bottom heights.
        BlackCover b = Add<BlackCover>(null);
        (b.l, b.r, b.u, b.d, b.canvas, b.mainTransform) = (R(b), R(b), R(b), R(b), R(b), R(b));
        b.canvas.sizeDelta = new Vector2(1000, 800);
        b.mainTransform.sizeDelta = new Vector2(600, 500);
        b = Spawn(b);
        Vector2 h = new Vector2(200, 0), v = new Vector2(0, 150);
        Assert.Equal(new[] { h, h, v, v }, new[] { b.l.sizeDelta, b.r.sizeDelta, b.u.sizeDelta, b.d.sizeDelta });
    }

    [Fact]
    public void DestroySelf_ClickDestroysSelf()
    {
        // self points at the template's root, so on the copy it points at the copied dialog. The
        // Step lets the destroy finish, after which the copy compares equal to null.
        GameObject dlg = Go("dlg");
        Add<DestroySelf>(dlg).self = dlg;
        GameObject copy = Object.Instantiate(dlg);
        copy.GetComponentInChildren<DestroySelf>().Click();
        Step(0.05f);
        Assert.True(copy == null);
    }

    [Fact]
    public void QuikInstantiate_FillsGrid()
    {
        // For instanceCount2D n the grid holds n * n children, each cell is 300 / n on a side, and
        // the last child is scaled by 1 / n. For example, n = 3 gives 9 cells of 100.
        QuikInstantiate q = Add<QuikInstantiate>(null);
        (q.prefab, q.gridLayout, q.sizeOfPrefab) = (Go("cell"), On<GridLayoutGroup>(q), new Vector2(300, 300));
        q = Spawn(q);
        foreach (int n in new[] { 3, 2 })
        {
            q.instanceCount2D = n;
            Step(0.05f);
            Assert.Equal(n * n, q.transform.childCount);
            Assert.Equal(new Vector2(300f / n, 300f / n), q.gridLayout.cellSize);
            Assert.Equal(1f / n, q.transform.GetChild(n * n - 1).localScale.x);
        }
    }

    [Fact]
    public void NewsDiary_ShowsPeriodsAndSwitchesHandles()
    {
        News_Diary_CheckApply n = Add<News_Diary_CheckApply>(null);
        (n.handle_apply, n.handle_refuse, n.txt, n.flagId, n.timeDelay) = (Go("a", n.gameObject, false), Go("r", n.gameObject, false), On<Text>(n), 3, 60);
        engine.SaveMgr.saveData.time = System.TimeSpan.FromMinutes(130);
        byte[] flags = engine.SaveMgr.saveData.flags;
        flags[3] = 1;
        n = Spawn(n);
        // Each tuple gives flag 3's value and the expected text followed by the apply and refuse
        // states. Refresh runs only when the value changes, so the first case checks what spawning
        // shows.
        foreach ((int flag, string shown) in new[] { (1, "1TrueFalse"), (2, "0FalseTrue"), (0, "2TrueFalse") })
        {
            if (flags[3] != flag) { flags[3] = (byte)flag; n.Refresh(); }
            Assert.Equal(shown, n.txt.text + n.handle_apply.activeSelf + n.handle_refuse.activeSelf);
        }
    }

    [Fact]
    public void SpaceLink_InstanceLivesWithLinker()
    {
        // The linker puts one instance of its prefab under engine.space, and that instance is
        // removed when the linker is destroyed.
        AIQSGEng_SpaceLink s = Add<AIQSGEng_SpaceLink>(null);
        s.prefab = Go("bg");
        s = Spawn(s);
        Assert.Equal(1, engine.space.childCount);
        Assert.Same(s.instance.transform, engine.space.GetChild(0));
        Object.Destroy(s.gameObject);
        Step(0.05f);
        Assert.Equal(0, engine.space.childCount);
    }

    /// <summary>
    /// Builds a lights puzzle of n lights in rows of h, with the given lit indices and the indices
    /// that must be lit to solve it. Solving adds 1 to flag 1.
    /// </summary>
    Quiz_Circuit Circuit(int n, int h, int[] init, int[] correct)
    {
        Quiz_Circuit c = Add<Quiz_Circuit>(null);
        (c.canvasGroup, c.lights) = (On<CanvasGroup>(c), Go("lights", c.gameObject).transform);
        QuizPart_Light l = Add<QuizPart_Light>(null);
        (l.img, l.res_off, l.res_on) = (On<Image>(l), new Sprite { name = "0" }, new Sprite { name = "1" });
        (c.prefab_light, c.lightCount, c.hLightCount, c.tenMode, c.initOn, c.correctOn) = (l.gameObject, n, h, true, init, correct);
        (c.triggerEvent, c.res_light) = (Ev(c.gameObject, 1), new AudioClip("light", 1));
        return Quiz(c);
    }

    // The sprites shown after the clicks.
    static string Lit(Quiz_Circuit c, params int[] clicks)
    {
        // Clicks the given lights in order, then joins the sprite names left to right, 0 for off
        // and 1 for on.
        foreach (int i in clicks) { c.lights.GetChild(i).GetComponent<QuizPart_Light>().Click(); }
        string s = "";
        for (int i = 0; i < c.lights.childCount; i++) { s += c.lights.GetChild(i).GetComponent<Image>().sprite.name; }
        return s;
    }

    [Fact]
    public void Circuit_TogglesCrossAndSolves()
    {
        // Four lights in rows of two, indices 0 1 over 2 3. Clicking 1 toggles 1, its row
        // neighbour 0 and light 3 below it, so 0001 becomes 1100. Then 1 and 0 turn that into 0001
        // and then 1111, which solves the puzzle and disables further input.
        Quiz_Circuit c = Circuit(4, 2, new[] { 3 }, new[] { 0, 1, 2, 3 });
        Assert.Equal("0001", Lit(c));
        Assert.Equal("1100", Lit(c, 1));
        Assert.Equal("1111", Lit(c, 1, 0));
        Assert.False(c.canvasGroup.interactable);
        Assert.Equal(1, F(1));
        Assert.Equal(3, AIQSGEng.globalRoom.transform.childCount);
        c.ClickCancel();
        Step(0.05f);
        Assert.True(c == null);
    }

    [Fact]
    public void Circuit_CrossStopsAtRowEdges()
    {
        // Six lights in rows of three. Clicking 2 toggles 1, 2 and 5 but not 3, which starts the
        // next row. Clicking 2 again clears them, and clicking 3 toggles 0, 3 and 4.
        Quiz_Circuit c = Circuit(6, 3, new int[0], new[] { 0 });
        Assert.Equal("011001", Lit(c, 2));
        Assert.Equal("100110", Lit(c, 2, 3));
    }

    Quiz_Password Password()
    {
        // Two wheels over A, B and C, starting at AA, with BC as the correct code.
        Quiz_Password p = Add<Quiz_Password>(null);
        (p.txts, p.codeUnit) = (new[] { Add<Text>(p.gameObject), Add<Text>(p.gameObject) }, new[] { "A", "B", "C" });
        (p.correctCodes, p.initCodes, p.triggerEvent) = (new[] { 1, 2 }, new[] { 0, 0 }, Ev(p.gameObject, 1));
        return Quiz(p);
    }

    static string Code(Quiz_Password p) => p.txts[0].text + p.txts[1].text;

    [Fact]
    public void Password_RightCodeRunsEventAndCloses()
    {
        Quiz_Password p = Password();
        Assert.Equal("AA", Code(p));
        // A wrong code neither closes the quiz nor runs the event.
        p.ClickApply();
        Step(0.05f);
        Assert.True(p != null);
        Assert.Equal(0, F(1));
        // Up twice on wheel 1 and twice on wheel 0 gives CC, and one Down on wheel 0 gives BC.
        foreach (int i in new[] { 1, 1, 0, 0 }) { p.ClickUp(i); }
        p.ClickDown(0);
        Assert.Equal("BC", Code(p));
        p.ClickApply();
        Step(0.05f);
        Assert.Equal(1, F(1));
        Assert.True(p == null);
    }

    Quiz_Roll Roll(int[] init, int[] correct)
    {
        // Two strips with levelY 400 and level 3. With these values level 0 sits at y 0, level 1
        // at 100 and level 2 at 200. The arrow alternates between two positions with a delay of 1.
        Quiz_Roll r = Add<Quiz_Roll>(null);
        r.handle_btns_ctrl = Go("btns", r.gameObject);
        r.elements = new[] { Add<QuizPart_Roll>(r.gameObject), Add<QuizPart_Roll>(r.gameObject) };
        foreach (QuizPart_Roll e in r.elements) { (e.levelY, e.level) = (400, 3); }
        (r.initLevel, r.correctLevel, r.triggerEvent) = (init, correct, Ev(r.gameObject, 1));
        Quiz_Roll_Arrow a = Add<Quiz_Roll_Arrow>(r.gameObject);
        (a.main, a.arrow, a.arrowPos, a.arrowDelay) = (r, R(a), new[] { Vector2.zero, new Vector2(10, 0) }, 1);
        return Quiz(r);
    }

    static float Y(QuizPart_Roll e) => ((RectTransform)e.transform).anchoredPosition.y;

    [Fact]
    public void Roll_ArrowRaisesPointedStrip()
    {
        Quiz_Roll r = Roll(new[] { 0, 1 }, new[] { 1, 2 });
        Quiz_Roll_Arrow a = r.gameObject.GetComponentInChildren<Quiz_Roll_Arrow>();
        Assert.Equal(100f, Y(r.elements[1]));
        // Clicking the arrow raises the strip it points at by one level over about half a second
        // while the control buttons are hidden, and then the arrow moves to its next position.
        a.Click();
        Step(0.25f);
        Assert.False(r.handle_btns_ctrl.activeSelf);
        Assert.InRange(Y(r.elements[0]), 1f, 99f);
        Step(0.3f);
        Assert.True(r.handle_btns_ctrl.activeSelf);
        Assert.Equal(100f, Y(r.elements[0]));
        Assert.Equal(0f, a.arrow.localPosition.x);
        Step(0.5f);
        Assert.Equal(10f, a.arrow.localPosition.x);
        // Raising strip 1 to level 2 matches correctLevel, runs the event and leaves the controls
        // hidden.
        a.Click();
        Step(0.6f);
        Assert.Equal(200f, Y(r.elements[1]));
        Assert.Equal(1, F(1));
        Assert.False(r.handle_btns_ctrl.activeSelf);
        Step(0.4f);
        Assert.Equal(0f, a.arrow.localPosition.x);
    }

    [Fact]
    public void PasswordAndRoll_WrapAround()
    {
        Quiz_Password p = Password();
        // Down from A wraps to C, and Up from C wraps back to A.
        p.ClickDown(0);
        Assert.Equal("CA", Code(p));
        p.ClickUp(0);
        Assert.Equal("AA", Code(p));
        p.ClickCancel();
        Step(0.05f);
        Quiz_Roll r = Roll(new[] { 2, 0 }, new[] { 1, 1 });
        // Up from the top level 2 wraps to level 0 and moves the strip to y 0.
        r.SetLevelUp(0);
        Step(0.6f);
        Assert.Equal((0, 0f), (r.elements[0].cLevel, Y(r.elements[0])));
        // Down from level 0 sets level 2 at once with y 300, one step above its resting place, and
        // the strip then eases to 200.
        r.SetLevelDown(1);
        Assert.Equal((2, 300f), (r.elements[1].cLevel, Y(r.elements[1])));
        Step(0.6f);
        Assert.Equal(200f, Y(r.elements[1]));
    }

    [Theory]
    [InlineData(D.None, 100f, 60f)]
    [InlineData(D.LimitHorizontal, 100f, 0f)]
    [InlineData(D.LimitVertical, 0f, 60f)]
    [InlineData(D.LimitAll, 0f, 0f)]
    public void ScrollCube_DragsPerMethodAndFinishes(D m, float x, float y)
    {
        // Each row gives the drag method and the expected velocity. The pointer at (60, 50)
        // against the cube at (10, 20) gives (50, 30), which speed 2 doubles to (100, 60).
        // LimitHorizontal keeps only x, LimitVertical keeps only y and LimitAll keeps neither.
        Quiz_ScrollCube q = Add<Quiz_ScrollCube>(null);
        (q.canvasGroup, q.backGround, q.backGroundCount) = (On<CanvasGroup>(q), Go("bg", q.gameObject).transform, 3);
        (q.template_backGround, q.finish, q.triggerEvent) = (Go("tpl", q.gameObject, false), Go("finish", q.gameObject), new UnityEvent());
        q.finish.tag = "finish";
        q.triggerEvent.AddListener(Ev(q.gameObject, 1).Run);
        QuizPart_ScrollCube c = Add<QuizPart_ScrollCube>(Go("cubes", q.gameObject));
        (c.main, c.rBody, c.dragMethod, c.speed) = (q, On<Rigidbody2D>(c), m, 2);
        ((RectTransform)c.transform).anchoredPosition = new Vector2(10, 20);
        q = Quiz(q);
        c = q.gameObject.GetComponentInChildren<QuizPart_ScrollCube>();
        Assert.Equal(3, q.backGround.childCount);
        Assert.True(q.backGround.GetChild(2).gameObject.activeSelf);
        // Pointer down leaves the cube free to move but keeps its rotation frozen, and pointer up
        // freezes it fully.
        c.OnPointerDown(null);
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, c.rBody.constraints);
        c.rBody.velocity = new Vector2(5, 5);
        c.OnDrag(new PointerEventData(EventSystem.current) { enterEventCamera = engine.mainCamera, position = new Vector2(60, 50) });
        Assert.Equal(new Vector2(x, y), c.rBody.velocity);
        c.OnPointerUp(null);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, c.rBody.constraints);
        // A target touch counts only once is_active is set. After it counts, the quiz stops
        // blocking raycasts, the finish object loses its tag and the event runs.
        Touch(c, "scrollCube_target");
        Assert.Equal(0, F(1));
        c.is_active = true;
        Touch(c, "scrollCube_target");
        Assert.False(q.canvasGroup.blocksRaycasts);
        Assert.Equal("Untagged", q.finish.tag);
        Assert.Equal(1, F(1));
    }

    static float[] A(Image[] imgs) => System.Array.ConvertAll(imgs, i => i.color.a);

    [Fact]
    public void Mirrored_FadesAndRunsEventOnce()
    {
        // Three sliders up to 4 with targets 1, 2 and 4. The starting alphas of 0.5, 1 and 2 match
        // half each target's distance from 0.
        Quiz_Mirrowed_Dimension m = Add<Quiz_Mirrowed_Dimension>(null);
        (m.sliders, m.imgs, m.handle_4ths) = (new Slider[3], new Image[3], new GameObject[4]);
        for (int i = 0; i < 4; i++) { m.handle_4ths[i] = Go("h", m.gameObject, i == 2); }
        for (int i = 0; i < 3; i++) { (m.sliders[i], m.imgs[i]) = (Add<Slider>(m.gameObject), Add<Image>(m.gameObject)); m.sliders[i].maxValue = 4; }
        (m.correctPos, m.triggerEvent) = (new[] { 1, 2, 4 }, Ev(m.gameObject, 1));
        m = Quiz(m);
        Assert.Equal(new[] { 0.5f, 1f, 2f }, A(m.imgs));
        // Slider 2 goes to 4, then 3, then back to 4, so the solved state is reached twice while
        // flag 1 rises only once.
        foreach ((int i, int v) in new[] { (0, 1), (1, 2), (2, 4), (2, 3), (2, 4) })
        {
            m.sliders[i].value = v;
            m.Slide();
        }
        Assert.Equal(new[] { 0f, 0f, 0f }, A(m.imgs));
        Assert.Equal(1, F(1));
        // Only the quarter handle chosen last stays active.
        m.Slide4th(0);
        m.Slide4th(3);
        Assert.Equal(new[] { false, false, false, true }, System.Array.ConvertAll(m.handle_4ths, h => h.activeSelf));
    }

    Quiz_Rebuilds Rebuilds(float total)
    {
        // The space prefab's animator gets Ani_End on its show and finish states. Failing adds to
        // flag 1, finishing to flag 2, and the secret part to flag 3.
        Quiz_Rebuilds_Space s = Add<Quiz_Rebuilds_Space>(null);
        s.ani = On<Animator>(s);
        s.ani.AddBehaviour<Ani_End>("show");
        s.ani.AddBehaviour<Ani_End>("finish");
        (s.img_cry, s.img_light) = (Add<SpriteRenderer>(s.gameObject), Add<SpriteRenderer>(s.gameObject));
        Quiz_Rebuilds q = Add<Quiz_Rebuilds>(null);
        (q.backGround, q.start, q.txt_time) = (Add<AIQSGEng_SpaceLink>(q.gameObject), Go("start", q.gameObject, false), Add<Text>(q.gameObject));
        (q.backGround.prefab, q.ani_txt_time) = (s.gameObject, On<Animator>(q.txt_time));
        (q.splashes, q.totalTime, q.splashDelay) = (new[] { Go("s0", q.gameObject, false), Go("s1", q.gameObject, false) }, total, 0.5f);
        (q.failEvent, q.finishEvent) = (Ev(q.gameObject, 1), Ev(q.gameObject, 2));
        Add<QuizPart_Rebuilds_Secret>(q.gameObject).triggerEvent = Ev(q.gameObject, 3);
        return Quiz(q);
    }

    [Fact]
    public void Rebuilds_SplashesPauseClockThenFinish()
    {
        Quiz_Rebuilds q = Rebuilds(20);
        QuizPart_Rebuilds_Secret s = q.gameObject.GetComponentInChildren<QuizPart_Rebuilds_Secret>();
        // Only a touch tagged player triggers the secret, and two such touches count once.
        Touch(s, "Untagged");
        Assert.Equal(0, F(3));
        Touch(s, "player");
        Touch(s, "player");
        Assert.Equal(1, F(3));
        // After 1 s the start object and the first splash are shown and the time text is still
        // empty. At 1.8 s the splash is gone and the clock reads between 19.5 and 19.8 of 20.
        Step(1f);
        Assert.True(q.start.activeSelf && q.splashes[0].activeSelf);
        Assert.Equal("", q.txt_time.text);
        Step(0.8f);
        Assert.False(q.splashes[0].activeSelf);
        Assert.InRange(float.Parse(q.txt_time.text), 19.5f, 19.8f);
        // The time text captured here is unchanged after the next splash shows and hides, so the
        // clock pauses during splashes.
        q.SplashNext();
        string shown = q.txt_time.text;
        Step(0.3f);
        Assert.True(q.splashes[1].activeSelf);
        Step(0.3f);
        Assert.False(q.splashes[1].activeSelf);
        Assert.Equal(shown, q.txt_time.text);
        Assert.Equal(0, F(2));
        // The finish event then runs, and the quiz and its space background are removed.
        Step(1f);
        Assert.Equal((0, 1), (F(1), F(2)));
        Assert.True(q == null);
        Assert.Equal(0, engine.space.childCount);
    }

    [Fact]
    public void Rebuilds_FailsWhenTimeRunsOut()
    {
        // With 11 s in total, the alert is off at 1.6 s and on at 2.8 s. When time runs out, the
        // fail event runs, the quiz is destroyed and the text last reads 00.0.
        Quiz_Rebuilds q = Rebuilds(11);
        Text txt = q.txt_time;
        Step(1.6f);
        Assert.False(q.ani_txt_time.GetBool("alert"));
        Step(1.2f);
        Assert.True(q.ani_txt_time.GetBool("alert"));
        Assert.Equal(0, F(1));
        Step(10.5f);
        Assert.Equal((1, 0), (F(1), F(2)));
        Assert.True(q == null);
        Assert.Equal("00.0", txt.text);
    }
}
