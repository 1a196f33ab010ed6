// Replacement for the outside balance-book library (CloudSheets, BalanceBookLoader, BalanceBookState, CloudBookHelper).
// The spreadsheet server can't be had: the book ships with the game as start/balance-book.json
// ({"id": ..., "sheets": {"Sheet": [{"field": value, ...}, ...]}}), is written to files under
// Application.persistentDataPath and read back from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>Sheets of the balance book: each row is mapped to a T by its public field names.</summary>
public static class CloudSheets
{
    internal static string bookId;
    internal static Dictionary<string, JsonElement> sheets;

    internal static string ShippedPath { get { return Path.Combine(AppContext.BaseDirectory, "start", "balance-book.json"); } }

    internal static string Folder(string id) { return Path.Combine(Application.persistentDataPath, "BalanceBook", id); }

    /// <summary>The rows of a sheet, or null where the book does not hold it.</summary>
    public static T[] ReadSheet<T>(string bookId, string sheetName)
    {
        if (bookId == null) return null;
        if (CloudSheets.bookId != bookId) BalanceBookLoader.Instance.ReadBookFromFile(bookId, loaded => { });
        if (CloudSheets.bookId != bookId || !sheets.TryGetValue(sheetName, out var rows)) return null;
        return rows.EnumerateArray().Select(Row<T>).ToArray();
    }

    static T Row<T>(JsonElement row)
    {
        var item = (T)Activator.CreateInstance(typeof(T));
        foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (row.TryGetProperty(field.Name, out var value))
                field.SetValue(item, value.Deserialize(field.FieldType));
        return item;
    }

    /// <summary>Writes each sheet of the shipped book to its own file, and makes it the current book.</summary>
    public static void WriteAllToFile()
    {
        using (var doc = JsonDocument.Parse(File.ReadAllText(ShippedPath)))
        {
            string id = doc.RootElement.GetProperty("id").GetString();
            string folder = Folder(id);
            Directory.CreateDirectory(folder);
            // The files mirror the book: a sheet it no longer holds must not linger.
            foreach (var old in Directory.GetFiles(folder, "*.json")) File.Delete(old);
            foreach (var sheet in doc.RootElement.GetProperty("sheets").EnumerateObject())
                File.WriteAllText(Path.Combine(folder, sheet.Name + ".json"), sheet.Value.GetRawText());
            BalanceBookLoader.Instance.ReadBookFromFile(id, loaded => { });
        }
    }
}

public class BalanceBookLoader
{
    public static BalanceBookLoader Instance { get; } = new BalanceBookLoader();

    /// <summary>Reads a book from its files (or the shipped book where none were written) and answers whether it was found.</summary>
    public void ReadBookFromFile(string id, Action<bool> callback)
    {
        var sheets = new Dictionary<string, JsonElement>();
        string folder = CloudSheets.Folder(id);
        // A written book is found even when it holds no sheet: then every sheet is missing.
        bool found = Directory.Exists(folder);
        if (found)
        {
            foreach (var file in Directory.GetFiles(folder, "*.json"))
                sheets[Path.GetFileNameWithoutExtension(file)] = JsonDocument.Parse(File.ReadAllText(file)).RootElement.Clone();
        }
        else if (File.Exists(CloudSheets.ShippedPath))
        {
            var root = JsonDocument.Parse(File.ReadAllText(CloudSheets.ShippedPath)).RootElement;
            found = root.GetProperty("id").GetString() == id;
            if (found)
                foreach (var sheet in root.GetProperty("sheets").EnumerateObject()) sheets[sheet.Name] = sheet.Value.Clone();
        }
        if (found)
        {
            CloudSheets.bookId = id;
            CloudSheets.sheets = sheets;
            CloudBookHelper.currentBookId = id;
            BalanceBookState.isCurrentFetched = true;
        }
        callback(found);
    }
}

public static class BalanceBookState
{
    /// <summary>Whether the current book has been loaded.</summary>
    public static bool isCurrentFetched;
}

public static class CloudBookHelper
{
    /// <summary>The id of the book loaded, or null before one is.</summary>
    public static string currentBookId;
}
