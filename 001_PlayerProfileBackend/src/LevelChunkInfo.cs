/// <summary>
/// Which chunk (by GameObject name) and which sub-section variants were picked; subSectionIndexes
/// stays null for a chunk without sub-sections.
/// </summary>
public class LevelChunkInfo
{
    public string name;
    public int[] subSectionIndexes;
}
