/*
 * Static helpers that serialize objects with `BinaryFormatter` to a file or byte array, and with
 * `XmlSerializer` to and from a string. The binary methods log `SerializationException`, rethrow
 * it and close their stream in `finally`. The XML methods log any exception and return null or
 * `default(T)`. XML text is carried in strings holding one char per byte, produced and read by the
 * two byte helpers at the end.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Serializer : MonoBehaviour
{
    /// <summary>
    /// `FileMode.Create` overwrites an existing file. The stream is opened outside `try`, so open
    /// errors propagate without the log.
    /// </summary>
    public static void SerializeObjectAsBinaryFileStream(string path, object obj)
    {
        FileStream s = new FileStream(path, FileMode.Create);
        BinaryFormatter f = new BinaryFormatter();

        try
        {
            f.Serialize(s, obj);
        }
        catch (SerializationException e)
        {
            StaticDbg.__LOG("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            s.Close();
        }
    }

    /// <summary>
    /// `FileMode.Open` needs an existing file. A failed cast to `T` is not a
    /// `SerializationException`, so it propagates unlogged, though the stream still closes.
    /// </summary>
    public static T DeserializeObjectFromBinaryFileStream<T>(string path)
    {
        T o;
        FileStream s = new FileStream(path, FileMode.Open);

        try
        {
            BinaryFormatter f = new BinaryFormatter();
            o = (T)f.Deserialize(s);
        }
        catch (SerializationException e)
        {
            StaticDbg.__LOG("Failed to deserialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            s.Close();
        }

        return o;
    }

    /// <summary>
    /// `bytes` is assigned only after serialization succeeds.
    /// </summary>
    public static void SerializeObjectAsMemoryStream(ref byte[] bytes, object obj)
    {
        MemoryStream s = new MemoryStream();
        BinaryFormatter f = new BinaryFormatter();

        try
        {
            f.Serialize(s, obj);
            bytes = s.ToArray();
        }
        catch (SerializationException e)
        {
            StaticDbg.__LOG("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            s.Close();
        }
    }

    public static T DeserializeObjectFromMemoryStream<T>(byte[] bytes)
    {
        T o;
        MemoryStream s = new MemoryStream(bytes);
        
        try
        {
            BinaryFormatter f = new BinaryFormatter();
            o = (T)f.Deserialize(s);
        }
        catch (SerializationException e)
        {
            StaticDbg.__LOG("Failed to deserialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            s.Close();
        }

        return o;
    }

    /// <summary>
    /// With ISO-8859-1, each byte becomes one char in `ByteArrayToString`, so `StringToByteArray`
    /// restores the same bytes. A null `obj` throws inside `try`, so the method logs and returns
    /// null.
    /// </summary>
    public static String SerializeObjectAsXML(object obj)
    {

        try
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer xs = new XmlSerializer(obj.GetType());
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.GetEncoding("ISO-8859-1"));
            xs.Serialize(xmlTextWriter, obj);
            memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
            return ByteArrayToString(memoryStream.ToArray());
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }

    }

    /// <summary>
    /// With DTDs prohibited and no resolver, a document containing a DTD throws, is logged and
    /// yields `default(T)`.
    /// </summary>
    public static T DeserializeObjectFromXML<T>(String xml)
    {

        try
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream(StringToByteArray(xml));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return (T)xs.Deserialize(XmlReader.Create(memoryStream, settings));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return default(T);
        }
    }

    /// <summary>
    /// The cast keeps only the low 8 bits of each char. For example, U+0100 becomes byte 0x00.
    /// </summary>
    public static byte[] StringToByteArray(string s)
    {
        byte[] b = new byte[s.Length];
        for (int i = 0; i < s.Length; i++)
        {
            b[i] = (byte)s[i];
        }
        return b;
    }

    public static string ByteArrayToString(byte[] b)
    {
        string s = string.Empty;
        for (int i = 0; i < b.Length; i++)
        {
            s += (char)b[i];
        }
        return s;
    }

}
