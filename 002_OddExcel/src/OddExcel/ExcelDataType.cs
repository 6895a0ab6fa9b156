namespace OddExcel
{
    /// <summary>
    /// How an ExcelData cell stores its value: Text holds a shared string index, Number a double.
    /// </summary>
    public enum ExcelDataType
    {
        Text,
        Number
    }
}
