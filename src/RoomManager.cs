/*
 * Connect stores the player's full name, avatar id and level as custom properties before
 * ConnectUsingSettings, so they travel with the player. Photon then calls OnConnectedToMaster,
 * which joins or creates the one room named "Room", capped at four players. OnJoinedRoom and
 * OnDisconnectedFromPhoton keep isConnected current. The static instance field is how other
 * scripts reach the match settings and these room calls.
 */
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The match's rules and the room. It lives across scenes, opens the panels and passes Photon's
/// callbacks on to DeckManager.
/// </summary>
public class RoomManager : MonoBehaviour
{
    public static RoomManager instance;

    public bool isOnline;
    public bool isStackRule;
    public bool isChallengeRule;
    public CardPack cardPack;
    public MatchType matchType;

    [HideInInspector]
    public bool isConnected;
    [HideInInspector]
    public bool isQuit;
    [HideInInspector]
    public NotificationPanel notificationPanel;
    [HideInInspector]
    public ConfirmationPanel confirmationPanel;
    [HideInInspector]
    public InstructionPanel instructionPanel;

    string[] aiNames = { "Anna", "Bill", "Chloe", "Dave", "Emma", "Finn", "Grace", "Hugo" };

    void Awake()
    {
        // Only the first RoomManager becomes the instance and is kept across scene loads; a later
        // one stays an ordinary object of its scene.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Connects and joins a room of four with the player's name, avatar and level.
    /// </summary>
    public void Connect()
    {
        Hashtable properties = new Hashtable();
        properties["Fullname"] = ApiManager.instance.user.fullname;
        properties["AvatarId"] = ApiManager.instance.GetAvatarId();
        properties["Level"] = ApiManager.instance.GetLevel();
        PhotonNetwork.player.SetCustomProperties(properties);
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    void OnConnectedToMaster()
    {
        // With one fixed name, every client lands in the same room while it is open and has a free
        // seat.
        PhotonNetwork.JoinOrCreateRoom("Room", new RoomOptions { MaxPlayers = 4 }, null);
    }

    void OnJoinedRoom()
    {
        isConnected = true;
    }

    void OnDisconnectedFromPhoton()
    {
        isConnected = false;
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // When no DeckManager exists, a member's departure is ignored.
        if (DeckManager.instance != null)
        {
            DeckManager.instance.SetupPlayerDIsconnect(player);
        }
    }

    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        // Only the client that has just become master hands the host duties to DeckManager.
        if (newMaster == PhotonNetwork.player && DeckManager.instance != null)
        {
            DeckManager.instance.SetupPlayerBeMaster();
        }
    }

    /// <summary>
    /// A new panel replaces the one of its kind that is still open.
    /// </summary>
    public void OnConfirmationPanel(string text, string variable)
    {
        if (confirmationPanel != null)
        {
            // Unity's Destroy takes effect at the end of the frame, but the field is reassigned at
            // once, so the old panel is never reached through it again.
            Destroy(confirmationPanel.gameObject);
        }
        GameObject panel = Instantiate(Resources.Load("Panel/ConfirmationPanel")) as GameObject;
        confirmationPanel = panel.GetComponent<ConfirmationPanel>();
        confirmationPanel.Load(text, variable);
    }

    public void OnInstructionPanel(int n)
    {
        if (instructionPanel != null)
        {
            Destroy(instructionPanel.gameObject);
        }
        GameObject panel = Instantiate(Resources.Load("Panel/InstructionPanel")) as GameObject;
        instructionPanel = panel.GetComponent<InstructionPanel>();
        instructionPanel.Load(n);
    }

    public string GetAIName()
    {
        // The integer Range excludes its upper bound, so any of the eight names can come back, and
        // repeated calls may give the same name.
        return aiNames[Random.Range(0, aiNames.Length)];
    }

    public void CloseRoom()
    {
        // Once closed and hidden, the room takes no new players and drops out of lobby listings.
        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.room.IsVisible = false;
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public void DisConnect()
    {
        PhotonNetwork.Disconnect();
    }
}
