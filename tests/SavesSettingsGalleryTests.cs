/*
 * Checks save slots, the play clock, locale and volume settings, the global save file and the
 * gallery through the fixture's SaveMgr and MenuMgr. Tests act the way a player would: they run
 * events, call click methods, confirm the yes/no dialog that a click appends as the last child,
 * and step time. Slot files live under dataPath/dimensions and the global save at
 * dataPath/global.ais. Tests inspect those files directly, or call Start to see what a restart
 * reads back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using C = AIQSGEng_Event.Command;
using Id = AIQSGEng_Event.Args_Id;
using IV = AIQSGEng_Event.Args_IdAndValue;
using SA = AIQSGEng_Event.Args_Save;

public class SavesSettingsGalleryTests : EngineTest
{
    AIQSGEng_SaveMgr S => engine.SaveMgr;
    AIQSGEng_MenuMgr M => engine.MenuMgr;
    string Global => dataPath + "/global.ais";

    static void Run(params (C, object)[] c) => Object.Instantiate(EventPrefab(false, c)).GetComponent<AIQSGEng_Event>().Run();

    /// <summary>
    /// Takes the dialog as the component's last child, so it has to be read before anything else is
    /// added under that component.
    /// </summary>
    static Dlg_User_YesNo Dlg(Component c) => c.transform.GetChild(c.transform.childCount - 1).GetComponent<Dlg_User_YesNo>();

    /// <summary>
    /// Returns component T on child i of t. Used for save rows and gallery tiles.
    /// </summary>
    static T Tile<T>(Transform t, int i) where T : Component => t.GetChild(i).GetComponent<T>();

    /// <summary>
    /// Opens the new-slot input, names the slot and creates it. The file is written as the name
    /// plus .ais under dimensions.
    /// </summary>
    void New(string name)
    {
        S.ClickNew();
        S.itxt_saveName.text = name;
        S.New();
        Step(0.05f);
    }

    /// <summary>
    /// Runs a click that opens a confirmation dialog, confirms it at once, then steps so the result
    /// settles.
    /// </summary>
    void Yes(Component c, System.Action click)
    {
        click();
        Dlg(c).ClickYes();
        Step(0.05f);
    }

    [Fact]
    public void Saves_NewListsSlotAndSelectShowsHandlesPerArgs()
    {
        Run((C.SaveSlotsShow, new SA { save = true }));
        Assert.True(S.handle_new.activeSelf);
        Assert.True(S.ani_saves.GetBool("switch"));
        New("slot");
        Assert.True(File.Exists(dataPath + "/dimensions/slot.ais"));
        Save row = Tile<Save>(S.saves, 0);
        Assert.Equal(1, S.saves.childCount);
        Assert.Equal("slot.ais", row.txt_name.text);
        // The row's date text ends with the instance version, v1 here.
        Assert.EndsWith(" v1", row.txt_date.text);
        Assert.NotNull(row.img.sprite);
        row.Click();
        Assert.True(row.handle_select.activeSelf);
        // In save mode a selected row enables only the save handle. In load mode only the load
        // handle is enabled and the new-slot handle is hidden.
        Assert.Equal(new[] { true, false, false }, new[] { S.handle_save, S.handle_load, S.handle_delete }.Select(h => h.activeSelf));
        Run((C.SaveSlotsShow, new SA { load = true }));
        Step(0.05f);
        Assert.False(S.handle_new.activeSelf);
        Tile<Save>(S.saves, 0).Click();
        Assert.Equal(new[] { false, true, false }, new[] { S.handle_save, S.handle_load, S.handle_delete }.Select(h => h.activeSelf));
    }

    [Fact]
    public void Saves_LoadRestoresTheSavedRun()
    {
        // Builds a run with room 1, flag 4 at 6, one entry of each menu kind and bgm 1, then lets
        // 2.5 s of play time pass.
        Run((C.RoomChange, new AIQSGEng_Event.Args_RoomChange { id = 1 }), (C.FlagSet, new IV { id = 4, value = 6 }),
            (C.ItemAdd, new Id { id = 2 }), (C.DocumentAdd, new Id { id = 1 }),
            (C.ImageAdd, new Id { id = 1 }), (C.PartyAdd, new Id { id = 1 }),
            (C.MissionStart, new Id { id = 0 }), (C.Bgm, new Id { id = 1 }));
        Step(2.5f);
        Assert.Equal("00:00:02", S.txt_time.text);
        S.MenuSaveShow();
        New("run");
        // RoomInit and bgm 0 change the live state away from the saved one, so the load can be
        // seen restoring it.
        M.RoomInit();
        Run((C.Bgm, new Id { id = 0 }));
        Step(1.1f);
        Assert.Equal(0, S.saveData.flags[4]);
        Tile<Save>(S.saves, 0).Click();
        // Loading brings back the saved time, flags, menu rows, room id and bgm id, and leaves the
        // clock counting.
        Yes(S, S.ClickLoad);
        Assert.Equal("00:00:02", S.txt_time.text);
        Step(1.1f);
        Assert.Equal(6, S.saveData.flags[4]);
        Assert.Equal("信封", M.handle_items.Single().txt.text);
        Assert.Single(M.handle_documents);
        Assert.Equal("photo1", M.handle_images.Single().img.sprite.name);
        Assert.Equal("party1(Clone)", M.handle_parties.Single().name);
        Assert.Single(M.handle_missions);
        Assert.Equal(new[] { 1, 1 }, new[] { engine.RoomMgr.roomId, engine.RoomMgr.bgmId });
        Assert.Equal("tower", engine.audio_bgm.clip.name);
        Assert.True(S.is_countTime);
    }

    [Fact]
    public void Saves_OverwriteThenDeleteSlot()
    {
        S.MenuSaveShow();
        New("a");
        Run((C.FlagSet, new IV { id = 0, value = 5 }));
        Tile<Save>(S.saves, 0).Click();
        Yes(S, S.ClickSave);
        // The dialog just confirmed asks whether to overwrite. Loading after flag 0 was set to 9
        // therefore brings back the 5 that was written.
        Assert.Equal("覆盖这个存档吗？", Dlg(S).txt.text);
        Run((C.FlagSet, new IV { id = 0, value = 9 }));
        Tile<Save>(S.saves, 0).Click();
        Yes(S, S.ClickLoad);
        Assert.Equal(5, S.saveData.flags[0]);
        Tile<Save>(S.saves, 0).Click();
        Yes(S, S.ClickDelete);
        Assert.False(File.Exists(dataPath + "/dimensions/a.ais"));
        Assert.Equal(0, S.saves.childCount);
    }

    [Fact]
    public void PlayTime_CountsOutsideTitleAndGetTimeStopsIt()
    {
        // Console input rc 1 starts counting, and after 1.5 s the clock shows one whole second.
        scene.console.InputEnd("rc 1");
        Step(1.5f);
        Assert.Equal("00:00:01", S.txt_time.text);
        // A GetTime object stops the count and shows the saved time with total hours, so 1 day and
        // 2 hours reads 26:03:04. The stored time itself is unchanged.
        S.saveData.time = new System.TimeSpan(1, 2, 3, 4);
        GameObject prefab = new GameObject("time", true);
        AIQSGEng_GetTime getTime = prefab.AddComponent<AIQSGEng_GetTime>();
        getTime.txt = prefab.AddComponent<Text>();
        Text txt = Object.Instantiate(prefab).GetComponent<Text>();
        Step(2);
        Assert.False(S.is_countTime);
        Assert.Equal("26:03:04", txt.text);
        Assert.Equal(new System.TimeSpan(1, 2, 3, 4), S.saveData.time);
        // Console input rc 0 resets the clock display to zero.
        scene.console.InputEnd("rc 0");
        Assert.Equal("00:00:00", S.txt_time.text);
    }

    [Theory]
    [InlineData("other", 1)]
    [InlineData("example", 2)]
    public void Saves_LoadRefusesForeignSaveButSfrForcesIt(string instance, int version)
    {
        // The slot is written with an instance name or version that differs from the running one.
        // Loading it is refused in a dialog without a No button, flag 0 stays 0, and console sfr 0
        // loads it anyway, restoring 7.
        S.MenuSaveShow();
        S.saveData.saveInstance = instance;
        S.saveData.instanceVersion = version;
        S.saveData.flags[0] = 7;
        New("x");
        S.saveData.flags[0] = 0;
        Tile<Save>(S.saves, 0).Click();
        Yes(S, S.ClickLoad);
        Assert.Equal($"存档不匹配：\n实例 {instance}，版本 {version}。", Dlg(S).txt.text);
        Assert.False(Dlg(S).handle_no.activeSelf);
        Assert.Equal(0, S.saveData.flags[0]);
        scene.console.InputEnd("sfr 0");
        Assert.Equal(7, S.saveData.flags[0]);
    }

    [Fact]
    public void Saves_UnreadableSlotIsListedAsUnreadable()
    {
        // A slot file holding non-save text is still listed, with an unreadable marker, no
        // snapshot image and a read failure in the log.
        Directory.CreateDirectory(dataPath + "/dimensions");
        File.WriteAllText(dataPath + "/dimensions/bad.ais", "garbage");
        S.MenuSaveShow();
        Save row = Tile<Save>(S.saves, 0);
        Assert.EndsWith("无法识别！</color>", row.txt_date.text);
        Assert.Null(row.img.sprite);
        Assert.Contains("AIQSGEng_SaveMgr 读取存档快照，失败！如果你更新了版本，请删除对应存档。", log);
        File.Open(dataPath + "/dimensions/bad.ais", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); // not held open
    }

    [Fact]
    public void Settings_LocaleSetSwitchesMenuRowsAndTexts()
    {
        // Locale 1 rewrites the fixed menu texts and the rows already in the menu. Document and
        // mission rows show their first ten characters, while the item row here is shown whole.
        Run((C.ItemAdd, new Id { id = 0 }), (C.DocumentAdd, new Id { id = 0 }),
            (C.MissionStart, new Id { id = 0 }));
        M.LocaleSet(1);
        Step(0.05f);
        Assert.Equal(new[] { "Items", "Saves" }, new[] { M.txt[0].text, M.txt[7].text });
        Assert.Equal("Clock tower key", M.handle_items[0].txt.text);
        Assert.Equal("Old newspa", M.handle_documents[0].txt.text);
        Assert.Equal("Find the k", M.handle_missions[0].txt.text);
        Assert.Equal("Prologue", Tile<GalleryElement>(M.gallery_videos, 0).txt_name.text);
    }

    [Fact]
    public void GlobalSave_WrittenOnChangeOnlyAndReadBackOnStart()
    {
        // SaveCheck writes nothing while nothing has changed: after the file is deleted, a second
        // call leaves it absent.
        M.SaveCheck();
        File.Delete(Global);
        M.SaveCheck();
        Assert.False(File.Exists(Global));
        // Volume, locale and a console global-flag change mark the data as changed, so the next
        // SaveCheck writes the file again and a restart reads every value back.
        M.slider_bgmVol.value = 0.4f;
        M.slider_seVol.value = 0.3f;
        M.slider_vocalVol.value = 0.2f;
        M.VolSet();
        Assert.Equal(0.4f, engine.ani_bgm.GetFloat("vol"));
        M.LocaleSet(1);
        scene.console.InputEnd("gfs 2 9");
        File.Delete(Global);
        M.SaveCheck();
        Assert.True(File.Exists(Global));
        Start();
        Assert.Contains("AIQSGEng_MenuMgr 从外部读取全局存档，已完成。", log);
        Assert.Equal(1, M.globalSaveData.localeId);
        Assert.Equal("Items", M.txt[0].text);
        Assert.Equal(new[] { 0.4f, 0.3f, 0.2f }, new[] { M.slider_bgmVol.value, M.slider_seVol.value, M.slider_vocalVol.value });
        Assert.Equal(0.4f, engine.ani_bgm.GetFloat("vol"));
        Assert.Equal(9, M.globalSaveData.globalFlags[2]);
    }

    [Fact]
    public void GlobalSave_DeleteRemovesFileAndResetsData()
    {
        // The delete dialog follows locale 1. Confirming removes the file and resets the locale
        // and all 32 global flags, and the next start creates a fresh global save.
        M.LocaleSet(1);
        scene.console.InputEnd("gfs 1 5");
        Yes(M, M.GlobalDeleteClick);
        Assert.Equal("Delete the global save?", Dlg(M).txt.text);
        Assert.False(File.Exists(Global));
        Assert.Equal(0, M.globalSaveData.localeId);
        Assert.Equal(new byte[32], M.globalSaveData.globalFlags);
        Start();
        Assert.Contains("AIQSGEng_MenuMgr 新建全局存档，已完成。", log);
    }

    // A foreign instance's values must not be copied (mend 7).
    [Theory]
    [InlineData("other", 1, "实例名不匹配，该存档的实例名为other。")]
    [InlineData("example", 33, "失败！如果你更新了版本")]
    [InlineData(null, 0, "失败！如果你更新了版本")]
    public void Settings_BadGlobalSaveFallsBackToDefaults(string instance, int flags, string error)
    {
        // Writes either a foreign instance name, 33 flags instead of 32, or non-JSON text. In each
        // case a read failure must be logged and locale 0, volumes of 1 and zeroed flags must be
        // kept.
        File.WriteAllText(Global, instance == null ? "not json" : "{\"globalSaveInstance\":\"" + instance +
            "\",\"localeId\":1,\"bgmVol\":0.3,\"seVol\":0.3,\"vocalVol\":0.3,\"globalFlags\":[" + string.Join(",", Enumerable.Repeat(5, flags)) + "]}");
        Start();
        Assert.Contains(log, l => l.StartsWith("AIQSGEng_MenuMgr 从外部读取全局存档，失败！") && l.Contains(error));
        Assert.Equal(0, M.globalSaveData.localeId);
        Assert.Equal("道具", M.txt[0].text);
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { M.slider_bgmVol.value, M.slider_seVol.value, M.slider_vocalVol.value });
        Assert.Equal(new byte[32], M.globalSaveData.globalFlags);
    }

    [Fact]
    public void Gallery_TilesShowAndButtonAppearsWithGlobalFlag0()
    {
        Run((C.GalleryShow, null));
        Assert.True(M.ani_gallery.GetBool("switch"));
        // Gallery tile 1 carries a name, an artist and an image, and only two bgm tiles exist.
        GalleryElement bgm = Tile<GalleryElement>(M.gallery_bgms, 1);
        Assert.Equal(new[] { "Clock Tower", "Example Band", "tower" }, new[] { bgm.txt_name.text, bgm.txt_artist.text, bgm.img.sprite.name });
        Assert.Equal(2, M.gallery_bgms.childCount);
        Assert.Equal(new[] { "cg0", "cg1" }, new[] { 0, 1 }.Select(i => Tile<GalleryElement>(M.gallery_images, i).img.sprite.name));
        Assert.Equal("序章", Tile<GalleryElement>(M.gallery_videos, 0).txt_name.text);
        // The gallery button's handle shows only after console input gfs 0 1 sets global flag 0.
        Assert.False(M.trigger_gallery.handle.activeSelf);
        scene.console.InputEnd("gfs 0 1");
        Assert.True(M.trigger_gallery.handle.activeSelf);
    }

    [Fact]
    public void Gallery_ClicksPlayShowAndRestore()
    {
        // Bgm 0 plays first. Clicking bgm tile 1 still has the old track at 0.5 s and the new one
        // by 1.1 s, and it shows the track's image.
        Run((C.Bgm, new Id { id = 0 }));
        Step(1.1f);
        Tile<GalleryElement>(M.gallery_bgms, 1).Click();
        Step(0.5f);
        Assert.Equal("morning", engine.audio_bgm.clip.name);
        Step(0.6f);
        Assert.Equal("tower", engine.audio_bgm.clip.name);
        Assert.True(M.handle_gallery_bgmImage.activeSelf);
        Assert.Equal("tower", M.img_gallery_bgmImage.sprite.name);
        Tile<GalleryElement>(M.gallery_images, 1).Click();
        Assert.True(M.handle_gallery_image.activeSelf);
        Assert.Equal("cg1", M.img_gallery_image.sprite.name);
        // Releasing the gallery bgm returns to the track that played before.
        M.Gallery_BgmRelease();
        Step(1.1f);
        Assert.Equal("morning", engine.audio_bgm.clip.name);
        // A video tile spawns its prefab as the menu's last child and switches the bgm.
        Tile<GalleryElement>(M.gallery_videos, 0).Click();
        Step(1.1f);
        Assert.Equal("prologue(Clone)", M.transform.GetChild(M.transform.childCount - 1).gameObject.name);
        Assert.Equal("tower", engine.audio_bgm.clip.name);
        // ImagesWindow starts the window value at 0, and it reaches 0.5 by 1.1 s.
        M.Gallery_ImagesWindow();
        Assert.Equal(0f, M.ani_gallery.GetFloat("window"));
        Step(1.1f);
        Assert.Equal(0.5f, M.ani_gallery.GetFloat("window"));
    }
}
