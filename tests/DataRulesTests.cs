using System.Collections.Generic;
using Xunit;

/// <summary>The parsing and value rules the jobs rest on: string splits, curves, items by level, saved strings.</summary>
public class DataRulesTests
{
    [Fact]
    public void CsvSplitKeepsQuotedSeparatorsAndRangesAreInclusive()
    {
        Assert.Equal(new List<string> { "1", "a,b", "0#0,0#1", "" }, MyStrFunc.GetSplitStrByCSVFormat("1,\"a,b\",\"0#0,0#1\","));
        Assert.Empty(MyStrFunc.GetSplitStrByCSVFormat(""));
        Assert.Empty(MyStrFunc.GetSplitIntByChar(""));
        Assert.Equal(new List<string> { "a", "", "b" }, MyStrFunc.GetSplitStringByChar("a$$b", '$'));
        Assert.Equal(new List<int> { 21, 22, 23, 24, 30 }, MyStrFunc.GetSplitIntListByRangeFormat("21~24#30", '#', '~'));
        Assert.Equal(new List<List<int>> { new List<int> { 1, 2 }, new List<int> { 3 } }, MyStrFunc.Get2DSplitIntListBy2Char("1#2,3", ',', '#'));
    }

    [Fact]
    public void CurveCoefficientsGivePolynomialClampedToTheLastTwo()
    {
        Assert.Equal(150, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 0, 50, 0, 9999 }, 3));
        Assert.Equal(280, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 300, -2 }, 10));
        Assert.Equal(1, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 0, 0.2f, 1, 9999 }, 2));
    }

    [Fact]
    public void ItemValuesFollowTheMapDataByLevel()
    {
        GameData.Load();
        DataItem red = new DataItem(1, 3, 0, 1);
        Assert.Equal("红水晶", red.Name);
        Assert.Equal(MapDataLib.mdItemLib.GetExpNeedByLv(3), red.ExpMax);
        Assert.Equal(3, red.GetValueByAttribute(red.AttriTypeList[0])[0]);
        Assert.Equal(new List<int> { 0 }, red.GetValueByAttribute(AttributeType.trap));

        red.Upgrade(red.ExpMax + 1);
        Assert.Equal(4, red.lv);
        Assert.Equal(1, red.exp);
        red.Fade(2);
        Assert.Equal(3, red.lv);
        Assert.Equal(red.ExpMax - 1, red.exp);
        red.Fade(100000);
        Assert.Equal(0, red.lv);
    }

    [Fact]
    public void ItemAndBagStringsReadBackWhatTheyWrite()
    {
        GameData.Load();
        DataItem item = new DataItem(new DataItem("4#300#7#13#2.5"));
        Assert.Equal("4#300#7#13#2.5", item.DataStr);
        GameRun.WithCommaDecimals(() => Assert.Equal("4#300#7#13#2.5", new DataItem("4#300#7#13#2.5").DataStr));

        // the long form names the version that wrote it after its start version
        GameStatus.CurrentPlayMode = PlayMode.story;
        DataBag bag = new DataBag(), loadedBag = new DataBag();
        bag.AddNewItem(21, 5, 0);
        loadedBag.LoadSlotData(bag.DataStr);
        Assert.Equal(0, loadedBag.errorId);
        Assert.Equal("21#5#0#1#0", Assert.Single(loadedBag.item).DataStr);

        MapDataOfficialSlot slot = new MapDataOfficialSlot("3#40|1#5#1,21#2#0");
        Assert.Equal(7, slot.ItemLevelSum);
        MapDataOfficialSlot back = new MapDataOfficialSlot(slot.DataStr, false);
        Assert.Equal(slot.DataStr, back.DataStr);
        Assert.Equal(new List<int> { 1, 0 }, back.isImportant);
        Assert.Empty(new MapDataOfficialSlot("1#0|").itemId);
        Assert.True(new MapDataOfficialSlot("x").errorId > 0);

        DataBagLayout layout = new DataBagLayout { heroId = 2, lv = 5, money = 80, layoutVersion = 1 };
        layout.item.Add(new DataItem(21, 5, 0, 1));
        DataBagLayout loaded = new DataBagLayout(layout.DataStr);
        Assert.Equal(layout.DataStr, loaded.DataStr);
        Assert.False(loaded.CurrentLayoutIsCheated);
        loaded.item.Add(new DataItem(22, 6, 0, 2));
        Assert.True(loaded.CurrentLayoutIsCheated);
    }

    [Fact]
    public void TextFilesReadWithEitherLineEndingAndAnEmptyStoryFails()
    {
        GameData.Load();
        SentenceBank.LoadData("lf_test_1,甲乙\nlf_test_2,一,二\n");
        Assert.Equal("甲乙", SentenceBank.GetStr("lf_test_1"));
        Assert.Equal("一,二", SentenceBank.GetStr("lf_test_2"));
        MapStory.Load("");
        Assert.Equal(1, MapStory.errorId);
    }

    [Fact]
    public void StoryKnotsAreNumberedAcrossTimeLines()
    {
        GameData.Load();
        MapDataStoryKnotLib knots = new MapDataStoryKnotLib("<storyKnots><timeLine><officialSlot>1#0|</officialSlot><knotTitle>甲</knotTitle><endingType>0</endingType>"
            + "<officialSlot>2#0|1#1#1</officialSlot><knotTitle>乙</knotTitle><endingType>3</endingType></timeLine>"
            + "<timeLine><officialSlot>1#0|</officialSlot><knotTitle>丙</knotTitle><endingType>1</endingType></timeLine></storyKnots>");
        Assert.Equal(0, knots.errorId);
        Assert.Equal(new List<int> { 1, 2 }, knots.id[0]);
        Assert.Equal(3, knots.id[1][0]);
        Assert.Equal("乙", knots.title[0][1]);
        Assert.Equal(1, knots.officialSlot[0][1].itemId[0]);
        Assert.Equal(3, knots.knotList.Count);
        Assert.Equal(1, knots.knotList[2].endingType);
        Assert.True(new MapDataStoryKnotLib("<storyKnots><timeLine><officialSlot>x</officialSlot><knotTitle>甲</knotTitle><endingType>0</endingType></timeLine></storyKnots>").errorId > 0);
    }
}
