/*
 * Serializes Persistable objects into an ASCII XML string and stores it in DataManager under a
 * key. The static Write creates a Persister, opens the document, lets each object write itself
 * through the Write* methods, then closes the document and passes the text to DataManager. Any
 * exception is logged and reported as false. Write* calls must fall between StartSerialization and
 * EndSerialization. Their order and names form the layout that Unpersister reads back in the same
 * sequence: objects are wrapped by WriteStartObject and WriteEndObject, scalars become elements
 * holding text, and arrays become an element with a length attribute around children named name_0,
 * name_1 and so on.
 */
using System;
using System.Xml;

public class Persister {
    /// <summary>
    /// Empty strings are written as "-" so that every value element has a text node;
    /// Unpersister.ReadValue looks for the next text node and maps "-" back to empty. As a result,
    /// a real "-" value also reads back as empty.
    /// </summary>
    private const string Empty = "-";
    /// <summary>
    /// Created by StartSerialization and used by every Write* call; it is null before that.
    /// </summary>
    private XmlTextWriter xtw;

    public static bool Write(Persistable persistable, string key) {
        return Write(new Persistable[] { persistable }, key);
    }

    public static bool Write(Persistable[] persistables, string key) {
        bool success = true;
        try {
            Persister p = new Persister();
            p.StartSerialization();
            foreach (Persistable persistable in persistables) {
                persistable.Persist(p);
            }
            // SetData runs inside the try, so a storage failure also makes Write return false.
            DataManager.instance.SetData(key, p.EndSerialization());
        } catch (Exception e) {
            success = false;
            UnityEngine.Debug.LogError("storage key persistence failure: " + key + " / " + e.ToString());
        }

        return success;
    }

    public void StartSerialization() {
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        xtw = new XmlTextWriter(ms, System.Text.Encoding.ASCII);

        // No indentation is written, so the stored text holds only elements, attributes and
        // values.
        xtw.Formatting = Formatting.None;
        xtw.Namespaces = false;

        xtw.WriteStartDocument();
    }

    public void WriteStartObject(string id, Type type) {
        xtw.WriteStartElement(type.Name);
        // The id is the element's first attribute, which Unpersister.ReadStartObject reads by
        // index 0.
        xtw.WriteAttributeString("id", id);
    }

    public void WriteValue(string name, string value) {
        if (value.Length == 0) {
            value = Empty;
        }
        xtw.WriteStartElement(name);
        xtw.WriteString(value);
        xtw.WriteEndElement();
    }

    /// <summary>
    /// Stores the value and checksum as "value:crc" in one text node; Unpersister splits this on
    /// ':' and checks the first part against the second. An empty value becomes "-:crc".
    /// </summary>
    public void WriteValue(string name, string value, string crc) {
        if (value.Length == 0) {
            value = Empty;
        }
        xtw.WriteStartElement(name);
        xtw.WriteString(value + ":" + crc);
        xtw.WriteEndElement();
    }

    public void WriteStringArray(string name, string[] values) {
        xtw.WriteStartElement(name);
        // The length attribute is the only attribute on an array element, and readers fetch it by
        // index 0.
        xtw.WriteAttributeString("length", Convert.ToString(values.Length));
        for (int i = 0, length = values.Length; i < length; i++) {
            // Children are named after the array with an index suffix, for example scores_0 and
            // scores_1.
            WriteValue(name + "_" + i, values[i]);
        }
        xtw.WriteEndElement();
    }

    public void WriteIntValue(string name, int value) {
        WriteValue(name, Convert.ToString(value));
    }

    public void WriteIntValue(string name, int value, bool withCRC) {
        if (withCRC) {
            WriteValue(name, Convert.ToString(value), CRC32.Secure(value));
        } else {
            WriteValue(name, Convert.ToString(value));
        }
    }

    public void WriteLongValue(string name, long value) {
        WriteValue(name, Convert.ToString(value));
    }

