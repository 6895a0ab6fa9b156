/// <summary>
/// Struct to store character health information
/// </summary>
public struct CharacterHealthInfo
{
    public float maxHealth { get; private set; }

    public float currentHealth { get; private set; }

    /// <summary>
    /// This is computed on every read; for a default struct maxHealth is 0, so the float division
    /// gives NaN.
    /// </summary>
    public float healthPercentage
    {
        get
        {
            return (currentHealth / maxHealth);
        }
    }

    /// <summary>
    /// The three-argument constructor sets this to 0, and only the four-argument one takes a value.
    /// </summary>
    public int healthBarIndex;

    public bool isDecaying { get; private set; }

    public CharacterHealthInfo(float _maxHealth, float _currentHealth, bool _isDecaying)
    {
        maxHealth = _maxHealth;
        currentHealth = _currentHealth;
        isDecaying = _isDecaying;

        healthBarIndex = 0;
    }

    public CharacterHealthInfo(float _maxHealth, float _currentHealth, bool _isDecaying, int _healthBarIndex)
    {
        maxHealth = _maxHealth;
        currentHealth = _currentHealth;
        isDecaying = _isDecaying;

        healthBarIndex = _healthBarIndex;
    }
}
