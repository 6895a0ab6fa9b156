using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Static class converting between raw bytes and specific data types
/// </summary>
public static class SaveDataConverter
{
    // Int conversion
    public static byte[] IntToBytes(int value)
    {
        return BitConverter.GetBytes(value);
    } 
    
    // double conversion
    public static byte[] DoubleToBytes(double value)
    {
        return BitConverter.GetBytes(value);
    }

    // String Conversion
    public static byte[] StringToBytes(string value)
    {
        return System.Text.Encoding.UTF8.GetBytes(value);
    }

    // int[] Conversions
    public static byte[] IntArrayToBytes(int[] value)
    {
        // Fixed 4 bytes per element, no length prefix; e.g. {1, 2} gives 8 bytes.
        int[] values = value;
        int intSize = sizeof(int);
        byte[] data = new byte[values.Length * intSize];
        for(int i = 0; i < values.Length; i ++)
        {
            byte[] bytes = BitConverter.GetBytes(values[i]);
            for(int j = 0; j < intSize; j++)
            {
                data[(i * intSize) + j] = bytes[j];
            }
        }
        return data;
    }

    // double[] Conversions
    public static byte[] DoubleArrayToBytes(double[] value)
    {
        double[] values = value;
        int doubleSize = sizeof(double);
        byte[] data = new byte[values.Length * doubleSize];
        for(int i = 0; i < values.Length; i ++)
        {
            byte[] bytes = BitConverter.GetBytes(values[i]);
            for(int j = 0; j < doubleSize; j++)
            {
                data[(i * doubleSize) + j] = bytes[j];
            }
        }
        return data;
    }

    // string[] Conversions
    public static byte[] StringArrayToBytes(string[] value)
    {
        // Each string is written as a one-byte length followed by its bytes; e.g. {"ab","c"} gives
        // 2,a,b,1,c.
        string[] values = value;
        List<byte> bytesList = new List<byte>();
        for(int i = 0; i < values.Length; i ++)
        {
            // Encoded as UTF-8, as it is decoded.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(values[i]);
            // The length must fit its one byte, so a longer string is logged and only its first
            // 255 bytes are written; the stream still lines up on read.
            int length = Math.Min(bytes.Length, 255);
            bytesList.Add((byte)length);
            if(bytes.Length > 255)
            {
                Debug.LogError("String is too Long to Save!!!");
                Debug.Log(values[i]);
            }
            for(int j = 0; j < length; j++)
            {
                bytesList.Add(bytes[j]);
            }
        }
        return bytesList.ToArray();
    }

    /// <summary>Parses a byte array to return an integer</summary>
    public static int IntFromBytes(byte[] data)
    {
        int returnVal = BitConverter.ToInt32(data, 0);
        return returnVal;
    }

    /// <summary>Parses a byte array to return a double</summary>
    public static double DoubleFromBytes(byte[] data)
    {
        double returnVal = BitConverter.ToDouble(data, 0);
        return returnVal;
    }

    /// <summary>Parses a byte array to return a string</summary>
    public static string StringFromBytes(byte[] data)
    {
        string returnVal = System.Text.Encoding.UTF8.GetString(data);
        return returnVal;
    }

    /// <summary>Parses a byte array to return an int array </summary>
    public static int[] IntArrayFromBytes(byte[] data)
    {
        int intSize = sizeof(int);
        // Integer division drops trailing bytes that do not fill a whole int.
        int[] returnVal = new int[data.Length / intSize];

        for(int i = 0; i < returnVal.Length; i++)
        {
            returnVal[i] = BitConverter.ToInt32(data, i * intSize);
        }

        return returnVal;
    }

    /// <summary>Parses a byte array to return an double array </summary>
    public static double[] DoubleArrayFromBytes(byte[] data)
    {
        int doubleSize = sizeof(double);
        double[] returnVal = new double[data.Length / doubleSize];

        for(int i = 0; i < returnVal.Length; i++)
        {
            returnVal[i] = BitConverter.ToDouble(data, i * doubleSize);
        }

        return returnVal;
    }

    /// <summary>Parses a byte array to return an string array </summary>
    public static string[] StringArrayFromBytes(byte[] data)
    {
        List<string> strings = new List<string>();
        int index = 0;
        // Walks the length-prefixed records; a length that runs past the end makes GetString
        // throw.
        while(index < data.Length)
        {
            int stringLength = data[index];
            strings.Add(System.Text.Encoding.UTF8.GetString(data, index + 1, stringLength));
            index += stringLength + 1;
        }
        return strings.ToArray();
    }
}
