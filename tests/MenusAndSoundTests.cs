/*
 * Runs menu-manager event commands and row clicks against a freshly started engine, then reads
 * rows, info panels, dialogs, music, sound effects, the global save file and locale texts.
 * Commands run synchronously through Run, while rows and effects removed with Destroy are checked
 * after a further Step. Timed changes such as panel and music fades are bracketed by one reading
 * before and one after the one-second mark.
 */
using System.IO;
using UnityEngine;
using Xunit;
using C = AIQSGEng_Event.Command;

public class MenusAndSoundTests : EngineTest
{
    AIQSGEng_MenuMgr menu => engine.MenuMgr;

    /// <summary>
    /// Pairs a command with an Args_Id holding the id.
    /// </summary>
    static (C, object) Cmd(C c, int id) => (c, new AIQSGEng_Event.Args_Id { id = id });

    /// <summary>
    /// Packs the commands into a new non-initRun event, copies it and runs it at once, so they take
    /// effect in order before the next assert.
    /// </summary>
    static void Run(params (C, object)[] commands) => Object.Instantiate(EventPrefab(false, commands)).GetComponent<AIQSGEng_Event>().Run();

    /// <summary>
    /// The newest child's T, which is the dialog, tip or sound effect that the latest command
    /// appended.
    /// </summary>
    static T Last<T>(Transform t) => t.GetChild(t.childCount - 1).GetComponent<T>();

    /// <summary>
    /// Counts direct children with exactly this name, so a duplicate BgmTip clone would show as
    /// two.
    /// </summary>
    static int Count(Transform t, string name)
    {
        int n = 0;
        for (int i = 0; i < t.childCount; i++) { if (t.GetChild(i).gameObject.name == name) { n++; } }
        return n;
    }

    [Fact]
    public void Items_AddSelectOpenDetailsAndClear()
    {
        // The get-item dialog and the sound on top come from the second add, item 1.
        Run(Cmd(C.ItemAdd, 0), Cmd(C.ItemAdd, 1));
        Assert.Equal(2, menu.items.childCount);
        Assert.Equal("钟楼钥匙", menu.handle_items[0].txt.text);
        Assert.Equal("旧怀表", Last<Dlg_User_GetItem>(menu.transform).txt.text);
        Assert.Equal("itemGet", Last<Se>(engine.snds).audioSource.clip.name);

        // The first click selects the row: picture, name and select mark show, and ItemHave
        // reports that id.
        menu.handle_items[1].Click();
        Assert.Equal("watch", menu.img_cItem.sprite.name);
        Assert.Equal("旧怀表", menu.txt_cItemName.text);
        Assert.True(menu.handle_items[1].handle_select.activeSelf);
        Assert.True(menu.ItemHave(1));
        Assert.False(menu.ItemHave(0));

        // A second click on the selected row opens the info panel and drops the selection.
        menu.handle_items[1].Click();
        Assert.True(menu.handle_itemInfo.activeSelf);
        Assert.Equal("指针停在十二点。", menu.txt_cItemInfo.text);
        Assert.Equal("watch", menu.img_cItemInfo.sprite.name);
        Assert.Equal("", menu.txt_cItemName.text);
        Assert.False(menu.handle_items[1].handle_select.activeSelf);
        Assert.False(menu.ItemHave(1));

        menu.handle_items[0].Click();
        // ItemClick(-1) clears the selection and restores the itemEmpty picture.
        menu.ItemClick(-1);
        Assert.False(menu.handle_items[0].handle_select.activeSelf);
        Assert.Equal("itemEmpty", menu.img_cItem.sprite.name);
        Assert.Equal("", menu.txt_cItemName.text);
        Assert.False(menu.ItemHave(0));
    }

