using System;
using UnityEngine;

namespace OddExcel
{
    /// <summary>
    /// One cell value. Text cells store an int index into the workbook's shared string table, and
    /// Number cells store the double itself.
    /// </summary>
    public class ExcelData
    {
        private ExcelWorkbook m_Workbook;
        public ExcelDataType dataType { get; private set; }
        private byte[] data;

        internal ExcelData(ExcelWorkbook ownedWorkbook, ExcelDataType _dataType, string _data)
        {
            m_Workbook = ownedWorkbook;
            dataType = _dataType;

            // Text input must parse as an int, the shared string index, and anything else must
            // parse as a double in the file's invariant form, whatever the machine's culture.
            // int.Parse and double.Parse throw on other input.
            if (dataType == ExcelDataType.Text)
                data = BitConverter.GetBytes(int.Parse(_data));
            else data = BitConverter.GetBytes(double.Parse(_data, System.Globalization.CultureInfo.InvariantCulture));
        }

        public string GetString()
        {
            if (dataType == ExcelDataType.Number)
                return DataToNumber().ToString();

            return DataToString();
        }

        public double GetDouble()
        {
            if (dataType == ExcelDataType.Text)
                Debug.LogWarning("You are returning a Number for a text data type, this may lead to unexpected results");
            return DataToNumber();
        }

        public int GetInt()
        {
            if (dataType == ExcelDataType.Text)
                Debug.LogWarning("You are returning a Number for a text data type, this may lead to unexpected results");
            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)DataToNumber();
        }

        private string DataToString()
        {
            return m_Workbook.GetSharedString(BitConverter.ToInt32(data,0));
        }

        private double DataToNumber()
        {
            return BitConverter.ToDouble(data,0);
        }
    }
}
