/*
 * On Start, loads Test.xlsx from the OddExcelExample folder in StreamingAssets and logs every
 * sheet's number, then each row of a non-empty sheet as one line of cell text.
 */
using UnityEngine;
using System.IO;
using OddExcel;

public class OddExcelExample : MonoBehaviour
{
    private string fileName = "Test.xlsx";

	void Start ()
    {
        // Yields StreamingAssets/OddExcelExample/Test.xlsx.
        string path = Path.Combine(Path.Combine(Application.streamingAssetsPath,"OddExcelExample"), fileName);
		ExcelWorkbook workbook = ExcelWorkbook.LoadFromPath(path);

        //Get every sheet in the excel file
        for(int sheet = 0; sheet < workbook.workSheets.Length; sheet++)
        {
            Debug.Log("SHEET " + (sheet + 1));
            //Check to make sure the worksheet isn't empty
            if (!workbook.workSheets[sheet].empty)
            {
                //Get every row in the sheet
                for (int row = 0; row < workbook.workSheets[sheet].sizeY; row++)
                {
                    //Create a string that contains the entire row
                    string line = string.Empty;
                    for (int column = 0; column < workbook.workSheets[sheet].sizeX; column++)
                    {
                        // Column is passed first, then row.
                        ExcelData newData = workbook.workSheets[sheet].GetDataFromCoordinate(column, row);
                        // A null cell is written as NONE, so each line holds sizeX entries.
                        if (newData != null)
                            line += newData.GetString();
                        else line += "NONE";

                        // The separator follows every cell, the last one too, so each line ends in
                        // " , ".
                        line += " , ";
                    }
                    //Show the result in the console
                    Debug.Log(line);
                }
            }
        }
    }

    private delegate void ProgressDelegate(string sMessage);

    /// <summary>
    /// Unlike Start, looks for the file directly in StreamingAssets, without the subfolder, and
    /// prints every archive entry's name and UTF-8 text.
    /// </summary>
    private void DebugXML()
    {
        string path = Path.Combine(Application.streamingAssetsPath, fileName);
        using (Internals.Unzip unzip = new Internals.Unzip(path))
        {
            foreach (string _fileName in unzip.FileNames)
            {
                Debug.Log(_fileName);
                using (MemoryStream stream = new MemoryStream())
                {
                    unzip.Extract(_fileName, stream);
                    print(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                }
            }
        }
    }
}