    [Fact]
    public void Items_SecondClickOnItemWithQuizLoadsQuiz()
    {
        // With a quiz prefab set on the item's info, the second click loads the quiz instead of
        // opening the info panel.
        menu.itemInfos[2].prefab_quiz = new GameObject("quiz", true);
        Run(Cmd(C.ItemAdd, 2));
        menu.handle_items[0].Click();
        menu.handle_items[0].Click();
        Assert.Equal("quiz(Clone)", engine.QuizMgr.transform.GetChild(0).gameObject.name);
        Assert.False(menu.handle_itemInfo.activeSelf);
        Assert.Equal("", menu.txt_cItemName.text);
        Assert.False(menu.ItemHave(2));
    }

    [Fact]
    public void DocumentsAndImages_AddClickShowAfterChangeAndDelete()
    {
        Run(Cmd(C.DocumentAdd, 0), Cmd(C.ImageAdd, 1));
        // Document rows show the first 10 characters of the text, as the mission and English rows
        // below do too.
        Assert.Equal("旧报纸：镇上的钟楼在", menu.handle_documents[0].txt.text);
        Assert.Equal("photo1", menu.handle_images[0].img.sprite.name);
        Run(Cmd(C.DocumentAdd, 0));
        Assert.Equal("旧报纸：镇上的钟楼在", Last<Dlg_User_GetItem>(menu.transform).txt.text);

        menu.handle_documents[0].Click();
        // The panel switches within about a second: still empty at 0.9 s, with the full text and
        // the document picture at full alpha by 1.1 s.
        Step(0.9f);
        Assert.Equal("", menu.txt_documentInfo.text);
        Step(0.2f);
        Assert.Equal("旧报纸：镇上的钟楼在午夜停摆了。\n没有人知道原因。", menu.txt_documentInfo.text);
        Assert.Equal("document", menu.img_imageInfo.sprite.name);
        Assert.Equal(1f, menu.img_imageInfo.color.a);

        menu.handle_images[0].Click();
        Step(1.1f);
        Assert.Equal("photo1", menu.img_imageInfo.sprite.name);
        Assert.Equal("", menu.txt_documentInfo.text);

        GameObject image = menu.handle_images[0].gameObject;
        // Deleting the image on show empties the info picture; destroyed rows are checked after
        // one step.
        Run(Cmd(C.ImageDelete, 1), Cmd(C.DocumentDelete, 0));
        Step(0.05f);
        Assert.True(image == null);
        Assert.Equal(0, menu.images.childCount);
        Assert.Equal(1, menu.documents.childCount);
        Assert.Null(menu.img_imageInfo.sprite);
    }

    [Fact]
    public void Party_AddAndDeleteCopiesUnderParties()
    {
        Run(Cmd(C.PartyAdd, 1), Cmd(C.PartyAdd, 0));
        Assert.Equal("party1(Clone)", menu.parties.GetChild(0).gameObject.name);
        Assert.Equal("party0(Clone)", menu.parties.GetChild(1).gameObject.name);
        GameObject party1 = menu.parties.GetChild(0).gameObject;
        // Only party 1's copy goes, and party 0's copy moves up to index 0.
        Run(Cmd(C.PartyDelete, 1));
        Step(0.05f);
        Assert.True(party1 == null);
        Assert.Equal(1, menu.parties.childCount);
        Assert.Equal("party0(Clone)", menu.parties.GetChild(0).gameObject.name);
    }

    [Fact]
    public void Missions_StartClickAndEnd()
    {
        // Adds a row cut to 10 characters and a mission dialog with its start mark.
        Run(Cmd(C.MissionStart, 0));
        Assert.Equal("找到钟楼的钥匙。\n它", menu.handle_missions[0].txt.text);
        Dlg_User_Mission dlg = Last<Dlg_User_Mission>(menu.transform);
        Assert.Equal("找到钟楼的钥匙。\n它", dlg.txt.text);
        Assert.True(dlg.handle_missionStart.activeSelf);
        Assert.False(dlg.handle_missionEnd.activeSelf);

        menu.handle_missions[0].Click();
        Assert.Equal("找到钟楼的钥匙。\n它可能在旧书店里。", menu.txt_missionInfo.text);

        // Ending the mission on show raises an end-mark dialog and clears the info box; after a
        // step mission 1's row is at index 0.
        Run(Cmd(C.MissionStart, 1), Cmd(C.MissionEnd, 0));
        dlg = Last<Dlg_User_Mission>(menu.transform);
        Assert.True(dlg.handle_missionEnd.activeSelf);
        Assert.False(dlg.handle_missionStart.activeSelf);
        Assert.Equal("", menu.txt_missionInfo.text);
        Step(0.05f);
        Assert.Equal(1, menu.missions.childCount);
        menu.handle_missions[0].Click();
        Assert.Equal("把信交给邮差。", menu.txt_missionInfo.text);
    }

