/*
 * Builds a shooter and a rhythm-game template by hand in the constructor, which runs after the
 * base constructor has started the engine, and plays each through a launcher loaded into QuizMgr.
 * A launcher is loaded and stepped, then Play is called and stepped again. Tests feed collider
 * contacts, pointer taps, key axes and touches, step time in 0.05 s ticks and read scores, flags,
 * the global save and the room the engine returns to. Editing stg, part or mrg before launching
 * changes what the launcher copies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MinigamesTests : EngineTest
{
    AISTGEng stg;
    AISTGEng_BossPart part;
    AIMRGEng mrg;

    public MinigamesTests()
    {
        StgPrefabs();
        MrgPrefabs();
    }

    /// <summary>
    /// Child named h under p, inactive unless on is set; marks and buttons built this way are read
    /// through activeSelf.
    /// </summary>
    static GameObject H(GameObject p, bool on = false)
    {
        GameObject o = new GameObject("h", true);
        o.transform.SetParent(p.transform);
        o.SetActive(on);
        return o;
    }

    static T C<T>(GameObject p) where T : Component, new() => H(p, true).AddComponent<T>();

    static Slider S(GameObject p)
    {
        Slider s = C<Slider>(p);
        s.maxValue = 10;
        return s;
    }

    /// <summary>
    /// Event child of p that sets save flag `flag` to 1 when it runs, so the flag shows whether
    /// that trigger fired.
    /// </summary>
    static AIQSGEng_Event Ev(GameObject p, int flag)
    {
        GameObject e = EventPrefab(false, (AIQSGEng_Event.Command.FlagSet, new AIQSGEng_Event.Args_IdAndValue { id = flag, value = 1 }));
        e.transform.SetParent(p.transform);
        return e.GetComponent<AIQSGEng_Event>();
    }

    byte[] Flags => engine.SaveMgr.saveData.flags;

    /// <summary>
    /// Hands a launcher prefab to QuizMgr the way an event argument would.
    /// </summary>
    void Load(GameObject prefab) => engine.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject { gameObject = prefab });

    T Quiz<T>() => engine.QuizMgr.transform.GetChild(0).GetComponent<T>();

    // A contact of a collider tagged tag (a bullet of damage 1 and an item worth score).
    static Collider2D Touch(GameObject target, string tag, uint score = 0)
    {
        GameObject o = new GameObject("c") { tag = tag };
        Collider2D c = o.AddComponent<CircleCollider2D>();
        AISTGEng_Bullet b = o.AddComponent<AISTGEng_Bullet>();
        b.hitPoint = c; b.damage = 1;
        o.AddComponent<AISTGEng_Item>().score = score;
        // Delivers the contact straight to the target's OnTriggerStay2D; the collider is returned
        // so callers can see whether the target disabled it.
        target.SendMessage("OnTriggerStay2D", c);
        return c;
    }

    void StgPrefabs()
    {
        GameObject g = new GameObject("AISTGEng", true);
        AISTGEng s = stg = g.AddComponent<AISTGEng>();
        s.bgm = g.AddComponent<AudioSource>();
        AISTGEng_UIMgr u = s.UIMgr = C<AISTGEng_UIMgr>(g);
        GameObject ug = u.gameObject;
        u.main = s;
        u.arrow_handle = (RectTransform)ug.transform;
        u.txt_score = C<Text>(ug); u.txt_bonus = C<Text>(ug);
        u.txt_time = C<Text>(ug); u.txt_finalScore = C<Text>(ug);
        u.slider_life = S(ug); u.slider_bomb = S(ug);
        u.slider_point = S(ug); u.slider_bossPartCount = S(ug);
        u.handle_point_max = H(ug); u.handle_shootChange_img = H(ug);
        u.handle_btn_next = H(ug, true); u.handle_btn_finish = H(ug); u.handle_finish_high = H(ug);
        s.prefab_se = engine.prefab_se;
        s.moveArea = new Vector2(100, 100);
        // The life bar reads 1 at levels 0 and 1 and 5 at levels 2 and 3, as the difficulty test
        // checks, whatever initLife says.
        s.initLife = 2; s.maxBomb = 3; s.maxPoint = 100; s.playerSpeed = 10; s.playerSlowSpeed = 2;
        GameObject p = s.prefab_player = new GameObject("player");
        AISTGEng_Player pl = p.AddComponent<AISTGEng_Player>();
        pl.ani = p.AddComponent<Animator>();
        pl.ani.AddBehaviour<Ani_End>("die");
        pl.hitPoint = p.AddComponent<CircleCollider2D>();
        s.prefab_backGround = new GameObject("bg");
        // The cleaner clears enemy bullets for triggerClearTime, 1 s, after a bomb or a hit.
        s.prefab_backGround.AddComponent<AISTGEng_BulletCleaner>().triggerClearTime = 1;
        GameObject b = s.prefab_boss = new GameObject("boss");
        AISTGEng_Boss bo = b.AddComponent<AISTGEng_Boss>();
        bo.ani = b.AddComponent<Animator>();
        bo.imgMask_hp = b.AddComponent<SpriteMask>();
        // Each hit on a part scores 100, and a part appears 0.5 s after BossStart; flags 6 and 7
        // record the start and fail events.
        bo.scorePerShoot = 100; bo.partLoadTime = 0.5f;
        bo.triggerEvent_start = Ev(b, 6); bo.triggerEvent_fail = Ev(b, 7);
        bo.prefab_partNameTip = new GameObject("tip", true);
        bo.prefab_partNameTip.AddComponent<AISTGEng_PartNameTip>().txt = C<Text>(bo.prefab_partNameTip);
        bo.prefab_item_point = new GameObject("point");
        bo.prefab_item_point.AddComponent<AISTGEng_Item>().score = 10;
        GameObject pp = new GameObject("part");
        part = pp.AddComponent<AISTGEng_BossPart>();
        part.ani = pp.AddComponent<Animator>();
        part.bossPos = H(pp, true).transform;
        // The single part: 2 hp, a 60 s phase, bonus 1034 and 2 point items dropped when the phase
        // ends.
        part.partName = "Core"; part.maxHp = 2; part.totalTime = 60; part.bonus = 1034; part.pointCount = 2;
        bo.prefab_bossParts = new[] { pp };
    }

    // Loads the launcher, plays it at difficulty level (flag 19) and starts the game.
    AISTGEng Shooter(byte level = 1)
    {
        GameObject l = new GameObject("stg", true);
        Quiz_CallAISTGEng q = l.AddComponent<Quiz_CallAISTGEng>();
        q.txt_highscore = C<Text>(l);
        q.canvasGroup_AIOS = l.AddComponent<CanvasGroup>();
        // The launcher reads its record from global flag bytes 4 to 7 and sets flag 5 on success.
        q.highscoreGlobalFlagId = 4;
        q.success_triggerEvent = Ev(l, 5);
        q.prefab_AISTGEng = stg.gameObject;
        // Save flag 19 picks the difficulty the shooter starts with.
        Flags[19] = level;
        Load(l);
        Step(0.05f);
        Quiz<Quiz_CallAISTGEng>().Play();
        Step(0.05f);
        // After Play the launcher stays at child 0 and the shooter copy is child 1.
        return engine.QuizMgr.transform.GetChild(1).GetComponent<AISTGEng>();
    }

    [Fact]
    public void Shooter_FightPaysScoreRecordsHighScoreAndReturns()
    {
        // Seeds the record with 1000 as BitConverter bytes, shown as 000'001'000.
        System.BitConverter.GetBytes(1000u).CopyTo(engine.MenuMgr.globalSaveData.globalFlags, 4);
        engine.RoomMgr.RoomChange(new AIQSGEng_Event.Args_RoomChange { id = 1 });
        AISTGEng s = Shooter();
        AISTGEng_UIMgr u = s.UIMgr;
        Quiz_CallAISTGEng q = Quiz<Quiz_CallAISTGEng>();
        Assert.Equal("000'001'000", q.txt_highscore.text);
        // Launching leaves the room (id -1) and hides the AIOS canvas until Finish.
        Assert.Equal(-1, engine.RoomMgr.roomId);
        Assert.Equal(0, q.canvasGroup_AIOS.alpha);
        s.BossStart();
        // 0.7 s passes the 0.5 s part load, so the start event has set flag 6 and the name tip
        // shows.
        Step(0.7f);
        Assert.Equal(1, Flags[6]);
        Assert.False(u.handle_btn_next.activeSelf);
        Assert.Equal("Core", u.gameObject.GetComponentInChildren<AISTGEng_PartNameTip>().txt.text);
        Touch(s.handle_boss, "bullet_player");
        // One hit of damage 1 on 2 hp moves the hp mask cutoff to 0.5.
        Assert.Equal(0.5f, s.handle_boss.GetComponent<AISTGEng_Boss>().imgMask_hp.alphaCutoff);
        Touch(s.handle_boss, "bullet_player");
        Touch(s.handle_boss, "bullet_player"); // same step: the phase is already over
        // The second hit ends the phase, which drops the part's two point items into space.
        Step(0.05f);
        int points = 0;
        for (int i = 0; i < engine.space.childCount; i++) { points += engine.space.GetChild(i).GetComponent<AISTGEng_Item>() != null ? 1 : 0; }
        Assert.Equal(2, points);
        Step(0.6f);
        // 2 hits × 100 + bonus 1034 = 1234, which beats the record 1000, so the high mark shows,
        // bytes 4..8 hold 1234 and flag 5 is set.
        Assert.Equal("000'001'234", u.txt_finalScore.text);
        Assert.True(u.handle_finish_high.activeSelf && u.handle_btn_finish.activeSelf);
        Assert.Equal(System.BitConverter.GetBytes(1234u), engine.MenuMgr.globalSaveData.globalFlags[4..8]);
        Assert.Equal(1, Flags[5]);
        Assert.Equal("000'001'234", q.txt_highscore.text);
        // Finish returns to room 1, removes the shooter and everything in space, and restores the
        // canvas.
        s.Finish();
        Step(0.05f);
        Assert.Equal(1, engine.RoomMgr.roomId);
        Assert.True(s == null);
        Assert.Equal(0, engine.space.childCount);
        Assert.Equal(1, q.canvasGroup_AIOS.alpha);
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
        // Restarting over the same folder shows the record reached global.ais.
        Start();
        Assert.Equal(System.BitConverter.GetBytes(1234u), engine.MenuMgr.globalSaveData.globalFlags[4..8]);
    }

    [Fact]
    public void Shooter_PointsBecomeBombsUpToMaxBomb()
    {
        AISTGEng s = Shooter();
        AISTGEng_UIMgr u = s.UIMgr;
        // Item scores add up (250 + 250 + 70 = 570); with initBomb unset, 250 points become two
        // bombs and 50 points left over.
        Touch(s.handle_player, "item", 250);
        Assert.Equal(2, u.slider_bomb.value);
        Assert.Equal(50, u.slider_point.value);
        Assert.False(u.handle_point_max.activeSelf);
        // A further 250 stops at maxBomb 3 and shows the point-max mark.
        Touch(s.handle_player, "item", 250);
        Assert.Equal(3, u.slider_bomb.value);
        Assert.True(u.handle_point_max.activeSelf);
        Touch(s.handle_player, "item", 70);
        Assert.Equal(0, u.slider_point.value);
        Assert.Equal("000'000'570", u.txt_score.text);
    }

    [Fact]
    public void Shooter_BombSpendsOneAndClearsEnemyBulletsOnceAtATime()
    {
        stg.initBomb = 2;
        AISTGEng s = Shooter();
        AISTGEng_UIMgr u = s.UIMgr;
        Step(1.1f);
        GameObject bg = s.bulletCleaner.gameObject;
        // Before any bomb, an enemy bullet touching the background stays enabled.
        Assert.True(Touch(bg, "bullet_enemy").enabled);
        // A bomb costs one and the cleaner disables enemy bullets it touches.
        u.Bomb();
        Assert.Equal(1, u.slider_bomb.value);
        Assert.False(Touch(bg, "bullet_enemy").enabled);
        Step(0.5f);
        // A bomb 0.5 s into the 1 s clear is refused; 1.1 s in, the next one works.
        u.Bomb();
        Assert.Equal(1, u.slider_bomb.value);
        Step(0.6f);
        u.Bomb();
        Assert.Equal(0, u.slider_bomb.value);
        Step(1.1f);
        // With no bombs left, Bomb starts no clear.
        u.Bomb();
        Assert.False(s.bulletCleaner.bulletClear);
    }

    [Fact]
    public void Shooter_SlowOnMovesAtSlowSpeed()
    {
        AISTGEng s = Shooter();
        Input.SetAxis("Horizontal", 1);
        // Axis 1 for 1 s at slow speed 2 moves x to 2; at speed 10 the next second adds 10, giving
        // 12.
        s.UIMgr.SlowOn();
        Step(1);
        Assert.Equal(2, s.handle_player.transform.localPosition.x, 3);
        s.UIMgr.SlowOff();
        Step(1);
        Assert.Equal(12, s.handle_player.transform.localPosition.x, 3);
        Assert.True(s.player.ani.GetBool("right"));
    }

    [Fact]
    public void Shooter_StickFollowsItsOwnFinger()
    {
        AISTGEng s = Shooter();
        s.UIMgr.arrow = (RectTransform)new GameObject("arrow", true).transform;
        s.UIMgr.arrow.sizeDelta = new Vector2(100, 100);
        // Finger 0 starts the stick; finger 1 then comes first in the touch list, but the vector
        // still follows finger 0 at (1, 0).
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(100, 50) } };
        Step(0.05f);
        Input.touches = new[] { new Touch { fingerId = 1, position = new Vector2(0, 50) }, Input.touches[0] };
        Step(0.05f);
        Assert.Equal(new Vector2(1, 0), s.inputVector);
    }

    [Fact]
    public void Shooter_HitRespawnRestartsClearAndLastLifeFails()
    {
        stg.initBomb = 1;
        AISTGEng s = Shooter();
        AISTGEng_UIMgr u = s.UIMgr;
        s.BossStart();
        Step(3.1f);
        u.Bomb();
        Step(0.6f);
        GameObject first = s.handle_player;
        Touch(first, "bullet_enemy");
        // At level 1 the bar starts at 1 life, so one hit leaves 0.
        Assert.Equal(0, u.slider_life.value);
        Step(0.6f);
        // 1.2 s after the bomb the clear is still on, so the hit restarted it; it ends 1.1 s after
        // the hit, when the hit player is gone too.
        Assert.True(s.bulletCleaner.bulletClear);
        Step(0.5f);
        Assert.False(s.bulletCleaner.bulletClear);
        Assert.True(first == null);
        Step(2);
        // A hit with no lives left fails: time stops, the finish button shows, flag 7 is set and
        // the room stays -1.
        Touch(s.handle_player, "bullet_enemy");
        Assert.Equal(0, Time.timeScale);
        Assert.True(u.handle_btn_finish.activeSelf);
        Assert.Equal(1, Flags[7]);
        Assert.Equal(-1, engine.RoomMgr.roomId);
        Assert.NotNull(GameObject.Find("part(Clone)"));
        Step(0.05f);
        Assert.True(GameObject.Find("part(Clone)") == null); // the phase goes with its part
        s.Finish();
        // With no room change before launch, Finish returns to room 0 with its one room object.
        Step(1.1f);
        Assert.Equal((0, 1), (engine.RoomMgr.roomId, engine.RoomMgr.transform.childCount));
    }

    [Fact]
    public void Shooter_TimedOutPhasePaysDrainedBonus()
    {
        (part.bonus, part.bonusDecSpeed, part.totalTime) = (1000, 10, 2);
        // bonus 1000 draining 10 per second over the 2 s phase leaves about 980; the range allows
        // for the 0.05 s ticks.
        AISTGEng s = Shooter();
        s.BossStart();
        Step(2.8f);
        Assert.InRange(int.Parse(s.UIMgr.txt_score.text.Replace("'", "")), 978, 981);
    }

    [Theory]
    [InlineData(0, true, 0.3f, 1, 1f)]
    [InlineData(1, false, 0.3f, 1, 1f)]
    [InlineData(2, false, 0.15f, 5, 1f)]
    [InlineData(3, false, 0.15f, 5, 0.5f)]
    public void Shooter_Flag19PicksDifficulty(byte level, bool gravity, float radius, int lives, float timeScale)
    {
        // Level 0 has gravity (the player sinks below 0); levels 2 and 3 shrink the hit radius to
        // 0.15 and give 5 lives; level 3 also halves time.
        AISTGEng s = Shooter(level);
        Step(1);
        Assert.Equal(gravity, s.handle_player.transform.position.y < 0);
        Assert.Equal(radius, ((CircleCollider2D)s.player.hitPoint).radius);
        Assert.Equal(lives, s.UIMgr.slider_life.value);
        Assert.Equal(timeScale, Time.timeScale);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Shooter_LoadingOrTitleRemovesShooterAndLauncher(bool load)
    {
        if (load)
        {
            // Makes save slot 0 so that the console line later has a save to load.
            engine.SaveMgr.MenuSaveShow();
            engine.SaveMgr.itxt_saveName.text = "s";
            engine.SaveMgr.New();
        }
        Shooter();
        Assert.Equal(2, engine.QuizMgr.transform.childCount);
        if (load) { scene.console.InputEnd("sfr 0"); }
        else { engine.MenuMgr.RoomInit(); }
        Step(0.05f);
        // Loading a save and returning to the title both empty QuizMgr, launcher and shooter
        // alike.
        Assert.Equal(0, engine.QuizMgr.transform.childCount);
    }

    static GameObject Note()
    {
        // Notes start 100 above the judging line, so at noteSpeed 100 they reach it in 1 s.
        GameObject n = new GameObject("note", true);
        RectTransform r = (RectTransform)n.transform;
        r.anchoredPosition = new Vector2(0, 100);
        r.sizeDelta = new Vector2(100, 100);
        return n;
    }

    void MrgPrefabs()
    {
        GameObject g = new GameObject("AIMRGEng", true);
        AIMRGEng m = mrg = g.AddComponent<AIMRGEng>();
        m.ani_beatmap = g.AddComponent<Animator>();
        // The beatmap's start animation ends after 10, and the result shows about 10 s after Play.
        m.ani_beatmap.AddBehaviour<Ani_End>("start", 10);
        m.handle_finish = H(g); m.handle_highScore = H(g);
        m.txt_combo = C<Text>(g); m.txt_score = C<Text>(g); m.txt_rank = C<Text>(g);
        m.txt_finalScore = C<Text>(g); m.txt_info = C<Text>(g);
        m.prefab_note = Note(); m.prefab_longNote = Note();
        (m.perfectColor, m.goodColor, m.badColor) = (new Color(1, 1, 1, 1), new Color(0, 1, 0, 1), new Color(1, 0, 0, 1));
        m.noteSpeed = 100; m.perfectRange = 10; m.goodRange = 30; m.badRange = 60;
        // Perfect 300 and good 100, each plus 10 × the combo: a first perfect scores 310, a good
        // at combo 1 scores 110.
        m.perfectScore = 300; m.goodScore = 100; m.comboMultipleScore = 10; m.SScore = 300;
        AIMRGEng_NoteSlider[] lanes = new AIMRGEng_NoteSlider[2];
        for (int i = 0; i < 2; i++)
        {
            // Two lanes 100 wide at x 0 and 100, pressed with keys k0 and k1.
            AIMRGEng_NoteSlider s = lanes[i] = C<AIMRGEng_NoteSlider>(g);
            s.main = m;
            s.notes = H(s.gameObject, true).transform;
            s.highLight = C<Image>(s.gameObject);
            s.downKey = "k" + i;
            s.highLightSpeed = 5;
            ((RectTransform)s.transform).sizeDelta = new Vector2(100, 500);
            s.transform.localPosition = new Vector3(100 * i, 0);
        }
        C<AIMRGEng_RaycastStart>(g).noteSliders = lanes;
    }

    // Plays the launcher (loaded first if needed) and starts the song.
    AIMRGEng Song()
    {
        // A later run reuses the launcher left in QuizMgr after Finish.
        if (engine.QuizMgr.transform.childCount == 0)
        {
            GameObject l = new GameObject("mrg", true);
            l.AddComponent<Quiz_CallAIMRGEng>().prefab_AIMRGEng = mrg.gameObject;
            Load(l);
            Step(0.05f);
        }
        Quiz<Quiz_CallAIMRGEng>().Play();
        Step(0.05f);
        AIMRGEng m = GameObject.Find("AIMRGEng(Clone)").GetComponent<AIMRGEng>();
        m.LoadBeatMap();
        return m;
    }

    static AIMRGEng_RaycastStart Rs(AIMRGEng m) => m.gameObject.GetComponentInChildren<AIMRGEng_RaycastStart>();

    static AIMRGEng_NoteSlider Lane(AIMRGEng m, int i) => Rs(m).noteSliders[i];

    [Fact]
    public void Rhythm_SongJudgesPointerHitsAndShowsResult()
    {
        AIMRGEng m = Song();
        // The tools canvas is hidden during the song and restored after Finish.
        Assert.Equal(0, engine.MenuMgr.canvasGroup_tools.alpha);
        Lane(m, 1).addNote = true;
        Step(1);
        // The point x 150 falls in lane 1, whose note is on the line after 1 s: perfect, 310.
        Rs(m).OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(150, 50) });
        Assert.Equal("x1", m.txt_combo.text);
        Assert.Equal("000'000'310", m.txt_score.text);
        Step(0.1f);
        Assert.True(Lane(m, 1).highLight.color.a > 0);
        // About 10 s after Play the result shows; 310 ≥ SScore 300 gives S and, with no earlier
        // record, the high-score mark.
        Step(8.9f);
        Assert.True(m.handle_finish.activeSelf && m.handle_highScore.activeSelf);
        Assert.Equal("S", m.txt_rank.text);
        Assert.Equal("000'000'310", m.txt_finalScore.text);
        Assert.StartsWith("Combo: 1 / 1\n", m.txt_info.text);
        m.Finish();
        Step(0.05f);
        Assert.True(m == null);
        Assert.Equal(1, engine.MenuMgr.canvasGroup_tools.alpha);
    }

    [Fact]
    public void Rhythm_JudgesByDistanceWithStreaks()
    {
        AIMRGEng m = Song();
        AIMRGEng_NoteSlider lane = Lane(m, 0);
        // The first tap is beyond badRange; the miss note falls past -badRange untouched.
        foreach ((bool add, float wait, string combo) in new[] { (true, 0f, ""), (false, 1f, "x1"), (true, 1f, "x2"), (true, 0.55f, "x-1"), (true, 1.7f, "x-2"), (true, 0.8f, "x1") })
        {
            // Each note starts at y 100: the held note is perfect at 1 s (x1, 310), the next
            // perfect at 1 s (x2, 320), one at y 45 bad (x-1), the 1.7 s one misses (x-2), one at
            // y 20 good (x1, 110).
            if (add) { lane.AddNote(); }
            Step(wait);
            lane.PointerDown();
            Assert.Equal(combo, m.txt_combo.text);
        }
        Step(5);
        // 310 + 320 + 110 = 740, and the best streak is 2 of 5 notes.
        Assert.Equal("000'000'740", m.txt_finalScore.text);
        Assert.Equal("Combo: 2 / 5\n<color=#00ffff>Perfect:</color> 2\n<color=#00ff00>Good:</color> 1\n<color=#ff0000>Bad:</color> 1\n<color=#000000>Miss:</color> 1", m.txt_info.text);
    }

    [Fact]
    public void Rhythm_LateTapWithinJudgeDelayIsNoMiss()
    {
        mrg.judgeDelay = 20;
        AIMRGEng m = Song();
        Lane(m, 0).AddNote();
        Step(1.7f); // y -70: past -badRange, 50 from the shifted line
        Lane(m, 0).PointerDown();
        // 50 is within badRange 60, so the tap counts as bad rather than a miss.
        Assert.Equal(m.badColor, m.txt_combo.color);
    }

    [Theory]
    [InlineData(3f, "x2", 3)]
    [InlineData(2.7f, "x2", 2)]
    [InlineData(2.5f, "x-1", 1)]
    [InlineData(1f, "x-1", 0)]
    public void Rhythm_LongNoteJudgedByTailOnRelease(float hold, string combo, int judge)
    {
        AIMRGEng m = Song();
        AIMRGEng_NoteSlider lane = Lane(m, 0);
        lane.AddLongNote(300); // judge: 3 perfect, 2 good, 1 bad, 0 miss
        Step(1);
        Input.SetAxis("k0", 1); // the key's press judges the head as a tap does
        Step(hold);
        Assert.Equal(1, lane.notes.childCount);
        Input.SetAxis("k0", 0);
        Step(0.05f);
        Assert.Equal(combo, m.txt_combo.text);
        Assert.Equal(new[] { m.missColor, m.badColor, m.goodColor, m.perfectColor }[judge], m.txt_combo.color);
        // The long note stays while held and goes on release.
        Assert.Equal(0, lane.notes.childCount);
    }

    [Theory]
    [InlineData(0, "F")]
    [InlineData(1, "D")]
    [InlineData(2, "C")]
    [InlineData(3, "B")]
    [InlineData(4, "A")]
    [InlineData(5, "S")]
    public void Rhythm_RankThresholds(int reached, string rank)
    {
        // One perfect hit (310) reaches the first `reached` of D, C, B, A, S.
        int T(int i) => i <= reached ? 310 : 311;
        (mrg.DScore, mrg.CScore, mrg.BScore, mrg.AScore, mrg.SScore) = (T(1), T(2), T(3), T(4), T(5));
        AIMRGEng m = Song();
        Lane(m, 0).AddNote();
        Step(1);
        Lane(m, 0).PointerDown();
        // The wait runs past the song's end, about 10 s after Play.
        Step(9.1f);
        Assert.Equal(rank, m.txt_rank.text);
    }

    [Fact]
    public void Rhythm_RecordGoesToTheNextRun()
    {
        // A perfect (310) sets the record; a good (110) on the next run does not beat it.
        foreach (float wait in new[] { 1f, 0.8f })
        {
            AIMRGEng m = Song();
            Lane(m, 0).AddNote();
            Step(wait);
            Lane(m, 0).PointerDown();
            Step(10);
            Assert.True(m.handle_finish.activeSelf);
            // The second run waits 0.8 s, a good worth 110, below the 310 record, so no high-score
            // mark.
            Assert.Equal(wait == 1f, m.handle_highScore.activeSelf);
            m.Finish();
            Step(0.05f);
        }
    }
}
