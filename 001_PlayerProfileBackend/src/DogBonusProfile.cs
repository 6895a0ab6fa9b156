using UnityEngine;

/// <summary>
/// The golden dog bonus, unlocked for good by the starter pack. While it is active the dog-house
/// and out-of-game rewards are multiplied.
/// </summary>
public class DogBonusProfile
{
    // Rewards are doubled while the bonus is active.
    private const double DOG_BONUS_MULTIPLIER = 2.0;

    private bool dogBonusActive;

    public void ActivateDogBonus()
    {
        dogBonusActive = true;
    }

    public bool IsDogBonusActive()
    {
        return dogBonusActive;
    }

    /// <summary>
    /// Applies the multiplier whether or not the bonus is active; callers check first.
    /// </summary>
    public double MultiplyValueWithBonus(double value)
    {
        return value * DOG_BONUS_MULTIPLIER;
    }

    /// <summary>
    /// Scrap and premium rewards are boxed as int and unboxed as int, so they stay int.
    /// </summary>
    public int MultiplyValueWithBonus(int value)
    {
        return (int)(value * DOG_BONUS_MULTIPLIER);
    }

    #region Saving/Loading

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();
        saveChunk.UpdateData("dogBonusActive", dogBonusActive.GetHashCode());
        return saveChunk;
    }

    public void LoadFromChunk(SaveChunk saveChunk)
    {
        int loadedValue = 0;
        if (saveChunk.GetData("dogBonusActive", ref loadedValue))
        {
            dogBonusActive = loadedValue > 0;
        }
    }

    #endregion Saving/Loading
}