    [Fact]
    public void Music_CrossfadeTipMuteAndFadeOut()
    {
        // The tip and buffer_prevBgm change at once; the AudioSource gets the clip between 0.9 s
        // and 1.1 s.
        Run(Cmd(C.Bgm, 0));
        Assert.Equal(1, Count(engine.AVGMgr.transform, "BgmTip(Clone)"));
        BgmTip tip = Last<BgmTip>(engine.AVGMgr.transform);
        Assert.Equal("Morning Street", tip.txt_name.text);
        Assert.Equal("Example Band", tip.txt_artist.text);
        Assert.Equal("morning", menu.buffer_prevBgm.name);
        Step(0.9f);
        Assert.Null(engine.audio_bgm.clip);
        Step(0.2f);
        Assert.Equal("morning", engine.audio_bgm.clip.name);
        Assert.True(engine.audio_bgm.isPlaying);

        // Replaying the current track adds no second tip, and the first tip is gone within 2 s.
        Run(Cmd(C.Bgm, 0));
        Assert.Equal(1, Count(engine.AVGMgr.transform, "BgmTip(Clone)"));
        Step(2.0f);
        Assert.True(tip == null);

        // While an AIQSGEng_Mute object exists the music fades to no clip; it returns after that
        // object is destroyed.
        GameObject mute = new GameObject("mute");
        mute.AddComponent<AIQSGEng_Mute>();
        mute = Object.Instantiate(mute);
        Step(1.1f);
        Assert.Null(engine.audio_bgm.clip);
        Object.Destroy(mute);
        Step(1.1f);
        Assert.Equal("morning", engine.audio_bgm.clip.name);

        // Bgm -1 clears the buffered track at once and the clip after the fade.
        Run(Cmd(C.Bgm, -1));
        Assert.Null(menu.buffer_prevBgm);
        Step(1.1f);
        Assert.Null(engine.audio_bgm.clip);
    }

