/*
 * Reads back XML written by Persister from DataManager and lets Persistable objects restore
 * themselves from it. The static Read returns false when the key is missing, when the stored text
 * is empty, or when any step throws; in the throwing case it logs the error and the raw XML. Every
 * Read* method walks one forward-only XmlTextReader, so callers must request objects, values and
 * arrays in exactly the order and with the names Persister wrote them. A mismatched name or type
 * throws. Each lookup goes through ReadNextElementOfType, which skips ahead to the next node of
 * the wanted kind.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

public class Unpersister {
    private const string Empty = "-";
    private XmlTextReader xtr;

    public static bool Read(Persistable persistable, string key) {
        // Wraps the single object in an array so both overloads share one path.
        return Read(new Persistable[] { persistable }, key);
    }

    public static bool Read(Persistable[] persistables, string key) {
        // Starts false so that a missing key returns false without logging anything.
        bool success = false;
        string xml = string.Empty;

        if (DataManager.instance.HasKey(key)) {
            try {
                xml = DataManager.instance.GetData(key);

                // An empty stored string counts as nothing saved, not an error; the persistables
                // are left untouched and false is returned.
                if (xml.Length > 0) {
                    Unpersister u = new Unpersister();
                    u.StartDeserialization(xml);
                    foreach (Persistable persistable in persistables) {
                        persistable.Unpersist(u);
                    }
            
                    success = true;
                }
            } catch (Exception e) {
                // Objects that finished Unpersist before the exception keep the values they
                // already read, because nothing is rolled back.
                success = false;
                UnityEngine.Debug.LogError("storage key retrieval failure: " + key + " / " + e.ToString());
                // If GetData itself threw, xml is still empty here.
                UnityEngine.Debug.Log(xml);
            }
        }

        return success;
    }

    public void StartDeserialization(string xml) {
        // ASCII decoding matches the encoding Persister used when writing.
        System.Text.Encoding e = new ASCIIEncoding();
        byte[] bytes = e.GetBytes(xml);
        System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes);
        xtr = new System.Xml.XmlTextReader(ms);
        // With no resolver, the reader does not fetch external resources that the document
        // references.
        xtr.XmlResolver = null;
    }

    public string ReadStartObject(Type type) {
        // Skips the XML declaration and any end tags up to the next start element.
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string name = xtr.Name;
        // Only type.Name is compared, so two types with the same name but different namespaces
        // would match.
        if (!type.Name.Equals(name)) {
            string message = "mismatching start object, expecting type " + type.Name + " and got " + name;
            throw new Exception(message);
        }
        // Returns the first attribute, which Persister writes as the object's id.
        return xtr.GetAttribute(0);
    }

    /// <summary>
    /// Dumps the reader's current node, its attributes and its value to the log, only in the
    /// editor.
    /// </summary>
    private void OutputCurrentNode() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("Type:").Append(xtr.NodeType).Append("\n");
        sb.Append("Name:").Append(xtr.Name).Append("\n");
        sb.Append("Attributes count:").Append(xtr.AttributeCount).Append("\n");
        for (int i = 0; i < xtr.AttributeCount; i++) {
            sb.Append("Attribute #").Append(i).Append(":").Append(xtr.GetAttribute(i)).Append("\n");
        }
        sb.Append("Value:").Append(xtr.Value);
        if (UnityEngine.Application.isEditor) {
            UnityEngine.Debug.Log(sb.ToString());
        }
    }

    public string ReadValue(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        if (!name.Equals(xtr.Name)) {
            string message = "mismatching property name expecting " + name + " and got " + xtr.Name;
            throw new Exception(message);
        }
        // The next text node holds the value, so <hp>42</hp> yields "42". This depends on
        // Persister never writing an empty element.
        ReadNextElementOfType(System.Xml.XmlNodeType.Text);
        string value = xtr.Value;
        // Maps Persister's "-" placeholder back to an empty string.
        if (value == Empty) {
            value = string.Empty;
        }
        return value;
    }

    public string[] ReadStringArray(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching array name, expecting " + name + " and got " + elemName;
            throw new Exception(message);
        }
        // Index 0 is the length attribute Persister writes on every array element.
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        string[] values = new string[length];
        for (int i = 0; i < length; i++) {
            // Children are read as name_0 to name_{length-1}. The array's end tag is not consumed
            // here; the next element search skips past it.
            values[i] = ReadValue(name + "_" + i);
        }
        return values;
    }

    public int ReadIntValue(string name) {
        string value = ReadValue(name);
        return Convert.ToInt32(value);
    }

    public int ReadIntValue(string name, bool hasCRC) {
        string value = ReadValue(name);
        if (hasCRC) {
            // ":"[0] is the ':' character, so "42:abc" splits into "42" and "abc"; any parts after
            // the second are ignored.
            string[] parts = value.Split(":"[0]);
            if (parts.Length < 2) {
                throw new Exception("invalid CRC value for key: " + name);
            }
            int n = Convert.ToInt32(parts[0]);
            // A failed checksum throws, which the static Read turns into a false result with a log
            // entry.
            if (CRC32.IsValidData(n, parts[1])) {
                return n;
            } else {
                throw new Exception("invalid CRC value for key: " + name);
            }
        } else {
            return Convert.ToInt32(value);
        }
    }

    public long ReadLongValue(string name) {
        string value = ReadValue(name);
        return Convert.ToInt64(value);
    }

    public long ReadLongValue(string name, bool hasCRC) {
        string value = ReadValue(name);
        if (hasCRC) {
            string[] parts = value.Split(":"[0]);
            if (parts.Length < 2) {
                throw new Exception("invalid CRC value for key: " + name);
            }
            long n = Convert.ToInt64(parts[0]);
            if (CRC32.IsValidData(n, parts[1])) {
                return n;
            } else {
                throw new Exception("invalid CRC value for key: " + name);
            }
        } else {
            return Convert.ToInt64(value);
        }
    }

    public int[] ReadIntArray(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching array name, expecting " + name + " and got " + elemName;
            throw new Exception(message);
        }
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        int[] values = new int[length];
        for (int i = 0; i < length; i++) {
            values[i] = ReadIntValue(name + "_" + i);
        }
        return values;
    }

    public float ReadFloatValue(string name) {
        string value = ReadValue(name);
        return Convert.ToSingle(value);
    }

    public float ReadFloatValue(string name, bool hasCRC) {
        string value = ReadValue(name);
        if (hasCRC) {
            string[] parts = value.Split(":"[0]);
            if (parts.Length < 2) {
                throw new Exception("invalid CRC value for key: " + name);
            }
            // The number must parse under the current culture before the checksum is checked, so a
            // bad number throws a format error instead.
            float n = Convert.ToSingle(parts[0]);
            if (CRC32.IsValidData(n, parts[1])) {
                return n;
            } else {
                throw new Exception("invalid CRC value for key: " + name);
            }
        } else {
            return Convert.ToSingle(value);
        }
    }

    public double ReadDoubleValue(string name) {
        string value = ReadValue(name);
        return Convert.ToDouble(value);
    }

    public double ReadDoubleValue(string name, bool hasCRC) {
        string value = ReadValue(name);
        if (hasCRC) {
            string[] parts = value.Split(":"[0]);
            if (parts.Length < 2) {
                throw new Exception("invalid CRC value for key: " + name);
            }
            double n = Convert.ToDouble(parts[0]);
            if (CRC32.IsValidData(n, parts[1])) {
                return n;
            } else {
                throw new Exception("invalid CRC value for key: " + name);
            }
        } else {
            return Convert.ToDouble(value);
        }
    }

    public float[] ReadFloatArray(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching array name, expecting " + name + " and got " + elemName;
            throw new Exception(message);
        }
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        float[] values = new float[length];
        for (int i = 0; i < length; i++) {
            values[i] = ReadFloatValue(name + "_" + i);
        }
        return values;
    }

    public bool ReadBoolValue(string name) {
        string value = ReadValue(name);
        return Convert.ToBoolean(value);
    }

    public bool[] ReadBoolArray(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching array name, expecting " + name + " and got " + elemName;
            throw new Exception(message);
        }
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        bool[] values = new bool[length];
        for (int i = 0; i < length; i++) {
            values[i] = ReadBoolValue(name + "_" + i);
        }
        return values;
    }

    public void ReadObjectArray(string name, Persistable[] objects) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching array name, expecting " + name + " and got " + elemName;
            throw new Exception(message);
        }
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        // Unlike the other array readers, this one requires the stored length to equal the length
        // of the array passed in, because the objects are filled in place instead of being
        // created.
        if (length != objects.Length) {
            string message = "mismatching array length, expecting " + objects.Length + " and got " + length;
            throw new Exception(message);
        }
        foreach (Persistable persistable in objects) {
            // Each object reads its own start element and fields in the same order it wrote them.
            persistable.Unpersist(this);
        }
    }

    public string[] ReadRefArray(string name) {
        ReadNextElementOfType(System.Xml.XmlNodeType.Element);
        string elemName = xtr.Name;
        if (!name.Equals(elemName)) {
            string message = "mismatching start element, expecting name " + name + " and got " + elemName;
            throw new Exception(message);
        }
        int length = Convert.ToInt32(xtr.GetAttribute(0));
        string[] refs = new string[length];
        for (int i = 0; i < length; i++) {
            // Every entry is read under the fixed name "ref". A null slot comes back as the string
            // "null", and the caller resolves the ids.
            refs[i] = ReadValue("ref");
        }
        return refs;
    }

    /// <summary>
    /// Read advances over every node, including end tags. If no node of the wanted type remains,
    /// this throws with the reader left at the end of the document.
    /// </summary>
    private void ReadNextElementOfType(System.Xml.XmlNodeType type) {
        while (xtr.Read()) {
            if (xtr.NodeType == type) {
                return;
            }
        }

        throw new Exception("Can't find a node of type " + type);
    }
}
