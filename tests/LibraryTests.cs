using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using OddExcel;
using OddRandomDrop;
using OddUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : EngineTest
{
    [Fact]
    public void J48_ReadXlsxWorkbook()
    {
        string log = Output(() =>
        {
            new GameObject("Example").AddComponent<OddExcelExample>();
            Steps(1);
        });
        Assert.Contains("SHEET 1", log);
        Assert.Contains("Name , Count , Price , ", log);
        Assert.Contains("Pear , NONE , 2.25 , ", log);
        Assert.Contains("SHEET 2", log);
        Assert.Contains("Total , 42 , ", log);

        ExcelSheet sheet = ExcelWorkbook.LoadFromPath(Path.Combine(Application.streamingAssetsPath, "OddExcelExample", "Test.xlsx")).workSheets[0];
        Assert.Equal(3, sheet.sizeX);
        Assert.Equal(3, sheet.sizeY);
        Assert.Equal(ExcelDataType.Text, sheet.GetDataFromCoordinate(0, 1).dataType);
        Assert.Equal("Apple", sheet.GetDataFromCoordinate(0, 1).GetString());
        Assert.Equal(1.5, sheet.GetDataFromCoordinate(2, 1).GetDouble());
        Assert.Equal(1, sheet.GetDataFromCoordinate(2, 1).GetInt());
        Assert.Null(sheet.GetDataFromCoordinate(1, 2));
    }

    [Fact]
    public void SharedStringIndexPastTheEndGivesNull()
    {
        string path = Path.Combine(dataPath, "Broken.xlsx");
        Directory.CreateDirectory(dataPath);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            Write(zip, "xl/sharedStrings.xml", "<sst uniqueCount=\"1\"><si><t>Only</t></si></sst>");
            Write(zip, "xl/worksheets/sheet1.xml", "<worksheet><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>4</v></c><c r=\"C1\"/></row></sheetData></worksheet>");
            Write(zip, "xl/worksheets/sheet2.xml", "<worksheet><sheetData/></worksheet>");
        }
        ExcelWorkbook workbook = ExcelWorkbook.LoadFromPath(path);

        Assert.Null(workbook.workSheets[0].GetDataFromCoordinate(0, 0).GetString());
        Assert.Equal(1, workbook.workSheets[0].sizeX);
        Assert.True(workbook.workSheets[1].empty);
    }

    private static void Write(ZipArchive zip, string name, string text)
    {
        using (Stream stream = zip.CreateEntry(name).Open())
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    private static RandomDropTable Table(params (Object drop, float weight)[] entries)
    {
        RandomDropTable table = new RandomDropTable();
        foreach ((Object drop, float weight) in entries)
        {
            table.AddEntry();
            table.SetObjectAtIndex(table.GetCount() - 1, drop);
            table.SetProbabilityAtIndex(table.GetCount() - 1, weight);
        }
        return table;
    }

    [Fact]
    public void J49_DrawWeightedRandomDrop()
    {
        GameObject prefab = new GameObject("Prefab");
        DropTestComponent spawner = Make<DropTestComponent>();
        spawner.prefabsToSpawn = Table((prefab, 1f));
        spawner.gameObject.SetActive(true);
        Random.InitState(7);

        spawner.SpawnObject();

        Assert.Equal(2, Object.FindObjectsOfType<GameObject>().Count(o => o.name.StartsWith("Prefab")));
    }

    [Fact]
    public void DropWeightsZeroTotalAndEmptyTables()
    {
        GameObject heavy = new GameObject("Heavy"), light = new GameObject("Light");
        Random.InitState(11);

        RandomDropTable weighted = Table((light, 1f), (heavy, 9f));
        List<Object> draws = Enumerable.Range(0, 400).Select(i => weighted.GetRandomDrop()).ToList();
        Assert.True(draws.Count(d => d == heavy) > draws.Count(d => d == light) * 2);

        // A zero total gives every entry an even chance.
        RandomDropTable even = Table((light, 0f), (heavy, 0f));
        List<Object> evenDraws = Enumerable.Range(0, 400).Select(i => even.GetRandomDrop()).ToList();
        Assert.InRange(evenDraws.Count(d => d == heavy), 150, 250);

        Assert.Null(new RandomDropTable().GetRandomDrop());

        RandomDropTable withGap = Table((light, 1f), (null, 1f));
        Assert.Equal(new List<Object> { light }, withGap.GetDropObjects());
        withGap.RemoveEntry();
        Assert.Equal(1, withGap.GetCount());
    }

    private static OddToggleGroup ToggleGroup(bool allowAllOff, out Toggle[] toggles)
    {
        OddToggleGroup group = Make<OddToggleGroup>();
        toggles = Enumerable.Range(0, 3).Select(i => new GameObject("Toggle" + i).AddComponent<Toggle>()).ToArray();
        Set(group, "toggles", toggles);
        Set(group, "allowAllTogglesOff", allowAllOff);
        group.OnSelectedIndexChanged = new ToggleGroupEvent();
        group.gameObject.SetActive(true);
        return group;
    }

    [Fact]
    public void J50_KeepOneToggleOn()
    {
        OddToggleGroup group = ToggleGroup(false, out Toggle[] toggles);
        List<int> raised = new List<int>();
        group.OnSelectedIndexChanged.AddListener(raised.Add);
        Assert.True(toggles[0].isOn);

        toggles[2].isOn = true;
        group.SetActiveToggleIndex(2);

        Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
        Assert.Equal(new List<int> { 2 }, raised);
        Assert.Equal(2, group.GetActiveToggleIndex());
        Assert.False(toggles[2].interactable);
        Assert.True(toggles[0].interactable);
    }

    [Fact]
    public void ToggleGroupAllOffRuleAndBadIndex()
    {
        OddToggleGroup group = ToggleGroup(true, out Toggle[] toggles);
        toggles[1].isOn = true;
        Assert.True(toggles[1].interactable);

        toggles[1].isOn = false;
        Assert.DoesNotContain(toggles, t => t.isOn);

        string log = Output(() => group.SetActiveToggleIndex(3));
        Assert.Contains("Invalid Toggle Index", log);
        Assert.Equal(1, group.GetActiveToggleIndex());
    }
}
