/*
 * A first start over an empty data folder logs both setup messages in order, writes global.ais and
 * opens room 0 on the title prefab, with the menu and clock texts at their start values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EngineStartTests : EngineTest
{
    [Fact]
    public void EngineStart_CreatesGlobalSaveAndShowsTitleRoom()
    {
        Assert.Equal(new[] { "AIQSGEng_MenuMgr 新建全局存档，已完成。", "AIQSGEng 完成初始化。" }, log);
        Assert.True(File.Exists(dataPath + "/global.ais"));
        Assert.Equal(0, engine.RoomMgr.roomId);
        Assert.Equal("title(Clone)", engine.RoomMgr.transform.GetChild(0).gameObject.name);
        Assert.Equal("道具", engine.MenuMgr.txt[0].text);
        Assert.Equal("00:00:00", engine.SaveMgr.txt_time.text);
    }
}
