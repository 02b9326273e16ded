using UnityEngine;

/// <summary>
/// The signed-in player's profile and items, as the start sets them.
/// </summary>
public class ApiManager : MonoBehaviour
{
    public static ApiManager instance;

    public GameUser user;
    public int avatarId = 1;
    public int level = 1;
    public int aiLevel = 1;
    // 0 Basic, 1 Monster piles.
    public int theme;
    // 0 Basic, 1 Lobster.
    public int turnDirection;
    public bool isTutorialPassed = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public int GetAvatarId()
    {
        return avatarId;
    }

    public int GetLevel()
    {
        return level;
    }

    public int GetAILevel()
    {
        return aiLevel;
    }

    public int GetTheme()
    {
        return theme;
    }

    public int GetTurnDirection()
    {
        return turnDirection;
    }

    /// <summary>
    /// False while the player has not passed the tutorial, which makes the match the tutorial.
    /// </summary>
    public bool IsTutorialPassed()
    {
        return isTutorialPassed;
    }
}
