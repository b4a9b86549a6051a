using System.IO;

/// <summary>
/// Line reader over a level's text, used by Levels.
/// </summary>
public class FastStringReader : StringReader
{
    public FastStringReader(string text) : base(text)
    {
    }
}
