using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using C = AIQSGEng_AVGPart.Command;

public class AvgQuizTitleDebugTests : EngineTest
{
    AIQSGEng_AVGMgr avg => engine.AVGMgr;
    readonly Sprite bg = new Sprite { name = "bg" }, ch = new Sprite { name = "ch" };
    readonly AudioClip se = new AudioClip("se", 0.5f), voice = new AudioClip("v1", 5);
    readonly GameObject c0 = new GameObject("c0"), c1 = new GameObject("c1");

    GameObject Part(params (C, object)[] cmds)
    {
        GameObject obj = new GameObject("part");
        AIQSGEng_AVGPart p = obj.AddComponent<AIQSGEng_AVGPart>();
        p.res = new[] { new TextAsset("line0\r\nline1\r\nline2"), new TextAsset("en") };
        p.res_vocal = new List<AudioClip> { null, voice, null };
        p.res_img = new List<Sprite> { bg, ch };
        p.res_snd = new List<AudioClip> { se };
        p.gameObjects = new List<GameObject> { c0, c1 };
        List<AIQSGEng_AVGPart.CommandAndArgs> list = new List<AIQSGEng_AVGPart.CommandAndArgs>();
        foreach ((C c, object a) in cmds) { list.Add(new AIQSGEng_AVGPart.CommandAndArgs(c, a)); }
        p.bin = Pack(list);
        return obj;
    }

    // Loads the part through an AVGLoad story command (index 1 of the event's objects).
    GameObject Load(GameObject part)
    {
        GameObject e = EventPrefab(true, (AIQSGEng_Event.Command.AVGLoad, new AIQSGEng_Event.Args_Id { id = 1 }));
        e.GetComponent<AIQSGEng_Event>().gameObjects.AddRange(new[] { new GameObject("x"), part });
        Object.Instantiate(e);
        Step(0.1f);
        return avg.cPart.gameObject;
    }

    static (C, object) Text(byte id) => (C.Text, new AIQSGEng_AVGPart.Args_Text { id = id });
    static (C, object) Id(C c, int id) => (c, new AIQSGEng_AVGPart.Args_Id { id = id });

    // Jumps the text state to its end, then hides it; the next line shows when hide ends.
    static void Next(AIQSGEng_AVGMgr avg) { avg.Click(); Step(1.1f); avg.Click(); Step(1.1f); }

    T Last<T>(Transform t) => t.GetChild(t.childCount - 1).GetComponent<T>();

    [Fact]
    public void AvgScene_RunsLinesAndEndsOnLastClick()
    {
        GameObject part = Load(Part(Id(C.BackGround, 0), (C.Front, new AIQSGEng_AVGPart.Args_IdAndImg { id = 1, res = 1 }), Text(1),
            Id(C.BackGround, -1), Text(2), Text(7)));
        Assert.True(avg.handle_btn.activeSelf);
        Assert.Equal(("line0", bg, 1f, ch, 0.5f), (avg.txt_default.text, avg.img_backGround.sprite, avg.img_backGround.color.a, avg.img_front[1].sprite, avg.ani_default.GetFloat("Blend")));
        avg.Click();
        Step(1.1f);
        Assert.Equal("line0", avg.txt_default.text);
        avg.Click();
        Step(0.5f);
        Assert.Equal("line0", avg.txt_default.text);
        Step(0.6f);
        Assert.Equal(("line1", (Sprite)null, 0f, 1f), (avg.txt_default.text, avg.img_backGround.sprite, avg.img_backGround.color.a, avg.ani_default.GetFloat("Blend")));
        Next(avg);
        Assert.Equal(("line2", 1f), (avg.txt_default.text, avg.ani_default.GetFloat("Blend")));
        Next(avg);
        Assert.False(avg.handle_btn.activeSelf);
        Assert.True(part == null);
        Assert.Null(avg.img_front[1].sprite);
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
    }

    [Fact]
    public void AvgScene_BgmAndSeCommandsPlay()
    {
        Load(Part(Id(C.Bgm, 1), Id(C.Se, 0), Text(0)));
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
        Assert.Equal("line0", avg.txt_default.text);
        Assert.NotNull(avg.gameObject.GetComponentInChildren<BgmTip>());
        Assert.Equal(se, Last<Se>(engine.snds).audioSource.clip);
        Step(1f);
        Assert.Equal(engine.RoomMgr.bgmInfo[1].res, engine.audio_bgm.clip);
    }

    [Fact]
    public void AvgScene_EachLinePlaysItsOwnVoice()
    {
        Load(Part(Text(0), Text(0), Text(0)));
        Assert.Null(engine.snds.gameObject.GetComponentInChildren<Se>());
        Next(avg);
        Se v = Last<Se>(engine.snds);
        Assert.Equal(("line1", voice, true), (avg.txt_default.text, v.audioSource.clip, v.is_vocal));
    }

