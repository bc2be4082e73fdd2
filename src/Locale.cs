using System.Collections.Generic;

public static class Locale
{
    private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>
    {
        { "Instruction", "Look where you want to swim. Eat fish before your health runs out." },
        { "tStart", "Start" },
        { "Unlock", "Unlock free mode" },
        { "tDeadText", "Game over" },
        { "tRecords", "Records" },
        { "tPersonalRecords", "Personal records" },
        { "tGlobalRecords", "Global records" },
    };

    public static string GetText(string key)
    {
        string text;
        return _texts.TryGetValue(key, out text) ? text : key;
    }
}
