// Replacement for the outside library JSONObject: small working stand-in that hands parsing on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// A parsed JSON value. Arrays and objects index their items by position; a string value keeps its
/// text as written between the quotes (escapes left in), as the library does.
/// </summary>
public class JSONObject
{
    private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly JsonElement element;

    /// <summary>Text that is not JSON gives an empty value (Count 0), as the library gives a null object.</summary>
    public JSONObject(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                element = document.RootElement.Clone();
            }
        }
        catch (JsonException)
        {
            element = default(JsonElement);
        }
    }

    private JSONObject(JsonElement element)
    {
        this.element = element;
    }

    /// <summary>Items of an array or fields of an object; 0 for any other value.</summary>
    public int Count
    {
        get
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Array:
                    return element.GetArrayLength();
                case JsonValueKind.Object:
                    int count = 0;
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        count++;
                    }
                    return count;
                default:
                    return 0;
            }
        }
    }

    /// <summary>The item at this position of an array, or the value of the field at this position of an object.</summary>
    public JSONObject this[int index]
    {
        get
        {
            if (element.ValueKind == JsonValueKind.Array)
            {
                return new JSONObject(element[index]);
            }
            int i = 0;
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (i++ == index)
                {
                    return new JSONObject(property.Value);
                }
            }
            throw new System.ArgumentOutOfRangeException(nameof(index));
        }
    }

    /// <summary>The text of a string value, escapes left in; null for any other value.</summary>
    public string str
    {
        get
        {
            if (element.ValueKind != JsonValueKind.String)
            {
                return null;
            }
            string raw = element.GetRawText();
            return raw.Substring(1, raw.Length - 2);
        }
    }

    public JSONObject GetField(string name)
    {
        JsonElement value;
        if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value))
        {
            return new JSONObject(value);
        }
        return null;
    }

    /// <summary>True when this is an object holding every one of the named fields.</summary>
    public bool HasFields(string[] names)
    {
        if (element.ValueKind != JsonValueKind.Object)
        {
            return false;
        }
        JsonElement value;
        foreach (string name in names)
        {
            if (!element.TryGetProperty(name, out value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>The value printed compactly.</summary>
    public override string ToString()
    {
        return JsonSerializer.Serialize(element, printOptions);
    }
}