    [Fact]
    public void AvgScene_SkipDialogYesUnloads()
    {
        GameObject part = Load(Part(Text(0), Text(0)));
        avg.ClickSkip();
        Dlg_User_YesNo dlg = Last<Dlg_User_YesNo>(avg.transform);
        Assert.Equal(("跳过这段剧情吗？", true), (dlg.txt.text, dlg.handle_no.activeSelf));
        dlg.ClickYes();
        Step(1.1f);
        Assert.False(avg.handle_btn.activeSelf);
        Assert.True(part == null && dlg == null);
    }

    [Fact]
    public void AvgScene_FullBlackCommandsWorkInPairs()
    {
        Load(Part((C.FullBlack, null), Text(0), (C.FullBlack, null), Text(0)));
        Assert.Equal(("line0", ""), (avg.txt_fullBlack.text, avg.txt_default.text));
        Assert.True(avg.ani_fullBlack.GetBool("enable") && !avg.ani_default.GetBool("enable"));
        Next(avg);
        Assert.Equal("line1", avg.txt_default.text);
        Assert.True(!avg.ani_fullBlack.GetBool("enable") && avg.ani_default.GetBool("enable"));
    }

    [Fact]
    public void AvgScene_CustomObjectsUnloadLastFirstAndGoAtEnd()
    {
        Load(Part(Id(C.CustomGameObjectLoad, 0), Id(C.CustomGameObjectLoad, 1), (C.CustomGameObjectUnload, null), Text(0)));
        Assert.NotNull(GameObject.Find("c0(Clone)"));
        Assert.Null(GameObject.Find("c1(Clone)"));
        Next(avg);
        Assert.Null(GameObject.Find("c0(Clone)"));
    }