    [Fact]
    public void Music_VolSetMarksChangeForSaveCheck()
    {
        string file = dataPath + "/global.ais";
        AIQSGEng_MenuMgr.GlobalSaveData read = new AIQSGEng_MenuMgr.GlobalSaveData("", 0);
        // Moving the slider alone is not saved: after a second SaveCheck the file still holds
        // bgmVol 1.
        menu.SaveCheck();
        menu.slider_bgmVol.value = 0.3f;
        menu.SaveCheck();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), read);
        Assert.Equal(1f, read.bgmVol);
        // After VolSet the next SaveCheck writes the slider's 0.3.
        menu.VolSet();
        menu.SaveCheck();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), read);
        Assert.Equal(0.3f, read.bgmVol);
    }

    [Fact]
    public void Se_PlaysAtSeVolumeAndRemovesItselfWhenClipEnds()
    {
        menu.globalSaveData.seVol = 0.4f;
        GameObject e = EventPrefab(false, Cmd(C.Se, 0));
        // The clip goes into the prefab's res_snd before copying, so index 0 of the copy refers to
        // it.
        e.GetComponent<AIQSGEng_Event>().res_snd.Add(new AudioClip("bell", 0.5f));
        Object.Instantiate(e).GetComponent<AIQSGEng_Event>().Run();
        // The clip lasts 0.5 s: still playing at seVol 0.4 at 0.4 s, removed by 0.6 s.
        Se se = Last<Se>(engine.snds);
        Step(0.4f);
        Assert.True(se != null);
        Assert.Equal(0.4f, se.audioSource.volume);
        Assert.True(se.audioSource.isPlaying);
        Step(0.2f);
        Assert.True(se == null);
    }

    [Theory]
    [InlineData(true, 0.7f)]
    [InlineData(false, 0.4f)]
    public void Se_VoiceUsesVocalVolumeAndNoClipIsRemovedAtOnce(bool withClip, float volume)
    {
        menu.globalSaveData.seVol = 0.4f;
        menu.globalSaveData.vocalVol = 0.7f;
        Se se = Object.Instantiate(engine.prefab_se, engine.snds).GetComponent<Se>();
        // With the voice flag the effect plays at vocalVol 0.7; without a clip it is gone after
        // one step and its volume reads seVol 0.4.
        se.Set(engine, withClip, withClip ? new AudioClip("voice", 0.5f) : null);
        Step(0.05f);
        Assert.Equal(withClip, se != null);
        Assert.Equal(volume, se.audioSource.volume);
    }

    [Fact]
    public void ItemsAndDocuments_DeleteRenumbersLaterRowsAndClearsSelection()
    {
        // Item row 2 is selected before id 0 of each list is deleted.
        Run(Cmd(C.ItemAdd, 0), Cmd(C.ItemAdd, 1), Cmd(C.ItemAdd, 2), Cmd(C.DocumentAdd, 0), Cmd(C.DocumentAdd, 1), Cmd(C.DocumentAdd, 2));
        menu.handle_items[2].Click();
        Run(Cmd(C.ItemDelete, 0), Cmd(C.DocumentDelete, 0));
        Step(0.05f);
        // Later rows move up and take indexes 0 and 1, and the selection is dropped rather than
        // moved with its row.
        Assert.Equal(new[] { "旧怀表", "信封" }, new[] { menu.handle_items[0].txt.text, menu.handle_items[1].txt.text });
        Assert.Equal(new[] { 0, 1 }, new[] { menu.handle_items[0].index, menu.handle_items[1].index });
        Assert.Equal("", menu.txt_cItemName.text);
        Assert.False(menu.handle_items[1].handle_select.activeSelf);
        Assert.False(menu.ItemHave(2));
        menu.handle_items[1].Click();
        Assert.Equal("信封", menu.txt_cItemName.text);

        Assert.Equal("日记第一页：今天是来", menu.handle_documents[0].txt.text);
        Assert.Equal(1, menu.handle_documents[1].index);
        // Document row 1 now holds id 2, so its full text is shown.
        menu.handle_documents[1].Click();
        Step(1.1f);
        Assert.Equal("未寄出的信：如果你读到这封信，请去钟楼。", menu.txt_documentInfo.text);
    }

    [Fact]
    public void Menus_LocaleSetRedrawsRowsAndTextsInEnglish()
    {
        Run(Cmd(C.ItemAdd, 2), Cmd(C.ItemAdd, 0), Cmd(C.DocumentAdd, 0), Cmd(C.MissionStart, 0));
        menu.handle_items[0].Click();
        // LocaleSet(1) redraws the rows and the selected item's name with the same 10-character
        // cut; row 1 is item 0 because it was added second.
        menu.LocaleSet(1);
        Assert.Equal("Clock tower key", menu.handle_items[1].txt.text);
        Assert.Equal("Envelope", menu.txt_cItemName.text);
        Assert.Equal("Old newspa", menu.handle_documents[0].txt.text);
        Assert.Equal("Find the k", menu.handle_missions[0].txt.text);
        // Texts opened after the switch use the new locale too.
        menu.handle_missions[0].Click();
        Assert.Equal("Find the key to the clock tower.\nIt may be in the old bookshop.", menu.txt_missionInfo.text);
        menu.handle_documents[0].Click();
        Step(1.1f);
        Assert.Equal("Old newspaper: the town clock stopped at midnight.\nNobody knows why.", menu.txt_documentInfo.text);
    }
}
