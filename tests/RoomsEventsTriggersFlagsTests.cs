/*
 * Drives the engine through event prefabs built in code, then checks what rooms, story commands,
 * conditional objects and flags do afterward. Each test builds an event with EventPrefab,
 * instantiates it and calls Run, and then advances simulated time with Step before it asserts on
 * engine state. That state includes RoomMgr children, SaveMgr flags and MenuMgr lists. Triggers
 * are configured on a template object, which is then instantiated, and a short Step lets the copy
 * initialize before its handle is read. All helpers work on the engine fixture inherited from
 * EngineTest.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using C = AIQSGEng_Event.Command;
using Ev = AIQSGEng_Event;
using T = AIQSGEng_Trigger.Type;

public class RoomsEventsTriggersFlagsTests : EngineTest
{
    /// <summary>
    /// Boxes an id and a value as Args_IdAndValue. The value is cast to byte, so 260 would arrive
    /// as 4.
    /// </summary>
    static object IV(int id, int value) => new Ev.Args_IdAndValue { id = id, value = (byte)value };
    static object Id(int id) => new Ev.Args_Id { id = id };

    /// <summary>
    /// Builds a non-init event that holds the given commands in order, then instantiates it and
    /// runs it at once. Only the instantiated copy is run, never the prefab itself.
    /// </summary>
    static void Run(params (C, object)[] commands) =>
        Object.Instantiate(EventPrefab(false, commands)).GetComponent<Ev>().Run();

    /// <summary>
    /// Creates a named object under parent. Tests use it to give triggers and animated objects a
    /// handle that they show or hide.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject obj = new GameObject(name, true);
        obj.transform.SetParent(parent.transform);
        return obj;
    }

    // A conditional object on flag / global flag / item id 2, bound to globalRoom.
    static AIQSGEng_Trigger Trigger(T type, int value, GameObject handle = null)
    {
        // Only the template is configured. The component returned belongs to the instantiated
        // copy, and the 0.05 s Step lets that copy settle before the caller reads it.
        GameObject obj = new GameObject("trigger", true);
        AIQSGEng_Trigger t = obj.AddComponent<AIQSGEng_Trigger>();
        t.type = type;
        t.id = 2;
        t.value = (byte)value;
        // When no handle is passed, the handle is a child of the template, so Instantiate copies
        // it too and the copy's handle points at its own child. A handle passed in from outside
        // stays shared.
        t.handle = handle ?? Child(obj, "handle");
        t = Object.Instantiate(obj).GetComponent<AIQSGEng_Trigger>();
        Step(0.05f);
        return t;
    }

    /// <summary>
    /// Lists the clip name of each child under engine.snds, in child order, so tests can see which
    /// sound effects were spawned.
    /// </summary>
    List<string> Sounds()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < engine.snds.childCount; i++) { names.Add(engine.snds.GetChild(i).GetComponent<Se>().audioSource.clip.name); }
        return names;
    }

    [Fact]
    public void RoomChange_OldRoomStaysUntilEnterEndsAndInitRoomResetsTimer()
    {
        Transform rooms = engine.RoomMgr.transform;
        Step(1);
        // A faded change to room 1 keeps the old room as child 0, with its triggers disabled, and
        // adds the street room as child 1 while the transition plays.
        Run((C.RoomChange, new Ev.Args_RoomChange { id = 1, method = Ev.Method.Fade }));
        Assert.Equal(2, rooms.childCount);
        Assert.True(rooms.GetChild(0).GetComponent<AIQSGEng_Room>().triggerDisabled);
        Assert.Equal("street(Clone)", rooms.GetChild(1).gameObject.name);
        // The room change sound is the only effect spawned, and the settings tool is off away from
        // room 0.
        Assert.Equal(new[] { "roomChange" }, Sounds());
        Assert.False(engine.MenuMgr.ani_tools.GetBool("settings"));
        Step(0.1f);
        Assert.True(engine.snds.GetChild(0).GetComponent<Se>().audioSource.isPlaying);
        // At 0.85 s both rooms are still present, and by 1.1 s the old room has been removed.
        Step(0.75f);
        Assert.Equal(2, rooms.childCount);
        Step(0.25f);
        Assert.Equal(1, rooms.childCount);
        Assert.Equal("street(Clone)", rooms.GetChild(0).gameObject.name);
        // One more second of play makes the clock leave zero, which the following change to room 0
        // must undo.
        Step(1);
        Assert.NotEqual("00:00:00", engine.SaveMgr.txt_time.text);

        // Room 0 with no method spawns no sound, turns the settings tool on and resets the play
        // clock. The clock then stays at zero while room 0 is shown.
        Run((C.RoomChange, new Ev.Args_RoomChange { id = 0 }));
        Assert.Empty(Sounds());
        Assert.True(engine.MenuMgr.ani_tools.GetBool("settings"));
        Assert.Equal("00:00:00", engine.SaveMgr.txt_time.text);
        Step(1.5f);
        Assert.Equal("title(Clone)", rooms.GetChild(0).gameObject.name);
        Assert.Equal(1, rooms.childCount);
        Assert.Equal("00:00:00", engine.SaveMgr.txt_time.text);

        // Leaving the new room before its enter ends still ends it: one room stays.
        Run((C.RoomChange, new Ev.Args_RoomChange { id = 1, method = Ev.Method.Fade }));
        // The second change arrives 0.3 s into the first one's enter, before the old room would
        // have been removed.
        Step(0.3f);
        Run((C.RoomChange, new Ev.Args_RoomChange { id = 0, method = Ev.Method.Fade }));
        Step(2);
        Assert.Equal((1, "title(Clone)"), (rooms.childCount, rooms.GetChild(0).gameObject.name));
    }

    [Fact]
    public void StoryEvents_All24CommandsReachTheirHandlers()
    {
        // An AVG part with two locale texts, one voice clip and a single packed Text command, so
        // that AVGLoad shows the first text's line under locale 0.
        GameObject avg = new GameObject("avg", true);
        AIQSGEng_AVGPart part = avg.AddComponent<AIQSGEng_AVGPart>();
        part.res = new[] { new TextAsset("你好\r\n"), new TextAsset("Hello\r\n") };
        part.res_vocal = new List<AudioClip> { new AudioClip("voice", 1) };
        part.bin = Pack(new List<AIQSGEng_AVGPart.CommandAndArgs> { new AIQSGEng_AVGPart.CommandAndArgs(AIQSGEng_AVGPart.Command.Text, new AIQSGEng_AVGPart.Args_Text()) });
        List<(C, object)> commands = new List<(C, object)>
        {
            (C.FlagResetAll, null), (C.RoomChange, new Ev.Args_RoomChange { id = 1 }),
        };
        // Change 2, set 5, change 3: 8 only when set and change each reach their own handler.
        foreach (C set in new[] { C.FlagSet, C.GlobalFlagSet }) { commands.AddRange(new[] { (set + 1, IV(2, 2)), (set, IV(2, 5)), (set + 1, IV(2, 3)) }); }
        // Each add command is followed by its delete command: add 0, add 1, delete 0.
        foreach (C add in new[] { C.ItemAdd, C.DocumentAdd, C.ImageAdd, C.PartyAdd, C.MissionStart }) { commands.AddRange(new[] { (add, Id(0)), (add, Id(1)), (add + 1, Id(0)) }); }
        commands.AddRange(new (C, object)[]
        {
            (C.Bgm, Id(1)), (C.Se, Id(0)), (C.AVGLoad, Id(0)), (C.QuizLoad, Id(1)), (C.SaveSlotsShow, new Ev.Args_Save { save = true }),
            (C.GalleryShow, null),
        });
        GameObject prefab = EventPrefab(false, commands.ToArray());
        // The extra objects and sound go into the prefab's lists before instantiation. This way
        // AVGLoad Id(0) finds avg, QuizLoad Id(1) finds quiz and Se Id(0) finds ding.
        prefab.GetComponent<Ev>().gameObjects.AddRange(new[] { avg, new GameObject("quiz", true) });
        prefab.GetComponent<Ev>().res_snd.Add(new AudioClip("ding", 1));
        // Flag 5 is preset to 9 so that FlagResetAll, the first command, is seen to clear it back
        // to 0.
        engine.SaveMgr.saveData.flags[5] = 9;
        Object.Instantiate(prefab).GetComponent<Ev>().Run();
        Step(0.1f);

        AIQSGEng_SaveMgr.SaveData data = engine.SaveMgr.saveData;
        AIQSGEng_MenuMgr menu = engine.MenuMgr;
        Assert.Equal(1, engine.RoomMgr.roomId);
        Assert.Equal(new byte[] { 0, 0, 8, 0, 0, 0 }, data.flags[..6]);
        Assert.Equal(8, menu.globalSaveData.globalFlags[2]);
        foreach (List<int> list in new[] { data.items, data.documents, data.images, data.parties, data.missions }) { Assert.Equal(new[] { 1 }, list); }
        Assert.All(new[] { menu.items, menu.documents, menu.images, menu.parties, menu.missions }, t => Assert.Equal(1, t.childCount));
        Assert.Equal("Clock Tower", engine.AVGMgr.gameObject.GetComponentInChildren<BgmTip>().txt_name.text);
        Assert.Contains("ding", Sounds());
        Assert.Equal("avg(Clone)", engine.AVGMgr.cPart.gameObject.name);
        Assert.Equal("你好", engine.AVGMgr.txt_default.text);
        Assert.Equal("quiz(Clone)", engine.QuizMgr.transform.GetChild(0).gameObject.name);
        Assert.True(engine.SaveMgr.handle_new.activeSelf);
        Assert.True(menu.ani_gallery.GetBool("switch"));
        // Commands without args run apart, so that a swap among their handlers shows.
        Run((C.MemoryClean, null));
        Assert.False(Application.quitRequested);
        Run((C.Exit, null));
        Assert.True(Application.quitRequested);
        // No log line may report an exception or the engine's failure marker, since either would
        // mean a handler threw or refused its args.
        Assert.DoesNotContain(log, l => l.Contains("Exception") || l.Contains("失败"));
    }

    [Fact]
    public void StoryEvents_InitRunRunsAtStartOnlyOnActiveObjects()
    {
        // The template is made inactive before it is copied, so its copy starts inactive and its
        // init run must not fire. The active init event sets flag 0, and the non-init event, which
        // is never Run, leaves flag 1 at 0.
        GameObject inactive = EventPrefab(true, (C.FlagSet, IV(2, 1)));
        inactive.SetActive(false);
        Object.Instantiate(EventPrefab(true, (C.FlagSet, IV(0, 1))));
        Object.Instantiate(EventPrefab(false, (C.FlagSet, IV(1, 1))));
        Object.Instantiate(inactive);
        Step(0.1f);
        Assert.Equal(new byte[] { 1, 0, 0 }, engine.SaveMgr.saveData.flags[..3]);
    }

    /// <summary>
    /// Each row gives the handle's state before anything changes. The state must flip once flag 2
    /// and global flag 2 become 4, item 2 is added and selected, and locale becomes 1. For example,
    /// FlagValueMoreThan 3 starts hidden at 0 and shows at 4, while a LessThan 4 row shows at 0 and
    /// hides at 4.
    /// </summary>
    [Theory]
    [InlineData(T.FlagValueIs, 4, false)]
    [InlineData(T.FlagValueIsNot, 4, true)]
    [InlineData(T.FlagValueMoreThan, 3, false)]
    [InlineData(T.FlagValeLessThan, 4, true)]
    [InlineData(T.GlobalFlagValueIs, 4, false)]
    [InlineData(T.GlobalFlagValueIsNot, 4, true)]
    [InlineData(T.GlobalFlagValueMoreThan, 3, false)]
    [InlineData(T.GlobalFlagValueLessThan, 4, true)]
    [InlineData(T.LocaleValueIs, 1, false)]
    [InlineData(T.hasItem, 0, false)]
    [InlineData(T.hasNoItem, 0, true)]
    public void ConditionalObjects_EachTypeFollowsItsCondition(T type, int value, bool before)
    {
        GameObject handle = Trigger(type, value).handle;
        Assert.Equal(before, handle.activeSelf);
        Run((C.FlagSet, IV(2, 4)), (C.GlobalFlagSet, IV(2, 4)), (C.ItemAdd, Id(2)));
        // Row 0 holds item 2, and selecting it is what the item types check.
        engine.MenuMgr.ItemClick(0);
        engine.MenuMgr.LocaleSet(1);
        Assert.Equal(!before, handle.activeSelf);
    }

    [Fact]
    public void ConditionalObjects_DisabledRoomKeepsStateAndDestroyedTriggerUnsubscribes()
    {
        GameObject handle = Trigger(T.FlagValueIs, 4).handle;
        // While the global room's triggers are disabled, a flag change leaves the handle
        // untouched. TriggerUpdate after re-enabling applies the current flag value.
        AIQSGEng.globalRoom.triggerDisabled = true;
        Run((C.FlagSet, IV(2, 4)));
        Assert.False(handle.activeSelf);
        AIQSGEng.globalRoom.triggerDisabled = false;
        engine.RoomMgr.TriggerUpdate();
        Assert.True(handle.activeSelf);

        // This trigger's handle lives outside it. After the trigger is destroyed, a matching flag
        // change must neither show that handle nor log an exception.
        GameObject outside = Object.Instantiate(new GameObject("outside"));
        AIQSGEng_Trigger gone = Trigger(T.FlagValueIs, 5, outside);
        Assert.False(outside.activeSelf);
        Object.Destroy(gone.gameObject);
        Step(0.05f);
        Run((C.FlagSet, IV(2, 5)));
        Assert.False(outside.activeSelf);
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
    }

    [Fact]
    public void TriggerOnAniEnd_HidesOnEnableAndShowsWhenAniEndStateEnds()
    {
        GameObject obj = new GameObject("onAniEnd", true);
        Animator ani = obj.AddComponent<Animator>();
        // The handle stays hidden through 0.9 s and is shown by 1.05 s, once the show state's end
        // is reported.
        ani.AddBehaviour<Ani_End>("show", 1, true);
        AIQSGEng_Trigger_On_AniEnd t = obj.AddComponent<AIQSGEng_Trigger_On_AniEnd>();
        t.ani = ani;
        t.handle = Child(obj, "handle");
        obj = Object.Instantiate(obj);
        GameObject handle = obj.GetComponent<AIQSGEng_Trigger_On_AniEnd>().handle;
        // The second pass checks that disabling and re-enabling the object hides the handle again
        // and restarts the wait.
        for (int i = 0; i < 2; i++)
        {
            Assert.False(handle.activeSelf);
            Step(0.9f);
            Assert.False(handle.activeSelf);
            Step(0.15f);
            Assert.True(handle.activeSelf);
            obj.SetActive(false);
            obj.SetActive(true);
        }
    }

    [Fact]
    public void ConditionalObjects_ComparisonsAreStrictAndItemChecksReadTheSelectedItemOnly()
    {
        GameObject more = Trigger(T.FlagValueMoreThan, 3).handle;
        GameObject has = Trigger(T.hasItem, 0).handle;
        // Flag 2 at 3 is not more than 3, which makes the comparison strict. Item 2 is added
        // first, so it is row 0, and row 1 holds item 1.
        Run((C.FlagSet, IV(2, 3)), (C.ItemAdd, Id(2)), (C.ItemAdd, Id(1)));
        engine.RoomMgr.TriggerUpdate();
        Assert.False(more.activeSelf);
        // ItemHave is false here even though item 2 was added, because no row is selected yet.
        Assert.False(engine.MenuMgr.ItemHave(2));
        Assert.False(has.activeSelf);
        engine.MenuMgr.ItemClick(1);
        Assert.False(has.activeSelf);
        engine.MenuMgr.ItemClick(0);
        Assert.True(has.activeSelf);
        // FlagChange moves flag 2 from 3 to 4, which is more than 3.
        Run((C.FlagChange, IV(2, 1)));
        Assert.True(more.activeSelf);
    }

    [Fact]
    public void Flags_SetChangeAndGlobalFlagsSavedAtOnceAndReadBackOnNextStart()
    {
        // Flag 0 becomes 5 + 2 = 7, and global flag 1 becomes 250.
        Run((C.FlagSet, IV(0, 5)), (C.FlagChange, IV(0, 2)), (C.GlobalFlagSet, IV(1, 250)));
        Assert.Equal(7, engine.SaveMgr.saveData.flags[0]);
        // After the restart, global flags come back from the file while run flags start at 0.
        Start();
        Assert.Equal(250, engine.MenuMgr.globalSaveData.globalFlags[1]);
        Assert.Equal(0, engine.SaveMgr.saveData.flags[0]);
        // GlobalFlagChange wraps as a byte.
        Run((C.GlobalFlagChange, IV(1, 10)));
        Start();
        Assert.Equal(4, engine.MenuMgr.globalSaveData.globalFlags[1]);
        Assert.Contains("AIQSGEng_MenuMgr 从外部读取全局存档，已完成。", log);
    }
}