    [Fact]
    public void QuizLoad_ReplacesThePreviousQuiz()
    {
        Transform q = engine.QuizMgr.transform;
        engine.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject { gameObject = new GameObject("quizA") });
        Step(0.05f);
        Assert.Equal("quizA(Clone)", q.GetChild(0).gameObject.name);
        engine.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject { gameObject = new GameObject("quizB") });
        Step(0.05f);
        Assert.Equal((1, "quizB(Clone)"), (q.childCount, q.GetChild(0).gameObject.name));
    }

    [Fact]
    public void BackToTitle_YesUnloadsAllAndStartsAfresh()
    {
        AIQSGEng_Event.Args_Id a = new AIQSGEng_Event.Args_Id();
        Object.Instantiate(EventPrefab(true, (AIQSGEng_Event.Command.ItemAdd, a), (AIQSGEng_Event.Command.DocumentAdd, a),
            (AIQSGEng_Event.Command.ImageAdd, a), (AIQSGEng_Event.Command.PartyAdd, a), (AIQSGEng_Event.Command.MissionStart, a),
            (AIQSGEng_Event.Command.FlagSet, new AIQSGEng_Event.Args_IdAndValue { id = 3, value = 7 }),
            (AIQSGEng_Event.Command.RoomChange, new AIQSGEng_Event.Args_RoomChange { id = 1 })));
        GameObject part = Load(Part(Text(0), Text(0)));
        engine.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject { gameObject = new GameObject("quiz") });
        AIQSGEng_MenuMgr m = engine.MenuMgr;
        Assert.Equal((1, 7), (m.items.childCount + m.missions.childCount - 1, (int)engine.SaveMgr.saveData.flags[3]));
        m.handle_items[0].Click();
        m.RoomInitClick();
        Dlg_User_YesNo dlg = Last<Dlg_User_YesNo>(m.transform);
        Assert.Equal("回到标题画面吗？", dlg.txt.text);
        dlg.ClickYes();
        Step(1.2f);
        Assert.Equal(0, m.items.childCount + m.documents.childCount + m.images.childCount + m.parties.childCount
            + m.missions.childCount + engine.QuizMgr.transform.childCount);
        Assert.True(part == null && dlg == null);
        Assert.False(avg.handle_btn.activeSelf);
        Assert.Equal(new byte[32], engine.SaveMgr.saveData.flags);
        Assert.Empty(engine.SaveMgr.saveData.items);
        Assert.False(m.ItemHave(0));
        Transform r = engine.RoomMgr.transform;
        Assert.Equal((0, 1, "title(Clone)"), (engine.RoomMgr.roomId, r.childCount, r.GetChild(0).gameObject.name));
    }

    [Fact]
    public void Console_CommandsActAndReportToThePanel()
    {
        foreach (string line in new[] { "help", "ig 2", "il", "fs 3 7", "fl", "gfs 1 5", "gfl", "rc 1", "xyz", "" }) { scene.console.InputEnd(line); }
        Assert.Contains(log, l => l.StartsWith("clr：清除输出窗口。\n"));
        Assert.Contains("0：钟楼钥匙\n1：旧怀表\n2：信封\n", log);
        Assert.Contains(log, l => l.StartsWith("0：0\n1：0\n2：0\n3：7\n"));
        Assert.Contains(log, l => l.StartsWith("0：0\n1：5\n"));
        Assert.Equal(((byte)7, (byte)5, 1), (engine.SaveMgr.saveData.flags[3], engine.MenuMgr.globalSaveData.globalFlags[1], engine.RoomMgr.roomId));
        Assert.Equal(new List<int> { 2 }, engine.SaveMgr.saveData.items);
        Assert.EndsWith("未知的指令：xyz\n", engine.MenuMgr.txt_debug.text);
        Assert.False(engine.MenuMgr.handle_debug.activeSelf);
    }

    [Fact]
    public void DebugPanel_ErrorsOpenItAndItStopsAtTwentyUntilClr()
    {
        AIQSGEng_MenuMgr m = engine.MenuMgr;
        scene.console.InputEnd("sfr 0");
        Assert.True(m.handle_debug.activeSelf);
        Assert.EndsWith("<color=#ff0000>AIQSGEng_SaveMgr 读取存档，失败！如果你更新了版本，请删除对应存档。</color>\n", m.txt_debug.text);
        for (int i = 4; i <= 25; i++) { Debug.Log("m" + i); }
        Assert.EndsWith("m20\n信息数量过多，输入“clr”清空。", m.txt_debug.text);
        scene.console.InputEnd("clr");
        Assert.Equal("", m.txt_debug.text);
        Debug.Log("after");
        Assert.Equal("after\n", m.txt_debug.text);
    }

    [Fact]
    public void Dialogs_YesNoCallsBackAndRemovesItselfAfterHide()
    {
        int yes = 0, no = 0;
        Dlg_User_YesNo Dlg(bool hasNo)
        {
            Dlg_User_YesNo d = Object.Instantiate(engine.MenuMgr.prefab_dlg_user_yesNo, engine.MenuMgr.transform).GetComponent<Dlg_User_YesNo>();
            d.Set("q", () => yes++, hasNo, () => no++);
            return d;
        }
        Dlg_User_YesNo a = Dlg(false), b = Dlg(true);
        Assert.Equal(("q", false, true), (a.txt.text, a.handle_no.activeSelf, b.handle_no.activeSelf));
        a.ClickYes();
        b.ClickNo();
        Assert.Equal((1, 1), (yes, no));
        Step(0.5f);
        Assert.False(a == null);
        Step(0.6f);
        Assert.True(a == null && b == null);
    }

    [Fact]
    public void Dialogs_GetItemAndMissionShowTheirContent()
    {
        Transform t = engine.MenuMgr.transform;
        engine.SaveMgr.ItemAdd(new AIQSGEng_Event.Args_Id { id = 1 });
        Dlg_User_GetItem g = Last<Dlg_User_GetItem>(t);
        Assert.Equal((engine.MenuMgr.itemInfos[1].res, "旧怀表"), (g.img.sprite, g.txt.text));
        engine.SaveMgr.MissionStart(new AIQSGEng_Event.Args_Id());
        Dlg_User_Mission s = Last<Dlg_User_Mission>(t);
        engine.SaveMgr.MissionEnd(new AIQSGEng_Event.Args_Id());
        Dlg_User_Mission e = Last<Dlg_User_Mission>(t);
        Assert.Equal(("找到钟楼的钥匙。\n它", true, false), (s.txt.text, s.handle_missionStart.activeSelf, s.handle_missionEnd.activeSelf));
        Assert.Equal((s.txt.text, false, true), (e.txt.text, e.handle_missionStart.activeSelf, e.handle_missionEnd.activeSelf));
        g.ClickYes();
        Step(1.1f);
        Assert.True(g == null);
    }

    [Fact]
    public void ToolsBar_SwitchesEnablesAndSounds()
    {
        AIQSGEng_MenuMgr m = engine.MenuMgr;
        m.ToolsChange(false);
        Assert.False(m.ani_tools.GetBool("settings"));
        m.ToolsChange(true);
        Assert.True(m.ani_tools.GetBool("settings"));
        m.ToolsEnabledSet(false);
        Assert.Equal((0f, false), (m.canvasGroup_tools.alpha, m.canvasGroup_tools.blocksRaycasts));
        m.ToolsEnabledSet(true);
        Assert.Equal((1f, true), (m.canvasGroup_tools.alpha, m.canvasGroup_tools.blocksRaycasts));
        m.MenuSwitch();
        Se s = Last<Se>(engine.snds);
        Step(0.1f);
        Assert.Equal((m.res_menuSwitch, false, true), (s.audioSource.clip, s.is_vocal, s.audioSource.isPlaying));
        Step(0.3f);
        Assert.True(s == null);
    }
}
