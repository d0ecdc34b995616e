/*
 * Converts between JSON text and C# objects using LitJson's forward-only JsonReader. Small helpers
 * move a reader forward to a property and return its value as text, or converted to int, long,
 * bool or float. A reflection-based Parse creates an object and fills its public instance fields
 * from the token stream. It recurses into nested objects and into object elements of arrays, and
 * each recursive call consumes tokens up to its own closing brace. ToJsonString goes the other
 * way, writing every public instance field of an object, its nested objects and its array elements
 * into one shared StringBuilder.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Text;
using System.Reflection;
using System.Globalization;

public class JsonUtil {
    /// <summary>
    /// Test applied to a property name by the matching IsPropertyName overload.
    /// </summary>
    public delegate bool PropertyDelegate(string t);

    public JsonUtil() {
    }

    /// <summary>
    /// Returns the name of the first property-name token, starting with the current one, and leaves
    /// the reader on that token. Returns null if the stream ends first.
    /// </summary>
    public static string GetPropertyName(JsonReader reader) {

        // A do-while checks the current token before reading, so a reader already on a property
        // name returns it without advancing.
        do {
            if (JsonToken.PropertyName == reader.Token) {
                return reader.Value.ToString();
            }
        } while (reader.Read());

        return null;
    }

    /// <summary>
    /// GetPropertyName may advance the reader, so even a false result can leave the reader on a
    /// later property.
    /// </summary>
    public static bool IsPropertyName(JsonReader reader, string property) {
        string propertyName = GetPropertyName(reader);
        if (null == propertyName) {
            return false;
        }

        return propertyName == property;
    }

    public static bool IsPropertyName(JsonReader reader, PropertyDelegate func) {
        string propertyName = GetPropertyName(reader);
        if (null == propertyName) {
            return false;
        }

        return func(propertyName);
    }

    /// <summary>
    /// Reads forward and returns the value of the first property with this name, at any nesting
    /// depth. Returns string.Empty when the stream ends without a match.
    /// </summary>
    public static string GetValue(JsonReader reader, string property) {

        while (reader.Read()) {
            if (IsPropertyToken(reader) && IsPropertyName(reader, property)) {
                return GetValue(reader);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Same search as the reader overload, but over its own reader created from text, which is
    /// closed after a match.
    /// </summary>
    public static string GetValue(string text, string property) {
        JsonReader reader = new JsonReader(text);

        while (reader.Read()) {
            if (IsPropertyToken(reader) && IsPropertyName(reader, property)) {
                string value = GetValue(reader);
                reader.Close();
                return value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Works whether the reader sits on a property name or already on its value, stepping once in
    /// the first case. A token with no Value, such as a JSON null, gives string.Empty.
    /// </summary>
    public static string GetValue(JsonReader reader) {
        if (JsonToken.PropertyName == reader.Token) {
            reader.Read();
        }

        if (null == reader.Value) {
            return string.Empty;
        }

        return reader.Value.ToString();
    }

    /// <summary>
    /// Unparsable text gives 0, so a missing value looks the same as a real 0. For example, "12"
    /// gives 12, while "3.5" and "" both give 0.
    /// </summary>
    public static int GetValueInt(JsonReader reader) {
        int val = 0;
        if (int.TryParse(GetValue(reader), out val)) {
            return val;
        }
        return 0;
    }

    /// <summary>
    /// Same rule as GetValueInt but for 64-bit values, so "5000000000" parses here where it would
    /// give 0 as an int.
    /// </summary>
    public static long GetValueLong(JsonReader reader) {

        long val = 0;
        if (long.TryParse(GetValue(reader), out val)) {
            return val;
        }
        return 0;
    }

    /// <summary>
    /// "0" and "1" are taken as numeric flags. Any other text goes to bool.Parse, which accepts
    /// "true" or "True" and throws FormatException on anything else, including the empty string
    /// from a null value.
    /// </summary>
    public static bool GetValueBoolean(JsonReader reader) {
        string val = GetValue(reader);
        if (val == "0") {
            return false;
        }
        else if (val == "1") {
            return true;
        }
        return bool.Parse(val);
    }

    /// <summary>
    /// float.Parse throws on empty or non-numeric text.
    /// </summary>
    public static float GetValueFloat(JsonReader reader) {

        return float.Parse(GetValue(reader));
    }

    /// <summary>
    /// These token checks only look at the current token and never advance the reader.
    /// </summary>
    public static bool IsValueNull(JsonReader reader) {
        return JsonToken.Null == reader.Token;
    }

    public static bool IsPropertyToken(JsonReader reader) {
        return JsonToken.PropertyName == reader.Token;
    }

    public static bool IsObjectStartToken(JsonReader reader) {
        return JsonToken.ObjectStart == reader.Token;
    }

    public static bool IsObjectEndToken(JsonReader reader) {
        return JsonToken.ObjectEnd == reader.Token;
    }

    public static bool IsArrayStartToken(JsonReader reader) {
        return JsonToken.ArrayStart == reader.Token;
    }

    public static bool IsArrayEndToken(JsonReader reader) {
        return JsonToken.ArrayEnd == reader.Token;
    }

    #region Object Serialize

    private static string EscapeString(string val) {
        StringBuilder escaped = new StringBuilder(val.Length);
        foreach (char c in val) {
            if ('"' == c || '\\' == c) {
                escaped.Append('\\').Append(c);
            }
            else if (c < ' ') {
                escaped.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
            }
            else {
                escaped.Append(c);
            }
        }
        return escaped.ToString();
    }

    /// <summary>
    /// Case-sensitive name match that returns the first field whose name equals the JSON property
    /// name, or null when no field matches.
    /// </summary>
    private static FieldInfo FindField(FieldInfo[] fieldGroup, string fieldName) {
        for (int k = 0; k < fieldGroup.Length; ++k) {
            if (fieldGroup[k].Name.CompareTo(fieldName) == 0) {
                return fieldGroup[k];
            }
        }

        return null;
    }

    /// <summary>
    /// State across tokens: a non-empty currentProperty means a property was seen and its value is
    /// still pending, and arrayField marks that the pending value is an array. The target type
    /// needs a public parameterless constructor for Activator.CreateInstance.
    /// </summary>
    private static object Parse(JsonReader reader, System.Type type, bool isSubObject = false) {
        object obj = System.Activator.CreateInstance(type);
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        FieldInfo curField = null;
        string currentProperty = string.Empty;
        // Collects the elements of the array being read. It is reused for every array field and
        // emptied at each ArrayEnd.
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        bool arrayField = false;

        while (reader.Read()) {
            JsonToken jt = reader.Token;
            switch (jt) {
                case LitJson.JsonToken.PropertyName:
                    currentProperty = reader.Value.ToString();
                    curField = FindField(fields, currentProperty);
                    // For an unknown property, currentProperty is cleared so the scalar value that
                    // follows is ignored rather than assigned.
                    if (null == curField) {
                        Debug.LogWarning(string.Format("Nonexistent member variable : {0}", currentProperty));
                        currentProperty = string.Empty;
                    }
                    break;

                case LitJson.JsonToken.Int:
                case LitJson.JsonToken.Long:
                case LitJson.JsonToken.Double:
                case LitJson.JsonToken.Single:
                case LitJson.JsonToken.String:
                case LitJson.JsonToken.Boolean:
                    if (string.IsNullOrEmpty(currentProperty)) {
                        break;
                    }

                    // Inside an array every scalar is collected, and currentProperty stays set
                    // until ArrayEnd so the following elements still count.
                    if (arrayField) {
                        list.Add(reader.Value);
                    }
                    else {
                        if (null != curField) {
                            object value = reader.Value;
                            // LitJson supplies int, long, double, string or bool values. Primitive
                            // fields get them converted, so JSON 3 stored in a float field becomes
                            // 3f. The invariant culture makes a string "1.5" read with a dot.
                            if (curField.FieldType.IsPrimitive && value is System.IConvertible) {
                                value = System.Convert.ChangeType(value, curField.FieldType, CultureInfo.InvariantCulture);
                            }
                            curField.SetValue(obj, value);
                            // Clearing the field and property after assignment means a stray later
                            // value cannot overwrite the field.
                            curField = null;
                        }

                        currentProperty = string.Empty;
                    }

                    break;

                case LitJson.JsonToken.ArrayStart:
                    if (string.IsNullOrEmpty(currentProperty)) {
                        break;
                    }

                    arrayField = true;
                    break;

                case LitJson.JsonToken.ArrayEnd:
                    if (string.IsNullOrEmpty(currentProperty)) {
                        break;
                    }

                    if (null != curField) {
                        if (null != list && list.Count > 0) {
                            // An empty array leaves the field at its default. Otherwise the
                            // collected values are copied into an array of the field's element
                            // type.
                            curField.SetValue(obj, list.ToArray(curField.FieldType.GetElementType()));
                        }

                        curField = null;
                    }

                    list.Clear();
                    currentProperty = string.Empty;
                    arrayField = false;
                    break;

                case LitJson.JsonToken.ObjectStart:
                    if (string.IsNullOrEmpty(currentProperty)) {
                        break;
                    }

                    if (arrayField) {
                        // Each object element is parsed by a recursive call that returns at the
                        // element's closing brace, so this loop resumes at the next element or at
                        // ArrayEnd.
                        object elementVal = Parse(reader, curField.FieldType.GetElementType(), true);
                        list.Add(elementVal);
                    }
                    else {
                        if (null != curField) {
                            // A nested object is parsed into a new instance of the field's own
                            // type and assigned as a whole.
                            curField.SetValue(obj, Parse(reader, curField.FieldType, true));
                            curField = null;
                        }

                        currentProperty = string.Empty;
                    }
                    break;

                case LitJson.JsonToken.ObjectEnd:
                    // Only recursive calls stop at a closing brace; the top-level call keeps
                    // reading until the stream ends.
                    if (isSubObject) {
                        return obj;
                    }
                    break;
            }
        }

        return obj;
    }

    public static T Parse<T>(string json) {
        return (T)Parse(json, typeof(T));
    }

    /// <summary>
    /// Creates a reader over json, parses the top-level object into the given type, then closes the
    /// reader.
    /// </summary>
    public static object Parse(string json, System.Type type) {
        JsonReader reader = new JsonReader(json);

        object ret = JsonUtil.Parse(reader, type, false);

        reader.Close();

        return ret;

    }

    /// <summary>
    /// Writes one field as "name":value. Strings are written between quotes, with quotes, backslashes
    /// and control characters escaped. A failure is logged along with the text built so far, and the
    /// rest of the object is still written.
    /// </summary>
    private static void MakeString(FieldInfo field, object obj, StringBuilder sb) {
        if (null == field) {
            return;
        }

        try {
            // Numbers are formatted with the invariant culture, so 1.5f is written as 1.5, which
            // Parse reads back unchanged.
            if (typeof(int) == field.FieldType || typeof(long) == field.FieldType || typeof(float) == field.FieldType || typeof(double) == field.FieldType) {
                sb.AppendFormat(CultureInfo.InvariantCulture, "\"{0}\":{1}", field.Name, field.GetValue(obj));
            }
            else if (typeof(string) == field.FieldType) {
                // A null string is written as "", so after a round trip the field holds an empty
                // string instead of null.
                string val = field.GetValue(obj) as string;
                if (null == val) {
                    val = string.Empty;
                }
                sb.AppendFormat("\"{0}\":\"{1}\"", field.Name, EscapeString(val));
            }
            else if (typeof(bool) == field.FieldType) {
                // Booleans are written as the JSON literals true and false, which Parse reads as
                // Boolean tokens.
                sb.AppendFormat("\"{0}\":{1}", field.Name, (bool)field.GetValue(obj) ? "true" : "false");
            }
            else if (field.FieldType.IsArray) {
                System.Type elementType = field.FieldType.GetElementType();
                System.Array val = (System.Array)field.GetValue(obj);

                if (null == val) {
                    // A null array is written as null, which Parse skips, leaving the field null.
                    sb.AppendFormat("\"{0}\":null", field.Name);
                    return;
                }

                sb.AppendFormat("\"{0}\":[", field.Name);

                // A comma goes before every element except the first, so a three-element int array
                // is written as [1,2,3].
                if (typeof(int) == elementType || typeof(long) == elementType || typeof(float) == elementType || typeof(double) == elementType) {
                    for (int i = 0; i < val.Length; ++i) {
                        if (0 < i) {
                            sb.Append(',');
                        }

                        sb.Append(val.GetValue(i));
                    }
                }
                else if (typeof(string) == elementType) {
                    for (int i = 0; i < val.Length; ++i) {
                        if (0 < i) {
                            sb.Append(',');
                        }

                        sb.Append('"');
                        sb.Append(val.GetValue(i));
                        sb.Append('"');
                    }
                }
                else if (typeof(bool) == elementType) {
                    for (int i = 0; i < val.Length; ++i) {
                        if (0 < i) {
                            sb.Append(',');
                        }

                        sb.Append((bool)val.GetValue(i) ? "true" : "false");
                    }
                }
                else {
                    for (int i = 0; i < val.Length; ++i) {
                        if (0 < i) {
                            sb.Append(',');
                        }

                        // Elements of any other type are written as objects through the object
                        // overload, which writes null for null elements.
                        MakeString(val.GetValue(i), sb);
                    }
                }

                sb.Append(']');
            }
            else {
                // Any other field type, such as a nested class, is written as an object of its own
                // public fields.
                sb.AppendFormat("\"{0}\":", field.Name);

                MakeString(field.GetValue(obj), sb);
            }

        }
        catch (System.Exception e) {
            Debug.Log(sb.ToString());
            Debug.LogError(e.ToString());
        }
    }

    private static void MakeString(object obj, StringBuilder sb) {
        if (null == obj) {
            // A null nested object or element is written as null.
            sb.Append("null");
            return;
        }

        // Fields are written in the order GetFields returns them, with a comma before every field
        // after the first.
        FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        sb.Append('{');

        for (int i = 0; i < fields.Length; ++i) {
            if (0 < i) {
                sb.Append(',');
            }

            MakeString(fields[i], obj, sb);
        }

        sb.Append('}');
    }

    /// <summary>
    /// Entry point for serialization. A null obj gives the text null.
    /// </summary>
    public static string ToJsonString(object obj) {
        StringBuilder json = new StringBuilder();

        MakeString(obj, json);

        return json.ToString();
    }

    #endregion
}
