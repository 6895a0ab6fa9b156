using UnityEngine;

/// <summary>
/// Picks the music track by the current biome's music type.
/// </summary>
public class BiomeMusicPlayer : MonoBehaviour
{
    /// <summary>
    /// Index 0 MooMeadows, 1 IcyIncline, 2 TornadoTown; the array must have at least three entries
    /// for all types to play.
    /// </summary>
    [SerializeField]
    private MusicReference[] music;

    private BiomeDefinition.MusicType biomeMusicType;

    [SerializeField]
    private bool playOnStart = true;
    // Start is called before the first frame update
    void Start()
    {
        if (playOnStart)
        {
            PlayMusic();
        }
    }

    public void PlayMusic()
    {
        int musicIndex = GetBiomeMusicIndex();
        // 100 marks a music type with no track, so nothing plays.
        if (musicIndex != 100)
        {
            AudioManager.PlayMusic(music[musicIndex]);
        }
    }

    int GetBiomeMusicIndex()
    {
        biomeMusicType = LevelGenerator.GetCurrentBiome().GetMusicType();


        if (biomeMusicType == BiomeDefinition.MusicType.MooMeadows)
        {
            return 0;
        }
        if (biomeMusicType == BiomeDefinition.MusicType.IcyIncline)
        {
            return 1;
        }
        else if (biomeMusicType == BiomeDefinition.MusicType.TornadoTown)
        {
            return 2;
        }
        else
        {
            return 100;
        }
    }
}
