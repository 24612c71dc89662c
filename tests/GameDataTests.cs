using System.Collections.Generic;
using System.Text;
using Xunit;

public class GameDataTests
{
    [Fact]
    public void ListWrittenAndReadBackKeepsEveryRecord()
    {
        List<GameData> list = new List<GameData>
        {
            new GameData("vol", "5", DataStorageType.Local, DataPrimaryStorage.Cloud),
            new GameData("lang", "2", DataStorageType.Both, DataPrimaryStorage.Local),
        };

        Assert.Equal("|vol_5_1_2|lang_2_3_1", GameData.ConvertDataListToString(list));
        List<GameData> read = GameData.ConvertToDataList(GameData.ConvertDataListToBytes(list));

        Assert.Equal(2, read.Count);
        Assert.Equal("vol", read[0].name);
        Assert.Equal(5, read[0].ReadIntData());
        Assert.Equal(DataStorageType.Local, read[0].storageType);
        Assert.Equal(DataPrimaryStorage.Cloud, read[0].primaryStorage);
        Assert.Equal(DataStorageType.Both, read[1].storageType);
        Assert.Equal(DataPrimaryStorage.Local, read[1].primaryStorage);
    }

    [Theory]
    [InlineData("|a__1_2")]       // an empty field leaves too few pieces
    [InlineData("|a_5_x_2")]      // storage type not a number
    [InlineData("|a_5_1_y")]      // primary storage not a number
    [InlineData("|a_5_0_2")]      // storage id 0 is unknown
    [InlineData("|a_5_1_3")]      // primary id 3 is unknown
    [InlineData("|a_5_1_2|b_1")]  // one bad record discards the whole list
    public void BadRecordRejectsTheList(string text)
    {
        Assert.Null(GameData.ConvertToDataList(Encoding.ASCII.GetBytes(text)));
    }

    [Fact]
    public void EmptyListWritesNothing()
    {
        Assert.Null(GameData.ConvertDataListToBytes(new List<GameData>()));
    }
}
