using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace OddExcel
{
    /// <summary>
    /// One worksheet as a grid of cells, read from the sheet's XML. Cell references such as B3 place
    /// each cell; a cell without a value is left out and reads back as null.
    /// </summary>
    public class ExcelSheet
    {
        private ExcelData[,] cells;

        public int sizeX { get; private set; }
        public int sizeY { get; private set; }
        public bool empty { get { return sizeX == 0 || sizeY == 0; } }

        private ExcelSheet()
        { }

        public static ExcelSheet CreateFromXML(ExcelWorkbook workbook, string sheetXml)
        {
            ExcelSheet newSheet = new ExcelSheet();
            List<KeyValuePair<int[], ExcelData>> found = new List<KeyValuePair<int[], ExcelData>>();
            using (XmlReader reader = XmlReader.Create(new StringReader(sheetXml)))
            {
                while (reader.ReadToFollowing("c"))
                {
                    string reference = reader.GetAttribute("r");
                    // t="s" marks a shared string index and no t, "n" or "b" a number; a cell of any other type
                    // (formula text, error, date, inline string) holds what an ExcelData cannot, so it is left out.
                    string cellType = reader.GetAttribute("t");
                    ExcelDataType type = cellType == "s" ? ExcelDataType.Text : ExcelDataType.Number;
                    if (reader.IsEmptyElement || (cellType != null && cellType != "s" && cellType != "n" && cellType != "b"))
                        continue;
                    using (XmlReader cell = reader.ReadSubtree())
                    {
                        if (!cell.ReadToFollowing("v"))
                            continue;
                        int[] coordinate = ReferenceToCoordinate(reference);
                        found.Add(new KeyValuePair<int[], ExcelData>(coordinate, new ExcelData(workbook, type, cell.ReadElementContentAsString())));
                        newSheet.sizeX = System.Math.Max(newSheet.sizeX, coordinate[0] + 1);
                        newSheet.sizeY = System.Math.Max(newSheet.sizeY, coordinate[1] + 1);
                    }
                }
            }

            newSheet.cells = new ExcelData[newSheet.sizeX, newSheet.sizeY];
            foreach (KeyValuePair<int[], ExcelData> cell in found)
                newSheet.cells[cell.Key[0], cell.Key[1]] = cell.Value;
            return newSheet;
        }

        public ExcelData GetDataFromCoordinate(int column, int row)
        {
            return cells[column, row];
        }

        // "B3" gives column 1, row 2 (both zero based).
        private static int[] ReferenceToCoordinate(string reference)
        {
            int column = 0;
            int i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
                column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            return new int[] { column - 1, int.Parse(reference.Substring(i)) - 1 };
        }
    }
}
