// Replacement for the outside balance-book library (CloudSheets, BalanceBookLoader, BalanceBookState, CloudBookHelper): declared for the build; no book is held yet.
using System;

/// <summary>Sheets of the balance book. No book is held yet: every sheet reads as missing (null).</summary>
public static class CloudSheets
{
    public static T[] ReadSheet<T>(string bookId, string sheetName)
    {
        return null;
    }

    /// <summary>Writes the fetched book to local files; with no book held there is nothing to write.</summary>
    public static void WriteAllToFile()
    {
    }
}

public class BalanceBookLoader
{
    public static BalanceBookLoader Instance { get; } = new BalanceBookLoader();

    /// <summary>Reads a book from its local file; none is there yet, so the answer is false.</summary>
    public void ReadBookFromFile(string id, Action<bool> callback)
    {
        callback(false);
    }
}

public static class BalanceBookState
{
    /// <summary>Whether the current book has been fetched: not yet.</summary>
    public static bool isCurrentFetched;
}

public static class CloudBookHelper
{
    /// <summary>The book chosen at run time; none, so the game falls back to its settings' id.</summary>
    public static string currentBookId;
}