    public void WriteLongValue(string name, long value, bool withCRC) {
        if (withCRC) {
            WriteValue(name, Convert.ToString(value), CRC32.Secure(value));
        } else {
            WriteValue(name, Convert.ToString(value));
        }
    }

    public void WriteIntArray(string name, int[] values) {
        xtw.WriteStartElement(name);
        xtw.WriteAttributeString("length", Convert.ToString(values.Length));
        for (int i = 0, length = values.Length; i < length; i++) {
            WriteIntValue(name + "_" + i, values[i]);
        }
        xtw.WriteEndElement();
    }

    public void WriteFloatValue(string name, float value) {
        // Convert.ToString uses the current culture, and the reader parses with Convert.ToSingle,
        // so both sides must run under the same number format.
        WriteValue(name, Convert.ToString(value));
    }

    public void WriteFloatValue(string name, float value, bool withCRC) {
        if (withCRC) {
            WriteValue(name, Convert.ToString(value), CRC32.Secure(value));
        } else {
            WriteValue(name, Convert.ToString(value));
        }
    }

    public void WriteDoubleValue(string name, double value) {
        WriteValue(name, Convert.ToString(value));
    }

    public void WriteDoubleValue(string name, double value, bool withCRC) {
        if (withCRC) {
            WriteValue(name, Convert.ToString(value), CRC32.Secure(value));
        } else {
            WriteValue(name, Convert.ToString(value));
        }
    }

    public void WriteFloatArray(string name, float[] values) {
        xtw.WriteStartElement(name);
        xtw.WriteAttributeString("length", Convert.ToString(values.Length));
        for (int i = 0, length = values.Length; i < length; i++) {
            WriteFloatValue(name + "_" + i, values[i]);
        }
        xtw.WriteEndElement();
    }

    public void WriteBoolValue(string name, bool value) {
        WriteValue(name, Convert.ToString(value));
    }

    public void WriteBoolArray(string name, bool[] values) {
        xtw.WriteStartElement(name);
        xtw.WriteAttributeString("length", Convert.ToString(values.Length));
        for (int i = 0, length = values.Length; i < length; i++) {
            WriteBoolValue(name + "_" + i, values[i]);
        }
        xtw.WriteEndElement();
    }

    /// <summary>
    /// A null slot is written as a "ref" element with text "null". Other objects write their full
    /// content inline, in array order.
    /// </summary>
    public void WriteObjectArray(string name, Persistable[] objects) {
        xtw.WriteStartElement(name);
        xtw.WriteAttributeString("length", Convert.ToString(objects.Length));
        foreach (Persistable persistable in objects) {
            if (persistable == null) {
                WriteValue("ref", "null");
            } else {
                persistable.Persist(this);
            }
        }
        xtw.WriteEndElement();
    }

    /// <summary>
    /// Only ids are stored, one "ref" element per slot, with "null" standing for a missing object.
    /// </summary>
    public void WriteRefArray(string name, Persistable[] objects) {
        xtw.WriteStartElement(name);
        xtw.WriteAttributeString("length", Convert.ToString(objects.Length));
        foreach (Persistable persistable in objects) {
            WriteValue("ref", (persistable != null) ? persistable.GetId() : "null");
        }
        xtw.WriteEndElement();
    }

    /// <summary>
    /// Closes the element opened by the matching WriteStartObject; the two calls must be paired.
    /// </summary>
    public void WriteEndObject() {
        xtw.WriteEndElement();
    }

    public string EndSerialization() {
        xtw.Flush();
        // Closing finishes the document first; MemoryStream.ToArray still returns the bytes after
        // the stream is closed.
        xtw.Close();

        System.IO.MemoryStream ms = xtw.BaseStream as System.IO.MemoryStream;

        byte[] bytes = ms.ToArray();
        // Decoding as ASCII matches the encoding given to the writer in StartSerialization, and
        // the result includes the XML declaration.
        System.Text.Encoding e = new System.Text.ASCIIEncoding();
        string xml = e.GetString(bytes, 0, bytes.Length);

        return xml;
    }
}
