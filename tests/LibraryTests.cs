/*
 * Drives three helper libraries through their public calls and checks the results: a spreadsheet
 * reader fed a bundled workbook and a hand-built zip, a weighted drop table that picks prefabs to
 * clone, and a toggle group that keeps at most one toggle on. The workbook and drop tests read log
 * output, clone counts and cell values. The toggle tests click toggles, read back which are on or
 * interactable, and record the indexes the group's event reports. Fixed random seeds and wide
 * tolerance ranges keep the statistical checks repeatable.
 */
using System.Collections.Generic;
using System.Globalization;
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
        // Captures what the example component writes to the log during its first step, when it
        // reads the bundled workbook and prints each sheet row by row.
        string log = Output(() =>
        {
            new GameObject("Example").AddComponent<OddExcelExample>();
            Steps(1);
        });
        Assert.Contains("SHEET 1", log);
        Assert.Contains("Name , Count , Price , ", log);
        Assert.Contains("Pear , NONE , 2.25 , ", log);
        Assert.Contains("SHEET 2", log);
        // Sheet two holds a single total row, so this also checks that every sheet is read, not
        // just the first.
        Assert.Contains("Total , 42 , ", log);

        // Read the same on a machine whose numbers use a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        ExcelSheet sheet;
        // The culture is restored in finally so that a failed load cannot leave the decimal comma
        // in place for later tests.
        try { sheet = ExcelWorkbook.LoadFromPath(Path.Combine(Application.streamingAssetsPath, "OddExcelExample", "Test.xlsx")).workSheets[0]; }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(3, sheet.sizeX);
        Assert.Equal(3, sheet.sizeY);
        Assert.Equal(ExcelDataType.Text, sheet.GetDataFromCoordinate(0, 1).dataType);
        Assert.Equal("Apple", sheet.GetDataFromCoordinate(0, 1).GetString());
        // The cell reads 1.5 under de-DE, so the text "1.5" is parsed with a fixed decimal point
        // and not turned into 15 by the current culture.
        Assert.Equal(1.5, sheet.GetDataFromCoordinate(2, 1).GetDouble());
        // 1.5 gives 1, not 2, so GetInt drops the fraction rather than rounding it.
        Assert.Equal(1, sheet.GetDataFromCoordinate(2, 1).GetInt());
        // A blank cell has no data object at all, so callers must check for null before reading
        // it.
        Assert.Null(sheet.GetDataFromCoordinate(1, 2));
    }

    [Fact]
    public void BadSharedStringIndexRichTextAndUnheldCellTypes()
    {
        string path = Path.Combine(dataPath, "Broken.xlsx");
        Directory.CreateDirectory(dataPath);
        // Builds a minimal workbook by hand: a shared-string table with three items, one sheet
        // with awkward cells and one empty sheet.
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // An item of two formatted runs, and one with a phonetic reading, are one string each.
            Write(zip, "xl/sharedStrings.xml", "<sst uniqueCount=\"3\"><si><r><t>Ri</t></r><r><rPr><b/></rPr><t>ch</t></r></si>" +
                "<si><t>Kanji</t><rPh sb=\"0\" eb=\"5\"><t>kana</t></rPh></si><si><t>Last</t></si></sst>");
            // Coordinates are (column, row) from zero: A1 points at shared string 4, past the
            // three items 0 to 2, and B1 points at item 2, "Last".
            Write(zip, "xl/worksheets/sheet1.xml", "<worksheet><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>4</v></c><c r=\"B1\" t=\"s\"><v>2</v></c><c r=\"C1\"/></row>" +
                "<row r=\"2\"><c r=\"A2\" t=\"str\"><f>B2</f><v>x</v></c><c r=\"B2\"><v>3</v></c><c r=\"C2\" t=\"e\"><v>#N/A</v></c></row>" +
                "<row r=\"3\"><c r=\"A3\" t=\"s\"><v>0</v></c></row></sheetData></worksheet>");
            Write(zip, "xl/worksheets/sheet2.xml", "<worksheet><sheetData/></worksheet>");
        }
        ExcelWorkbook workbook = ExcelWorkbook.LoadFromPath(path);

        // The out-of-range index 4 leaves the cell present but with a null string instead of
        // throwing.
        Assert.Null(workbook.workSheets[0].GetDataFromCoordinate(0, 0).GetString());
        Assert.Equal("Last", workbook.workSheets[0].GetDataFromCoordinate(1, 0).GetString());
        // A3 points at item 0, whose two runs "Ri" and "ch" are joined into "Rich".
        Assert.Equal("Rich", workbook.workSheets[0].GetDataFromCoordinate(0, 2).GetString());
        // Formula text and error cells read as empty; the empty C1 and C2 widen nothing.
        Assert.Null(workbook.workSheets[0].GetDataFromCoordinate(0, 1));
        Assert.Equal(3, workbook.workSheets[0].GetDataFromCoordinate(1, 1).GetInt());
        // Only columns A and B hold values, because C1 is empty and C2 is an error.
        Assert.Equal(2, workbook.workSheets[0].sizeX);
        // A sheet with no rows loads and is flagged empty.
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

    /// <summary>
    /// Builds a table one entry at a time: each new entry is the last one, so GetCount() - 1 is its
    /// index.
    /// </summary>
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

    /// <summary>
    /// Counts the clones of a prefab in the scene by the "(Clone)" suffix Unity adds to
    /// instantiated names.
    /// </summary>
    private static int Clones(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");

    [Fact]
    public void J49_DrawWeightedRandomDrop()
    {
        // Two prefabs weighted 8 and 2, as a tree's fruit pool (a third entry is added, then removed again).
        GameObject common = Prefab<Transform>("Common").gameObject, rare = Prefab<Transform>("Rare").gameObject;
        DropTestComponent spawner = Make<DropTestComponent>();
        spawner.prefabsToSpawn = Table((common, 8f), (rare, 2f), (rare, 90f));
        spawner.prefabsToSpawn.RemoveEntry();
        spawner.gameObject.SetActive(true);
        // A fixed seed keeps the 300 draws the same on every run.
        Random.InitState(7);

        for (int i = 0; i < 300; i++)
            spawner.SpawnObject();
        Assert.Equal(300, Clones("Common") + Clones("Rare"));
        // With weights 8 and 2, Rare should take about 20 % of 300 draws, that is 60, so 30 to 110
        // leaves room for chance.
        Assert.InRange(Clones("Rare"), 30, 110);

        // A zero total gives each entry an even chance.
        spawner.prefabsToSpawn.SetProbabilityAtIndex(0, 0f);
        spawner.prefabsToSpawn.SetProbabilityAtIndex(1, 0f);
        int rares = Clones("Rare");
        for (int i = 0; i < 300; i++)
            spawner.SpawnObject();
        // With an even chance, about 150 of the next 300 clones should be Rare; only those new
        // ones are counted, by subtracting the earlier total.
        Assert.InRange(Clones("Rare") - rares, 110, 190);
    }

    [Fact]
    public void EmptyTablesAndEntryGaps()
    {
        GameObject light = new GameObject("Light");
        // An empty table returns null instead of throwing.
        Assert.Null(new RandomDropTable().GetRandomDrop());

        RandomDropTable withGap = Table((light, 1f), (null, 1f));
        // The null object in the second entry is left out of the drop list, while the entry itself
        // still counts until it is removed.
        Assert.Equal(new List<Object> { light }, withGap.GetDropObjects());
        withGap.RemoveEntry();
        Assert.Equal(1, withGap.GetCount());
    }

    private static OddToggleGroup ToggleGroup(bool allowAllOff, out Toggle[] toggles)
    {
        OddToggleGroup group = Make<OddToggleGroup>();
        // Three fresh toggles are put in the group's private list before the group is enabled, so
        // it sets them up when it starts.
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
        // The group has no listeners when it starts, so raised only records changes made by the
        // clicks below.
        toggles[0].OnPointerClick(null); // the toggle selected at start cannot be clicked off
        Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.isOn));

        toggles[2].OnPointerClick(null);
        // A second click on the toggle that is already on changes nothing, so raised gets no extra
        // entry.
        toggles[2].OnPointerClick(null);
        toggles[1].OnPointerClick(null);
        Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.isOn));
        // Only the toggle that is on is made non-interactable, so it can only be switched off by
        // choosing another toggle.
        Assert.Equal(new[] { true, false, true }, toggles.Select(t => t.interactable));

        group.SetActiveToggleIndex(0);
        Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.isOn));
        // Each real change is reported once: 2, then 1, then 0 from SetActiveToggleIndex.
        Assert.Equal(new List<int> { 2, 1, 0 }, raised);
        Assert.Equal(0, group.GetActiveToggleIndex());
        Assert.False(toggles[0].interactable);
    }

    [Fact]
    public void ToggleGroupAllOffRuleAndBadIndex()
    {
        OddToggleGroup group = ToggleGroup(true, out Toggle[] toggles);
        toggles[1].isOn = true;
        // When all toggles may be off, the one that is on stays interactable so the user can click
        // it off.
        Assert.True(toggles[0].interactable && toggles[1].interactable);

        toggles[1].isOn = false;
        Assert.DoesNotContain(toggles, t => t.isOn);

        string log = Output(() => group.SetActiveToggleIndex(3));
        Assert.Contains("Invalid Toggle Index", log);
        // Index 3 is out of range for three toggles, so the call only logs, and the index last
        // selected, 1, is still reported even though every toggle is now off.
        Assert.Equal(1, group.GetActiveToggleIndex());
    }
}
