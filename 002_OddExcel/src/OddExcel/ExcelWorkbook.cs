/*
 * Reads an .xlsx file, which is a zip archive, into memory. LoadFromPath walks the archive entries
 * once. An entry whose name contains the shared-strings path fills the string table, and each
 * entry under the worksheets folder, relationship files excluded, becomes a sheet that holds a
 * reference back to this workbook. Text cells store an index into the string table and turn it
 * into text through GetSharedString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

namespace OddExcel
{
    public class ExcelWorkbook
    {
        public ExcelSheet[] workSheets { get; private set; }
        private string[] sharedStrings;

        /// <summary>
        /// Private, so instances come only from LoadFromPath.
        /// </summary>
        private ExcelWorkbook()
        { }

        public static ExcelWorkbook LoadFromPath(string path)
        {
            ExcelWorkbook newWorkbook = new ExcelWorkbook();
            List<ExcelSheet> tWorksheets = new List<ExcelSheet>();
            using (Internals.Unzip unzip = new Internals.Unzip(path))
            {
                // Both checks run for each entry, and names are matched by substring, so any path
                // containing these fragments qualifies.
                foreach (string _fileName in unzip.FileNames)
                {
                    //Create string table
                    if (_fileName.Contains("xl/sharedStrings"))
                    {
                        // Each entry is extracted whole into memory and decoded as UTF-8 before
                        // XML parsing.
                        using (MemoryStream stream = new MemoryStream())
                        {
                            unzip.Extract(_fileName, stream);
                            byte[] dataBytes = stream.ToArray();
                            string data = Encoding.UTF8.GetString(dataBytes);
                            newWorkbook.ReadSharedStringsXML(data);
                        }
                    }
                    //Create sheets
                    if (_fileName.Contains("xl/worksheets/") && !_fileName.Contains("xl/worksheets/_rels/"))
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            unzip.Extract(_fileName, stream);
                            byte[] dataBytes = stream.ToArray();
                            string data = Encoding.UTF8.GetString(dataBytes);
                            // The sheet receives the workbook so its text cells can resolve
                            // shared-string indices.
                            tWorksheets.Add(ExcelSheet.CreateFromXML(newWorkbook, data));
                        }
                    }
                }
            }

            // Sheets keep the order in which the archive lists their entries.
            newWorkbook.workSheets = tWorksheets.ToArray();

            return newWorkbook;
        }

        /// <summary>
        /// Logs the name and full UTF-8 text of every entry in the archive.
        /// </summary>
        private static void DebugXML(string path)
        {
            using (Internals.Unzip unzip = new Internals.Unzip(path))
            {
                foreach (string _fileName in unzip.FileNames)
                {
                    Debug.Log(_fileName);
                    using (MemoryStream stream = new MemoryStream())
                    {
                        unzip.Extract(_fileName, stream);
                        byte[] dataBytes = stream.ToArray();
                        string data = Encoding.UTF8.GetString(dataBytes);
                        Debug.Log(data);
                    }
                }
            }
        }

        /// <summary>
        /// The uniqueCount attribute sizes the table, and the i-th &lt;si&gt; item in document
        /// order becomes entry i: the text of its runs in turn, phonetic runs (&lt;rPh&gt;) left
        /// out. A count of 0 leaves sharedStrings null. A missing attribute makes int.Parse throw.
        /// </summary>
        private void ReadSharedStringsXML(string text)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(text)))
            {
                reader.ReadToFollowing("sst");
                int unique = int.Parse(reader.GetAttribute("uniqueCount"));
                
                if (unique > 0)
                {
                    sharedStrings = new string[unique];
                    for(int i = 0; i < unique; i++)
                    {
                        // If fewer <si> items exist than uniqueCount, the remaining entries stay
                        // null.
                        if (reader.ReadToFollowing("si"))
                        {
                            // ReadSubtree limits reading to this si element; disposing it leaves
                            // the outer reader on the element's end tag, ready for the next
                            // ReadToFollowing.
                            using (XmlReader item = reader.ReadSubtree())
                            {
                                StringBuilder itemText = new StringBuilder();
                                item.Read();
                                // Skip and ReadElementContentAsString both move past the element
                                // they handle, so only other nodes need the plain Read. For
                                // <si><r><t>Ab</t></r><r><t>c</t></r></si> the entry becomes Abc.
                                while (!item.EOF)
                                {
                                    if (item.NodeType == XmlNodeType.Element && item.LocalName == "rPh")
                                        item.Skip();
                                    else if (item.NodeType == XmlNodeType.Element && item.LocalName == "t")
                                        itemText.Append(item.ReadElementContentAsString());
                                    else
                                        item.Read();
                                }
                                sharedStrings[i] = itemText.ToString();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// An index at or past the table length logs a message and returns null; with 3 entries,
        /// index 2 gives the third string and index 3 gives null.
        /// </summary>
        internal string GetSharedString(int index)
        {
            if(index < sharedStrings.Length)
            {
                return sharedStrings[index];
            }

            Debug.Log("Not a valid String Entry");

            return null;
        }
    }
}
