/// <summary>
/// Tracks finished tutorials as bit flags in one integer, saved and loaded under the key
/// "tutorialProgress".
/// </summary>
public class TutorialCompletionProfile
{
    private int tutorialProgress;

    public void TutorialComplete(TutorialTypes tutorialType)
    {
        tutorialProgress = tutorialProgress | (int)tutorialType;
    }
    public bool IsTutorialComplete(TutorialTypes tutorialType)
    {
        // True only if every bit of tutorialType is already set: progress 0b0101 with type 0b0100
        // is unchanged by the OR.
        if (tutorialProgress == (tutorialProgress | (int)tutorialType))
        {
            return true;
        }
        return false;
    }
    public void DebugMakeTutorialComplete(TutorialTypes tutorialType)
    {
        tutorialProgress = int.MaxValue;
    }

    public SaveChunk GetSavableChunk()
    {
        SaveChunk retval = new SaveChunk();
        retval.UpdateData("tutorialProgress", tutorialProgress);
        return retval;
    }
    public void LoadFromChunk(SaveChunk saveChunk)
    {
        saveChunk.GetData("tutorialProgress", ref tutorialProgress);
    }
}
