/// <summary>
/// Category name constants that options return from Category; the terrain toggles, for example, use
/// Graphics.
/// </summary>
public class MenuCategories
{
    public const string Common = "Common";
    public const string Graphics = "Graphics";
    public const string Logic = "Logic";
    public const string Performance = "Performance";
    public const string Gameplay = "Gameplay";
}
