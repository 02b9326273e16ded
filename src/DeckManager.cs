/*
 * Runs a four-seat card match in a Unity scene. It loads the theme objects, deck, effect objects
 * and players, then shuffles and deals, and then drives turns, card and player effects, draws and
 * round ends. Each action goes through a public method. Online, that method sends a buffered
 * Photon RPC to every client; offline, it calls the handler directly. Each handler starts a
 * coroutine that waits until the local actionNumber reaches the number sent with the action, so
 * every client applies actions in the same order. Seat 0 is always the local player, and turn
 * order follows the players array and gameDirection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Wrapper that lets JsonUtility serialize the seat list, since JsonUtility cannot take a bare List
/// as its top-level object. The whole table travels as one JSON string in a single RPC.
/// </summary>
[System.Serializable]
public class PlayerDataList
{
  public List<PlayerData> data = new List<PlayerData>();
}

public class DeckManager : MonoBehaviour
{
  /// <summary>
  /// Singleton set by the first DeckManager to run Awake; later instances leave it unchanged.
  /// StartCardEffect also reaches CastPlayerEffect through it.
  /// </summary>
  public static DeckManager instance;
  public PhotonView photonView;
  public MatchType matchType;
  public bool isStackRule;
  public bool isChallengeRule;
  public CardPack cardPack;

  /// <summary>
  /// Shown only in online matches. Update fills its progress bar while the room waits for players.
  /// </summary>
  public WaitingWindow waitingWindow;
  [HideInInspector]
  public DrawCardPile drawCardPile;
  [HideInInspector]
  public DisCardPile disCardPile;
  [HideInInspector]
  public TurnDirection turnDirection;

  public Player[] players;
  public Button skipButton;
  public Button challengeButton;
  public Button drawButton;

  public EndGamePanel endGamePanel;
  public EndRoundPanel endRoundPanel;

  public GameObject settingWindow;
  public Button settingButton;
  public Text matchTypeText;

  [HideInInspector]
  public GameState gameState;

  [HideInInspector]
  public GameObject cardBackPrefab;

  [HideInInspector]
  public GameObject cardFrontPrefab;

  /// <summary>
  /// Deck object instantiated by LoadCard. LoadNewRound clears and destroys it before the next
  /// LoadCard.
  /// </summary>
  private DeckData deckData;

  /// <summary>
  /// Seat index of the first player. OnReceivedStartDeal sets it by matching a photonId, and
  /// DealCards starts dealing from that seat.
  /// </summary>
  private int initTurn;

  [HideInInspector]
  public Player activePlayer;
  [HideInInspector]
  public Card activeCard;
  [HideInInspector]
  public CardColor activeColor;
  [HideInInspector]
  public CardColor lastActiveColor;
  [HideInInspector]
  public CardType activeType;
  [HideInInspector]
  public CardEffect activeCardEffect;
  [HideInInspector]
  public GameDirection gameDirection;
  [HideInInspector]
  public int stackCount;
  /// <summary>
  /// Count of steps this client has finished. Every RPC carries the sender's count, and its
  /// coroutine waits until the local count catches up, so increments must happen at the same points
  /// on every client.
  /// </summary>
  [HideInInspector]
  public int actionNumber = 0;
  /// <summary>
  /// Highest action number received in any RPC. While it is ahead of actionNumber, Update runs the
  /// game at five times normal speed so this client catches up.
  /// </summary>
  int currentNumber = 0;
  /// <summary>
  /// StartCardEffect indexes this list by the integer value of a CardEffectType. The load order in
  /// LoadEffect therefore has to line up with that enum.
  /// </summary>
  private List<CardEffect> cardEffects = new List<CardEffect>();
  /// <summary>
  /// Indexed by the integer value of a PlayerEffectType, in PlayerEffectAction and CallUNO, so the
  /// load order must match that enum.
  /// </summary>
  private List<PlayerEffect> playerEffects = new List<PlayerEffect>();
  /// <summary>
  /// Every card of the current deck. GetCard uses it to resolve card ids sent in RPCs, and it is
  /// cleared at each new round.
  /// </summary>
  private List<Card> allCards = new List<Card>();
  /// <summary>
  /// Seconds spent in the waiting state. It drives the progress bar and the master's start timeout.
  /// </summary>
  private float watingTime;
  /// <summary>
  /// Replaced in Awake by the integer Random.Range(7, 12), which gives a whole number from 7 to 11
  /// seconds.
  /// </summary>
  float maxWaitingTime = 10f;
  /// <summary>
  /// True while the settings window is open, so Escape can close it.
  /// </summary>
  bool isOnPopUp;

  public Button emojiButton;
  public EmoJiPanel emojiPanel;
  public Transform[] playerEmojiAnchors;

  /// <summary>
  /// Seed shared by all clients through OnReceivedStartDeal. The shuffle and the random colour
  /// given to an opening wild card then come out the same everywhere.
  /// </summary>
  int seed;

  /// <summary>
  /// Time.timeScale is global and survives scene loads, and both OnSettingWindow and Update change
  /// it, so it is reset here. LoadItem runs now so the piles exist before Start calls LoadCard.
  /// </summary>
  void Awake()
  {
    if (instance == null)
    {
      instance = this;
    }
    Time.timeScale = 1;
    maxWaitingTime = UnityEngine.Random.Range(7, 12);
    LoadItem();
  }

  /// <summary>
  /// Seconds since midnight when the app was paused and resumed. offNumber holds actionNumber at
  /// the pause, to tell whether any action was applied meanwhile.
  /// </summary>
  float timeOff;
  float timeOn;
  int offNumber;

  /// <summary>
  /// On pause online, the time is recorded and a master with another player present hands the
  /// master role to that player. SetupPlayerNotMaster then stops this client from driving AI seats.
  /// On resume, an absence over 10 seconds disconnects. Otherwise, if no action ran meanwhile, the
  /// absence is added to the active player's playTime, capped at Common.maxTime.
  /// </summary>
  private void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      if (RoomManager.instance.isOnline)
      {
        // Seconds since midnight. For example, 13:00:05 gives 46805.
        timeOff = (float)(System.DateTime.Now - System.DateTime.Today).TotalSeconds;
        offNumber = actionNumber;
        if (PhotonNetwork.isMasterClient)
        {
          if (PhotonNetwork.otherPlayers.Length > 0 && PhotonNetwork.otherPlayers[0] != null)
          {
            PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[0]);
            SetupPlayerNotMaster();
          }
        }
      }
    }
    else
    {
      if (RoomManager.instance.isOnline)
      {
        timeOn = (float)(System.DateTime.Now - System.DateTime.Today).TotalSeconds;
        float wasTime = timeOn - timeOff;
        Debug.Log(wasTime);
        // Example: paused at 100.0 and resumed at 112.5 gives wasTime 12.5, which is over 10, so
        // the client disconnects.
        if (wasTime > 10f)
        {
          RoomManager.instance.DisConnect();
        }
        else
        {
          // When no one else is in the room, only a Local active player's timer is advanced.
          if (PhotonNetwork.otherPlayers.Length == 0 || PhotonNetwork.otherPlayers[0] == null)
          {
            if (actionNumber == offNumber)
            {
              if (gameState == GameState.Playing || gameState == GameState.Pause)
              {
                if (activePlayer.playerType == PlayerType.Local)
                {
                  activePlayer.playTime = Mathf.Clamp(activePlayer.playTime + wasTime, 0f, Common.maxTime);
                }
              }
            }
          }
          else
          {
            if (actionNumber == offNumber)
            {
              if (gameState == GameState.Playing || gameState == GameState.Pause)
              {
                activePlayer.playTime = Mathf.Clamp(activePlayer.playTime + wasTime, 0f, Common.maxTime);
              }
            }
          }

        }
      }
    }
  }

  /// <summary>
  /// Runs only on the master, and only after the game has left the None and Waiting states. The
  /// departed player's seat becomes AILocal, and so does any AIRemote seat, so this client now
  /// drives every AI. Seat states are then reapplied so that only the active player is InTurn.
  /// </summary>
  public void SetupPlayerDIsconnect(PhotonPlayer player)
  {

    if (PhotonNetwork.isMasterClient)
    {
      if (gameState == GameState.None || gameState == GameState.Waiting)
      {
        return;
      }

      foreach (Player p in players)
      {
        if (p.photonId == player.ID)
        {
          p.playerType = PlayerType.AILocal;
        }
      }

      foreach (Player p in players)
      {
        if (p.playerType == PlayerType.AIRemote)
        {
          p.playerType = PlayerType.AILocal;
        }
      }

      if (activePlayer != null)
      {
        if (gameState == GameState.Playing || gameState == GameState.Pause)
        {
          foreach (Player p in players)
          {
            if (p != activePlayer)
            {
              p.SetState(PlayerState.Waiting);
            }
            else
            {
              p.SetState(PlayerState.InTurn);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Takes over AIRemote seats when this client holds the master role. The state refresh below runs
  /// on any client, master or not, once a game is in progress.
  /// </summary>
  public void SetupPlayerBeMaster()
  {
    if (PhotonNetwork.isMasterClient)
    {
      foreach (Player p in players)
      {

        if (p.playerType == PlayerType.AIRemote)
        {
          p.playerType = PlayerType.AILocal;
        }
      }
    }

    if (activePlayer != null)
    {
      if (gameState == GameState.Playing || gameState == GameState.Pause)
      {
        foreach (Player p in players)
        {
          if (p != activePlayer)
          {
            p.SetState(PlayerState.Waiting);
          }
          else
          {
            p.SetState(PlayerState.InTurn);
          }
        }
      }
    }
  }

  /// <summary>
  /// Reverse of SetupPlayerBeMaster. Local AI seats become remote so that this client no longer
  /// drives them.
  /// </summary>
  public void SetupPlayerNotMaster()
  {
    foreach (Player p in players)
    {
      if (p.playerType == PlayerType.AILocal)
      {
        p.playerType = PlayerType.AIRemote;
      }
    }
  }

  /// <summary>
  /// Chooses the prefabs from the two ApiManager settings, which handle the values 0 and 1. For any
  /// other value, turnDirection or the piles stay unassigned.
  /// </summary>
  void LoadItem()
  {
    if (ApiManager.instance.GetTurnDirection() == 0)
    {
      GameObject turnDirectionObject = Instantiate(Resources.Load("TurnDirection/TurnDirection_Basic")) as GameObject;
      turnDirection = turnDirectionObject.GetComponent<TurnDirection>();
    }
    else if (ApiManager.instance.GetTurnDirection() == 1)
    {
      GameObject turnDirectionObject = Instantiate(Resources.Load("TurnDirection/TurnDirection_Lobster")) as GameObject;
      turnDirection = turnDirectionObject.GetComponent<TurnDirection>();
    }

    if (ApiManager.instance.GetTheme() == 0)
    {
      GameObject discardObject = Instantiate(Resources.Load("DiscardPile/DiscardPile_Basic")) as GameObject;
      disCardPile = discardObject.GetComponentInChildren<DisCardPile>();
      GameObject drawCardObject = Instantiate(Resources.Load("DrawcardPile/DrawcardPile_Basic")) as GameObject;
      drawCardPile = drawCardObject.transform.GetComponentInChildren<DrawCardPile>();
    }
    else if (ApiManager.instance.GetTheme() == 1)
    {
      GameObject discardObject = Instantiate(Resources.Load("DiscardPile/DiscardPile_Monster")) as GameObject;
      disCardPile = discardObject.GetComponentInChildren<DisCardPile>();
      GameObject drawCardObject = Instantiate(Resources.Load("DrawcardPile/DrawcardPile_Monster")) as GameObject;
      drawCardPile = drawCardObject.transform.GetComponentInChildren<DrawCardPile>();
    }
  }

  /// <summary>
  /// Copies the room settings. This must run before LoadCard, LoadUI and LoadEffect, which read
  /// cardPack and matchType.
  /// </summary>
  void LoadRule()
  {
    isStackRule = RoomManager.instance.isStackRule;
    isChallengeRule = RoomManager.instance.isChallengeRule;
    cardPack = RoomManager.instance.cardPack;
    matchType = RoomManager.instance.matchType;
  }

  /// <summary>
  /// Uses the tutorial deck until the tutorial is passed, and otherwise a deck named after
  /// cardPack. The front and back templates are named after the deck's own cardPack. The draw pile
  /// is given deckData.cards itself rather than a copy.
  /// </summary>
  void LoadCard()
  {
    string deckPath = string.Empty;

    if (ApiManager.instance.IsTutorialPassed() == false)
    {
      deckPath = "Deck/Deck_Tutorial";
    }
    else
    {
      deckPath = "Deck/Deck_" + cardPack.ToString();
    }

    GameObject deckObject = Instantiate(Resources.Load(deckPath)) as GameObject;
    deckObject.name = "DeckObject";
    deckObject.transform.SetParent(transform);
    deckObject.transform.localPosition = new Vector3(0, 0, 0);

    deckData = deckObject.GetComponent<DeckData>();

    cardBackPrefab = Resources.Load("CardTemplate/CardTemplate_Back_" + deckData.cardPack) as GameObject;
    cardFrontPrefab = Resources.Load("CardTemplate/CardTemplate_" + deckData.cardPack) as GameObject;

    deckData.LoadCards();

    foreach (Card card in deckData.cards)
    {
      allCards.Add(card);
    }

    drawCardPile.cards = deckData.cards;
  }

  /// <summary>
  /// orthographicSize is half the view height, so width is half the view width. Example: size 5 on
  /// a 1920x1080 screen gives 8.89, placing seat 1 at x -6.39 and seat 3 at x 7.39.
  /// </summary>
  void LoadPosition()
  {
    float width = Camera.main.orthographicSize * Screen.width / Screen.height;
    players[1].transform.position = new Vector3(-width + 2.5f, 0.5f, 0);
    players[3].transform.position = new Vector3(+width - 1.5f, -1f, 0);
  }

  /// <summary>
  /// Online matches show the waiting window, and the tutorial hides the settings button. Every
  /// popup and action button starts hidden, and the match type label is set from matchType.
  /// </summary>
  void LoadUI()
  {
    if (RoomManager.instance.isOnline)
    {
      waitingWindow.gameObject.SetActive(true);
    }
    else
    {
      waitingWindow.gameObject.SetActive(false);
    }

    if (ApiManager.instance.IsTutorialPassed() == false)
    {
      settingButton.gameObject.SetActive(false);
    }
    else
    {
      settingButton.gameObject.SetActive(true);
    }

    settingWindow.SetActive(false);
    challengeButton.gameObject.SetActive(false);
    endGamePanel.gameObject.SetActive(false);
    endRoundPanel.gameObject.SetActive(false);
    skipButton.gameObject.SetActive(false);
    emojiPanel.gameObject.SetActive(false);

    if (matchType == MatchType.OneRound)
    {
      matchTypeText.text = "One Round";
    }
    else if (matchType == MatchType.ScoreLimit200)
    {
      matchTypeText.text = "Match Point: 250";
    }
    else if (matchType == MatchType.ScoreLimit300)
    {
      matchTypeText.text = "Match Point: 350";
    }
    else if (matchType == MatchType.ScoreLimit500)
    {
      matchTypeText.text = "Match Point: 500";
    }
  }

  /// <summary>
  /// offlineMode lets the PhotonNetwork calls used elsewhere work without a server. Each seat's
  /// photonId equals its index, 0 to 3. AI avatars come from the integer Random.Range(1, 8), so 1
  /// to 7.
  /// </summary>
  void LoadPlayerOffline()
  {
    PhotonNetwork.offlineMode = true;
    players[0].Load(0, 0, ApiManager.instance.GetAvatarId().ToString(), PlayerType.Local, ApiManager.instance.user.fullname, ApiManager.instance.GetLevel().ToString());

    for (int i = 1; i < 4; i++)
    {
      players[i].Load(i, i, UnityEngine.Random.Range(1, 8).ToString(), PlayerType.AILocal, "Boss" + i.ToString(), ApiManager.instance.GetAILevel().ToString());
    }
  }

  /// <summary>
  /// Only the master builds the table. Seats are filled in PhotonNetwork.playerList order, and
  /// empty ones get an AI with photonId 1000 plus the seat index and an avatar from 1 to 9.
  /// AllBuffered means players who join later also receive it.
  /// </summary>
  void LoadPlayerOnline()
  {
    if (PhotonNetwork.isMasterClient)
    {
      PlayerDataList playerList = new PlayerDataList();
      for (int i = 0; i < 4; i++)
      {
        PlayerData data = new PlayerData();

        if (PhotonNetwork.room.PlayerCount > i)
        {
          data.playerName = PhotonNetwork.playerList[i].CustomProperties["Fullname"].ToString();
          data.photonId = PhotonNetwork.playerList[i].ID;
          data.avatarId = PhotonNetwork.playerList[i].CustomProperties["AvatarId"].ToString();
          data.playerType = PlayerType.Remote;
          data.level = PhotonNetwork.playerList[i].CustomProperties["Level"].ToString();
        }
        else
        {
          data.playerName = RoomManager.instance.GetAIName();
          data.photonId = 1000 + i;
          data.avatarId = UnityEngine.Random.Range(1, 10).ToString();
          data.playerType = PlayerType.AILocal;
          data.level = ApiManager.instance.GetAILevel().ToString();
        }

        playerList.data.Add(data);
      }

      photonView.RPC("OnReceivedLoadPlayerOnline", PhotonTargets.AllBuffered, JsonUtility.ToJson(playerList));
    }
  }

  /// <summary>
  /// Rotates the table so the local player lands in seat 0, keeping the cyclic order the same on
  /// every client. On the master, the stored types stay as they are: humans Remote, AI AILocal.
  /// Other clients mark AI seats AIRemote. StartDeal then does nothing on non-master clients in
  /// online mode.
  /// </summary>
  [PunRPC]
  void OnReceivedLoadPlayerOnline(string data)
  {
    int localIndex = 0;
    PlayerDataList playerList = JsonUtility.FromJson<PlayerDataList>(data);
    List<PlayerData> list = playerList.data;
    for (int i = 0; i < list.Count; i++)
    {
      if (list[i].photonId == PhotonNetwork.player.ID)
      {
        localIndex = i;
      }
    }

    for (int i = 0; i < 4; i++)
    {
      // Example: localIndex 2 gives k = 2, 3, 0, 1 for seats 0 to 3.
      int k = localIndex + i;
      if (k >= 4)
      {
        k = k - 4;
      }
      if (i == 0)
      {
        players[i].Load(i, list[k].photonId, list[k].avatarId, PlayerType.Local, list[k].playerName, list[k].level);
      }
      else
      {
        if (PhotonNetwork.isMasterClient == true)
        {
          players[i].Load(i, list[k].photonId, list[k].avatarId, list[k].playerType, list[k].playerName, list[k].level);
        }
        else if (list[k].playerType == PlayerType.AILocal)
        {
          players[i].Load(i, list[k].photonId, list[k].avatarId, PlayerType.AIRemote, list[k].playerName, list[k].level);
        }
        else
        {
          players[i].Load(i, list[k].photonId, list[k].avatarId, PlayerType.Remote, list[k].playerName, list[k].level);
        }
      }
    }

    StartDeal();
  }

  /// <summary>
  /// Instantiates one effect object per name that Common returns for the pack, parents it here and
  /// stores it in order. Indexes in cardEffects and playerEffects follow that order.
  /// </summary>
  void LoadEffect()
  {
    string[] effectNames = Common.GetAllCardEffectType(cardPack);
    for (int i = 0; i < effectNames.Length; i++)
    {
      GameObject effectObject = Instantiate(Resources.Load("CardEffect/Effect_" + cardPack.ToString() + "_" + effectNames[i])) as GameObject;
      effectObject.name = "Effect_" + effectNames[i];
      effectObject.transform.SetParent(gameObject.transform);
      CardEffect cardEffect = effectObject.GetComponent<CardEffect>();
      cardEffects.Add(cardEffect);
    }

    string[] playerEffectNames = Common.GetAllPlayerEffectType(cardPack);
    for (int i = 0; i < playerEffectNames.Length; i++)
    {
      Debug.Log("PlayerEffect/Effect_Player_" + cardPack.ToString() + "_" + playerEffectNames[i]);
      GameObject playerEffectObject = Instantiate(Resources.Load("PlayerEffect/Effect_Player_" + cardPack.ToString() + "_" + playerEffectNames[i])) as GameObject;
      playerEffectObject.name = "Player_Effect_" + playerEffectNames[i];
      playerEffectObject.transform.SetParent(gameObject.transform);
      PlayerEffect playerEffect = playerEffectObject.GetComponent<PlayerEffect>();
      playerEffects.Add(playerEffect);
    }
  }

  /// <summary>
  /// The Load steps must run in this order. Offline, the deal starts at once. Online, Update starts
  /// the game once the room is full or the wait runs out.
  /// </summary>
  void Start()
  {
    gameState = GameState.Waiting;
    LoadRule();
    LoadCard();
    LoadUI();
    LoadPosition();
    LoadEffect();
    if (RoomManager.instance.isOnline == false)
    {
      LoadPlayerOffline();
      StartDeal();
    }
  }

  /// <summary>
  /// While waiting online, the master fills the bar against maxWaitingTime and starts the game when
  /// the room is full or the time is up. StartGame, the Loading state and closing the room happen
  /// together, so this fires once. Other clients only show progress against a fixed 15 seconds.
  /// </summary>
  void Update()
  {
    if (RoomManager.instance.isOnline == true && gameState == GameState.Waiting)
    {
      if (PhotonNetwork.isMasterClient)
      {
        watingTime += Time.deltaTime;
        waitingWindow.progress.fillAmount = watingTime / maxWaitingTime;
        if (PhotonNetwork.room.playerCount == PhotonNetwork.room.MaxPlayers || watingTime > maxWaitingTime)
        {
          StartGame();
          gameState = GameState.Loading;
          RoomManager.instance.CloseRoom();
          watingTime = 0;
        }
      }
      else
      {
        watingTime += Time.deltaTime;
        waitingWindow.progress.fillAmount = watingTime / 15f;
      }
    }

    // When RoomManager reports the connection as lost, a client still connected disconnects. A
    // client already disconnected also returns to the Home scene.
    if (RoomManager.instance.isOnline == true && RoomManager.instance.isConnected == false)
    {
      if (PhotonNetwork.connected)
      {
        RoomManager.instance.DisConnect();
      }
      else
      {
        RoomManager.instance.DisConnect();
        SceneManager.LoadScene("Home");
      }
    }

    // Escape closes the first open panel, checked in this order: notification, confirmation,
    // instruction, then the settings window.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (RoomManager.instance.notificationPanel != null)
      {
        RoomManager.instance.notificationPanel.Close();
      }
      else if (RoomManager.instance.confirmationPanel != null)
      {
        RoomManager.instance.confirmationPanel.Close();
      }
      else if (RoomManager.instance.instructionPanel != null)
      {
        RoomManager.instance.instructionPanel.Close();
      }
      else if (isOnPopUp)
      {
        OffSettingWindow();
      }
    }

    // Runs online play at 5x speed while queued actions are ahead of this client, and back at 1x
    // once it has caught up.
    if (RoomManager.instance.isOnline)
    {
      if (gameState == GameState.Playing || gameState == GameState.Pause)
      {
        if (actionNumber < currentNumber)
        {
          Time.timeScale = 5f;
        }
        else
        {
          Time.timeScale = 1f;
        }
      }
    }
  }

  /// <summary>
  /// The seeded shuffle and its sound run only after the tutorial, so the tutorial deck keeps its
  /// set order. Cards are then stacked from last to first, each 0.01 nearer the camera in z, with a
  /// tilt from the integer Random.Range(-5, 5), so -5 to 4 degrees. Finally the pile moves 2 units
  /// forward in z.
  /// </summary>
  void ShufferCard()
  {
    if (ApiManager.instance.IsTutorialPassed())
    {
      drawCardPile.Shuffer(seed);
      SoundManager.instance.PlaySoundName("Card_Shuffle");
    }

    int i = 0;
    for (int j = drawCardPile.cards.Count - 1; j > -1; j--)
    {
      Card card = drawCardPile.cards[j];
      card.SpawnBack();

      card.cardObject.transform.parent = drawCardPile.transform;

      float angle = UnityEngine.Random.Range(-5, 5);

      Vector3 pos = drawCardPile.transform.position + new Vector3(0, 0, i * -0.01f);
      Quaternion rot = Quaternion.Euler(0, 0, drawCardPile.transform.eulerAngles.z + angle);
      card.cardObject.SetPosition(pos, rot);
      card.cardObject.SetTarget(pos, rot, 10f);
      i = i + 1;
    }

    drawCardPile.transform.position = drawCardPile.transform.position + new Vector3(0, 0, -2);

    actionNumber++;
  }

  /// <summary>
  /// Deals Common.playerCardNumber cards to each of the four seats in turn, starting at initTurn.
  /// Cards are read by index and removed only after the loop, because removing inside it would
  /// shift the indexes being read. The deck then rotates to each seat's facing, only the local hand
  /// is turned face-up, the top card opens the discard pile and the first turn begins.
  /// </summary>
  IEnumerator DealCards()
  {
    Debug.Log("DealCard1");
    List<Card> removeList = new List<Card>();

    yield return new WaitForSeconds(0.5f);

    for (int i = 0; i < Common.playerCardNumber * 4f; i++)
    {
      // Example: initTurn 3 and i = 5 give (3 + 1) % 4 = 0, so cards go to seats 3, 0, 1, 2, 3, 0
      // and so on.
      int id = (initTurn + i % 4) % 4;
      // The pile jerks slightly toward the receiving seat: down for seat 0, left for 1, up for 2
      // and right for 3.
      Vector3 deckTarget = drawCardPile.originalDrawCardPilePosition;
      if (id == 0)
      {
        deckTarget += new Vector3(0f, UnityEngine.Random.Range(-0.8f, -0.3f), 0f);
      }
      else if (id == 1)
      {
        deckTarget += new Vector3(UnityEngine.Random.Range(-0.8f, -0.3f), 0f, 0f);
      }
      else if (id == 2)
      {
        deckTarget += new Vector3(0f, UnityEngine.Random.Range(0.3f, 0.8f), 0f);
      }
      else if (id == 3)
      {
        deckTarget += new Vector3(UnityEngine.Random.Range(0.3f, 0.8f), 0f, 0f);
      }

      Player player = players[id];
      Card card = drawCardPile.cards[i];
      player.cards.Add(card);
      card.player = player;

      card.cardObject.transform.parent = player.transform;
      removeList.Add(card);

      float angle = UnityEngine.Random.Range(-60, 60);
      Quaternion targetRot = Quaternion.Euler(0, 0, card.cardObject.transform.eulerAngles.z + angle);
      Vector3 targetPos = player.transform.position + new Vector3(0, 0, i * -0.01f);
      card.cardObject.SetTarget(targetPos, targetRot, 10f);
      SoundManager.instance.PlaySoundName("Throw");
      yield return StartCoroutine(ObjectMoveTime(drawCardPile.gameObject, deckTarget, 0.2f));
    }

    actionNumber++;

    foreach (Card r in removeList)
    {
      drawCardPile.cards.Remove(r);
    }

    Debug.Log("DealCard2");

    yield return new WaitForSeconds(0.5f);
    SoundManager.instance.PlaySoundName("Card_Play");
    StartCoroutine(ObjectMoveTime(drawCardPile.gameObject, drawCardPile.originalDrawCardPilePosition, 0.1f));
    StartCoroutine(ObjectRotateTime(drawCardPile.gameObject, drawCardPile.originalDrawCardPileRotation, 0.1f));

    yield return new WaitForSeconds(1f);

    actionNumber++;

    SoundManager.instance.PlaySoundName("Card_Shuffle");

    // Seats 0 and 2 hold their cards near 0 degrees, seat 1 near 90 and seat 3 near -90, each with
    // up to 3 degrees of jitter.
    foreach (Card card in players[0].cards)
    {
      Quaternion rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(-3f, 3f)));
      card.cardObject.SetTarget(rot, 15f);
    }

    foreach (Card card in players[1].cards)
    {
      Quaternion rot = Quaternion.Euler(new Vector3(0, 0, 90 + UnityEngine.Random.Range(-3f, 3f)));
      card.cardObject.SetTarget(rot, 15f);
    }

    foreach (Card card in players[2].cards)
    {
      Quaternion rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(-3f, 3f)));
      card.cardObject.SetTarget(rot, 15f);
    }

    foreach (Card card in players[3].cards)
    {
      Quaternion rot = Quaternion.Euler(new Vector3(0, 0, -90 + UnityEngine.Random.Range(-3f, 3f)));
      card.cardObject.SetTarget(rot, 15f);
    }

    Debug.Log("DealCard3");

    // Only seat 0, the local player, gets face-up cards, one per frame.
    foreach (Card card in players[0].cards)
    {
      card.SpawnCard();
      card.cardObject.transform.parent = players[0].transform;
      yield return new WaitForEndOfFrame();
    }

    yield return new WaitForSeconds(0.5f);

    actionNumber++;

    SoundManager.instance.PlaySoundName("Card_Arrange");

    foreach (Player p in players)
    {
      p.ArrangeCard();
    }

    yield return new WaitForSeconds(0.5f);

    actionNumber++;

    Debug.Log("DealCard4");

    // The top remaining card opens the discard pile. If it has no colour, a colour is drawn after
    // seeding Random with the shared seed, so every client gives the opening card the same colour.
    activeCard = drawCardPile.cards[0];
    drawCardPile.cards.Remove(activeCard);
    disCardPile.cards.Add(activeCard);

    activeCard.SpawnCard();
    activeType = activeCard.cardType;
    activeColor = activeCard.cardColor;
    if (activeColor == CardColor.None)
    {
      UnityEngine.Random.InitState(seed);
      CardColor randomColor = (CardColor)UnityEngine.Random.Range(0, 4);
      activeColor = randomColor;
      activeCard.SetColor(randomColor);
    }
    lastActiveColor = activeColor;

    activeCard.cardObject.transform.position = drawCardPile.transform.position + new Vector3(0, 0, -4);

    Quaternion rot1 = Quaternion.Euler(0, 0, activeCard.cardObject.transform.eulerAngles.z + UnityEngine.Random.Range(-60, 60));
    Vector3 pos1 = disCardPile.anchor.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), disCardPile.cards.Count * -0.01f);
    activeCard.cardObject.SetTarget(pos1, rot1, 15f);
    activeCard.cardObject.transform.parent = disCardPile.anchor;

    Debug.Log("DealCard5");

    gameState = GameState.Playing;
    // The first player is found by the photonId of seat initTurn. Every other seat waits.
    activePlayer = GetPlayer(players[initTurn].photonId);
    foreach (Player p in players)
    {
      if (p != activePlayer)
      {
        p.SetState(PlayerState.Waiting);
      }
      else
      {
        p.SetState(PlayerState.InTurn);
      }
    }

    actionNumber++;
  }

  #region Online

  /// <summary>
  /// AllBufferedViaServer routes the call through the server to the sender too, so the master
  /// handles it in the same order as everyone else.
  /// </summary>
  public void StartGame()
  {
    photonView.RPC("OnReceivedStartGame", PhotonTargets.AllBufferedViaServer);
  }

  /// <summary>
  /// Every client enters Loading. Only the master's LoadPlayerOnline sends the seat table.
  /// </summary>
  [PunRPC]
  void OnReceivedStartGame()
  {
    gameState = GameState.Loading;
    actionNumber++;
    settingWindow.gameObject.SetActive(false);
    LoadPlayerOnline();
  }

  /// <summary>
  /// Picks the starting seat and a seed from 1 to 999; the tutorial always starts at seat 1.
  /// Online, only the master sends, together with its PhotonNetwork.time so receivers can line up
  /// the start.
  /// </summary>
  public void StartDeal()
  {
    if (RoomManager.instance.confirmationPanel != null)
    {
      RoomManager.instance.confirmationPanel.Close();
    }

    int startId = UnityEngine.Random.Range(0, players.Length);
    if (ApiManager.instance.IsTutorialPassed() == false)
    {
      startId = 1;
    }

    int seed = UnityEngine.Random.Range(1, 1000);

    if (RoomManager.instance.isOnline == true)
    {
      if (PhotonNetwork.isMasterClient)
      {
        photonView.RPC("OnReceivedStartDeal", PhotonTargets.AllBuffered, seed, players[startId].photonId, PhotonNetwork.time, actionNumber);
      }
    }
    else
    {
      OnReceivedStartDeal(seed, players[startId].photonId, 0, actionNumber);
    }
  }

  /// <summary>
  /// Every client starts about 2 seconds after the send time, clamped to 0 to 100 seconds. Example:
  /// sent at 500.0 and received at 500.3 gives a 1.7 second wait.
  /// </summary>
  [PunRPC]
  void OnReceivedStartDeal(int s, int playerID, double t, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    for (int i = 0; i < players.Length; i++)
    {
      if (players[i].photonId == playerID)
      {
        initTurn = i;
      }
    }

    seed = s;
    float time = Mathf.Clamp((float)t + 2f - (float)PhotonNetwork.time, 0f, 100f);
    StartCoroutine(StartGameCouroutine(time));
  }

  /// <summary>
  /// The tutorial's first instruction panel opens before the wait. The game always begins
  /// clockwise, and the deal coroutine is awaited before the final count step.
  /// </summary>
  IEnumerator StartGameCouroutine(float t)
  {
    if (ApiManager.instance.IsTutorialPassed() == false)
    {
      RoomManager.instance.OnInstructionPanel(0);
    }

    yield return new WaitForSeconds(t);

    waitingWindow.gameObject.SetActive(false);
    SoundManager.instance.PlayMusicName("BGM_Sea", 1, true);

    gameDirection = GameDirection.ClockWise;
    ShufferCard();
    yield return StartCoroutine(DealCards());

    actionNumber++;
  }

  /// <summary>
  /// Normally passes the turn to GetNextPlayer. A player with the Discard effect keeps the turn,
  /// and the hand is not rearranged. The master then broadcasts the new active player with its
  /// clock, so every turn timer starts from the same moment.
  /// </summary>
  public void EndPlayerTurn()
  {
    skipButton.gameObject.SetActive(false);
    challengeButton.gameObject.SetActive(false);

    if (gameState != GameState.EndGame)
    {
      gameState = GameState.Playing;
    }

    Player p = activePlayer;

    if (activePlayer.playerEffect != PlayerEffectType.Discard)
    {
      activePlayer = GetNextPlayer();
    }

    foreach (Player player in players)
    {
      if (player != activePlayer)
      {
        player.SetState(PlayerState.Waiting);
      }
      else
      {
        player.SetState(PlayerState.InTurn);
      }
    }

    if (activePlayer.playerEffect != PlayerEffectType.Discard)
    {
      p.ArrangeCard();
    }

    SoundManager.instance.PlaySoundName("NextTurn");
    actionNumber++;

    if (RoomManager.instance.isOnline)
    {
      if (PhotonNetwork.isMasterClient)
      {
        photonView.RPC("OnReceivedSynTime", PhotonTargets.AllBuffered, activePlayer.photonId, PhotonNetwork.time, actionNumber);
      }
    }
  }

  [PunRPC]
  void OnReceivedSynTime(int playerId, double t, int number)
  {
    StartCoroutine(OnReceivedSynTimeCoroutine(playerId, t, number));
  }

  /// <summary>
  /// Waits for this client to reach the same step, then sets the timer to the time since the master
  /// sent. Example: sent at 800.0 and applied at 800.4 gives playTime 0.4.
  /// </summary>
  IEnumerator OnReceivedSynTimeCoroutine(int playerId, double t, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }
    GetPlayer(playerId).playTime = (float)(PhotonNetwork.time - t);
  }

  /// <summary>
  /// Sends the sender's gameDirection along, and PlayCardCoroutine applies it before changing
  /// anything else.
  /// </summary>
  public void PlayerPlayCard(int playerId, int cardId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedPlayerPlayCard", PhotonTargets.AllBuffered, playerId, cardId, gameDirection, actionNumber);
    }
    else
    {
      OnReceivedPlayerPlayCard(playerId, cardId, gameDirection, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedPlayerPlayCard(int playerId, int cardId, GameDirection turn, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(PlayCardCoroutine(playerId, cardId, turn, number));
  }

  public void PlayerSkip(int playerId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedPlayerSkip", PhotonTargets.AllBuffered, playerId, actionNumber);
    }
    else
    {
      OnReceivedPlayerSkip(playerId, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedPlayerSkip(int playerId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(OnReceivedPlayerSkipCoroutine(playerId, number));
  }

  /// <summary>
  /// Clears a pending Discard effect first, so that EndPlayerTurn moves on to the next player
  /// instead of keeping the turn here.
  /// </summary>
  IEnumerator OnReceivedPlayerSkipCoroutine(int playerId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }

    Player player = GetPlayer(playerId);

    if (player.playerEffect == PlayerEffectType.Discard)
    {
      player.playerEffect = PlayerEffectType.None;
    }

    actionNumber++;
    EndPlayerTurn();
  }

  public void PlayerDrawCard(int playerId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedPlayerDrawCard", PhotonTargets.AllBuffered, playerId, actionNumber);
    }
    else
    {
      OnReceivedPlayerDrawCard(playerId, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedPlayerDrawCard(int playerId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }
    StartCoroutine(OnReceivedPlayerDrawCardCoroutine(playerId, number));
  }

  /// <summary>
  /// A null card means the draw pile is empty, and the round ends. Otherwise a Local player's hand
  /// is rearranged and suggestions are refreshed; drawing does not end the turn here.
  /// </summary>
  IEnumerator OnReceivedPlayerDrawCardCoroutine(int playerId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }
    Card newCard = drawCardPile.DrawCard(GetPlayer(playerId));

    actionNumber++;

    if (newCard == null)
    {
      EndGame();
    }
    else
    {
      if (GetPlayer(playerId).playerType == PlayerType.Local)
      {
        GetPlayer(playerId).ArrangeCard();
        GetPlayer(playerId).SuggestionCards();
      }
    }
  }

  public void PlayerChallenge(int playerId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedPlayerChallenge", PhotonTargets.AllBuffered, playerId, actionNumber);
    }
    else
    {
      OnReceivedPlayerChallenge(playerId, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedPlayerChallenge(int playerId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(OnReceivedPlayerChallengeCoroutine(playerId, number));
  }

  /// <summary>
  /// Hands the challenge to the player object after earlier actions are applied, then counts one
  /// step.
  /// </summary>
  IEnumerator OnReceivedPlayerChallengeCoroutine(int playerId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }
    GetPlayer(playerId).Challenge();

    actionNumber++;
  }

  /// <summary>
  /// Routed through the server to all clients, the sender included, like StartGame.
  /// </summary>
  public void PlayerTimeOut(int playerId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedPlayerTimeOut", PhotonTargets.AllBufferedViaServer, playerId, actionNumber);
    }
    else
    {
      OnReceivedPlayerTimeOut(playerId, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedPlayerTimeOut(int playerId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(OnReceivedPlayerTimeOutCoroutine(playerId, number));
  }

  /// <summary>
  /// Player.TimeOut runs only once this client has caught up to the sender's step.
  /// </summary>
  IEnumerator OnReceivedPlayerTimeOutCoroutine(int playerId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }
    GetPlayer(playerId).TimeOut();
  }

  public void SetCardColor(CardColor color)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedSetCardColor", PhotonTargets.AllBuffered, (int)color, actionNumber);
    }
    else
    {
      OnReceivedSetCardColor((int)color, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedSetCardColor(int colorId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(OnReceivedSetCardColorCoroutine(colorId, number));
  }

  /// <summary>
  /// Falls back to the top draw card when there is no active card yet. The previous colour is saved
  /// unless it is None. A running card effect is told which colour was chosen.
  /// </summary>
  IEnumerator OnReceivedSetCardColorCoroutine(int colorId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }

    if (activeCard == null)
    {
      activeCard = drawCardPile.cards[0];
    }

    CardColor color = (CardColor)colorId;
    if (activeColor != CardColor.None)
    {
      lastActiveColor = activeColor;
    }

    activeColor = color;
    activeCard.SetColor(color);
    if (activeCardEffect != null)
    {
      activeCardEffect.OnReceivedSellect(colorId);
    }
  }

  /// <summary>
  /// The button sound plays only on the pressing client. The action itself is broadcast.
  /// </summary>
  public void OnDraw(int playerId)
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedOnDraw", PhotonTargets.AllBuffered, playerId, actionNumber);
    }
    else
    {
      OnReceivedOnDraw(playerId, actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedOnDraw(int playerId, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(OnReceivedOnDrawCoroutine(playerId, number));
  }

  /// <summary>
  /// Resets the player's timer, fires whatever effect is pending on that player, and clears any
  /// stack or challenge offer.
  /// </summary>
  IEnumerator OnReceivedOnDrawCoroutine(int playerId, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }

    Player p = GetPlayer(playerId);

    p.playTime = 0f;
    CastPlayerEffect(p, p.playerEffect);

    if (isStackRule)
    {
      p.PlayerOffStack();
    }

    if (isChallengeRule)
    {
      p.PlayerOffChallenge();
    }
    actionNumber++;
  }

  /// <summary>
  /// Online, only the master sends, so each effect is applied once for all clients even when
  /// several clients call this.
  /// </summary>
  public void CastPlayerEffect(Player p, PlayerEffectType effectName)
  {
    if (RoomManager.instance.isOnline == true)
    {
      if (PhotonNetwork.isMasterClient == true)
      {
        photonView.RPC("OnReceviedCastPlayerEffect", PhotonTargets.AllBuffered, p.photonId, effectName, actionNumber);
      }
    }
    else
    {
      OnReceviedCastPlayerEffect(p.photonId, effectName, actionNumber);
    }
  }

  [PunRPC]
  void OnReceviedCastPlayerEffect(int playerId, PlayerEffectType effectName, int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(PlayerEffectAction(GetPlayer(playerId), effectName, number));
  }

  /// <summary>
  /// Online, only the master's call starts the next round.
  /// </summary>
  public void ContinueRound()
  {
    if (RoomManager.instance.isOnline == true)
    {
      if (PhotonNetwork.isMasterClient == true)
      {
        photonView.RPC("OnReceivedCointinueRound", PhotonTargets.AllBuffered, actionNumber);
      }
    }
    else
    {
      OnReceivedCointinueRound(actionNumber);
    }
  }

  [PunRPC]
  void OnReceivedCointinueRound(int number)
  {
    if (currentNumber < number)
    {
      currentNumber = number;
    }

    StartCoroutine(LoadNewRound(number));
  }

  /// <summary>
  /// Leaves the room when online, then reloads the current scene for a fresh match.
  /// </summary>
  public void ContinueGame()
  {
    if (RoomManager.instance.isOnline == true)
    {
      RoomManager.instance.LeaveRoom();
    }
    Scene scene = SceneManager.GetActiveScene();
    SceneManager.LoadScene(scene.name);
  }

  public void OnEmoji(int playerId, int emojiId)
  {
    if (RoomManager.instance.isOnline == true)
    {
      photonView.RPC("OnReceivedOnEmoji", PhotonTargets.AllBuffered, playerId, emojiId);
    }
    else
    {
      OnReceivedOnEmoji(playerId, emojiId);
    }
  }

  [PunRPC]
  void OnReceivedOnEmoji(int playerId, int emojiId)
  {
    StartCoroutine(OnEmojiCouroutine(playerId, emojiId));

  }

  /// <summary>
  /// Finds the seat of the sender; an unknown id falls back to seat 0. Clears that seat's anchor,
  /// then shows the emoji prefab there for 2 seconds.
  /// </summary>
  IEnumerator OnEmojiCouroutine(int playerId, int emojiId)
  {
    int id = 0;
    for (int i = 0; i < players.Length; i++)
    {
      if (players[i].photonId == playerId)
      {
        id = i;
      }
    }

    for (int i = 0; i < playerEmojiAnchors[id].childCount; i++)
    {
      Destroy(playerEmojiAnchors[id].GetChild(i).gameObject);
    }

    GameObject go = Instantiate(Resources.Load("Emoji/Emoji_Lump_" + emojiId.ToString())) as GameObject;
    go.name = "Emoji";
    go.transform.SetParent(playerEmojiAnchors[id]);
    go.transform.localPosition = new Vector3(0, 0, 0);
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;

    yield return new WaitForSeconds(2f);
    Destroy(go);
  }
  #endregion

  #region Player

  /// <summary>
  /// Linear search of the current deck by card id. Returns null when no card matches.
  /// </summary>
  Card GetCard(int id)
  {
    foreach (Card card in allCards)
    {
      if (card.id == id)
      {
        return card;
      }
    }

    return null;
  }

  /// <summary>
  /// Matches on photonId, which holds the seat index offline and the Photon actor id or 1000-plus
  /// AI id online. Returns null if no seat matches.
  /// </summary>
  Player GetPlayer(int id)
  {
    foreach (Player p in players)
    {
      if (p.photonId == id)
      {
        return p;
      }
    }
    return null;
  }

  public Player GetLocalPlayer()
  {
    foreach (Player p in players)
    {
      if (p.playerType == PlayerType.Local)
      {
        return p;
      }
    }
    return null;
  }

  /// <summary>
  /// One seat along gameDirection, wrapping around the ends. Example with 4 seats: seat 3 clockwise
  /// gives 0, seat 0 counter-clockwise gives 3. Returns null if activePlayer is not seated.
  /// </summary>
  public Player GetNextPlayer()
  {
    for (int i = 0; i < players.Length; i++)
    {
      if (players[i] == activePlayer)
      {
        if (gameDirection == GameDirection.ClockWise)
        {
          if (i == players.Length - 1)
          {
            return players[0];
          }
          else
          {
            return players[i + 1];
          }
        }
        else
        {
          if (i == 0)
          {
            return players[players.Length - 1];
          }
          else
          {
            return players[i - 1];
          }
        }
      }
    }

    return null;
  }

  /// <summary>
  /// The opposite of GetNextPlayer: one seat against gameDirection, with the same wrapping.
  /// </summary>
  public Player GetBackPlayer()
  {
    for (int i = 0; i < players.Length; i++)
    {
      if (players[i] == activePlayer)
      {
        if (gameDirection == GameDirection.ClockWise)
        {
          if (i == 0)
          {
            return players[players.Length - 1];
          }
          else
          {
            return players[i - 1];
          }
        }
        else
        {
          if (i == players.Length - 1)
          {
            return players[0];
          }
          else
          {
            return players[i + 1];
          }
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Two seats along gameDirection. Example with 4 seats: clockwise, seat 2 gives 0 and seat 3
  /// gives 1; counter-clockwise, seat 1 gives 3.
  /// </summary>
  public Player GetNextNextPlayer()
  {
    for (int i = 0; i < players.Length; i++)
    {
      if (players[i] == activePlayer)
      {
        if (gameDirection == GameDirection.ClockWise)
        {
          if (i == players.Length - 2)
          {
            return players[0];
          }
          else if (i == players.Length - 1)
          {
            return players[1];
          }
          else
          {
            return players[i + 2];
          }
        }
        else
        {
          if (i == 0)
          {
            return players[players.Length - 2];
          }
          else if (i == 1)
          {
            return players[players.Length - 1];
          }
          else
          {
            return players[i - 2];
          }
        }
      }
    }
    return null;
  }

  #endregion


  /// <summary>
  /// Applies a played card once this client has reached its step. It takes the sender's direction,
  /// lifts the card toward the camera, shows it, pauses play and records the active card, type and
  /// colour. The card then moves into the discard pile with a spin of up to ±720 degrees. After 0.5
  /// seconds the card effect starts and the player's UNO state is checked.
  /// </summary>
  IEnumerator PlayCardCoroutine(int playerId, int cardId, GameDirection turn, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }

    Player player = GetPlayer(playerId);
    Card card = GetCard(cardId);
    gameDirection = turn;
    card.cardObject.transform.position = card.cardObject.transform.position + new Vector3(0, 0f, -2.0f);
    card.SpawnCard();
    gameState = GameState.Pause;
    activeCard = card;
    activeType = card.cardType;
    if (activeColor != CardColor.None)
    {
      lastActiveColor = activeColor;
    }

    activeColor = card.cardColor;

    player.playTime = 0f;

    SoundManager.instance.PlaySoundName("Card_Play");

    player.cards.Remove(card);
    disCardPile.cards.Add(card);

    player.ArrangeCard();

    card.cardStatus = CardStatus.InActive;
    Quaternion targetRot = Quaternion.Euler(0, 0, card.cardObject.transform.eulerAngles.z + UnityEngine.Random.Range(-720, 720));
    Vector3 targetPos = disCardPile.anchor.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), disCardPile.cards.Count * -0.01f);
    card.cardObject.SetTarget(targetPos, targetRot, 10f);
    card.cardObject.transform.parent = disCardPile.anchor;
    disCardPile.PlayCard();

    card.cardStatus = CardStatus.InActive;

    yield return new WaitForSeconds(0.5f);

    actionNumber++;

    StartCardEffect(player, card, targetPos, targetRot);
    player.CheckUNO();
  }

  /// <summary>
  /// A pending stack is resolved first. The effect index comes from enum names: Discard and
  /// DrawColor add the active colour, for example "Discard_Red"; Reverse adds the integer value of
  /// gameDirection; other action cards use their type name. Cards with no effect, or a player
  /// already in Discard mode, go straight to CheckRulePlay. Otherwise the effect animation plays
  /// and EndCardEffect continues the turn.
  /// </summary>
  private void StartCardEffect(Player p, Card c, Vector3 pos, Quaternion rot)
  {
    int effect = -1;

    if (p.isStack)
    {
      instance.CastPlayerEffect(p, PlayerEffectType.Stacking);
      p.playerEffect = PlayerEffectType.None;
      p.PlayerOffStack();
    }

    if (c.cardType == CardType.Discard || c.cardType == CardType.DrawColor)
    {
      effect = (int)(CardEffectType)Enum.Parse(typeof(CardEffectType), c.cardType + "_" + activeColor.ToString());
    }
    else if (c.cardType == CardType.Reverse)
    {
      effect = (int)(CardEffectType)Enum.Parse(typeof(CardEffectType), c.cardType + "_" + ((int)gameDirection).ToString());
    }
    else if (c.cardType == CardType.Wild || c.cardType == CardType.WildDraw4 || c.cardType == CardType.Draw2 || c.cardType == CardType.Skip)
    {
      effect = (int)(CardEffectType)Enum.Parse(typeof(CardEffectType), c.cardType.ToString());
    }

    if (p.playerEffect == PlayerEffectType.Discard)
    {
      effect = -1;
    }

    if (effect >= 0)
    {
      if (c.cardType == CardType.Discard)
      {
        // Discard effects play over the player. Every other effect plays over the card's landing
        // spot.
        cardEffects[effect].transform.position = p.transform.position + new Vector3(0, 0, -5);
        cardEffects[effect].transform.rotation = p.transform.rotation;
      }
      else
      {
        cardEffects[effect].transform.position = pos + new Vector3(0, 0, -5);
        cardEffects[effect].transform.rotation = Quaternion.identity;
      }

      cardEffects[effect].OnEffect();
      activeCardEffect = cardEffects[effect];
    }
    else
    {
      CheckRulePlay(p, c);
    }
  }

  /// <summary>
  /// Continues the turn with the current active player and card, as CheckRulePlay needs them.
  /// </summary>
  public void EndCardEffect()
  {
    CheckRulePlay(activePlayer, activeCard);
  }

  /// <summary>
  /// Ends the round if any hand is empty. Otherwise it resets the stack unless a draw card was
  /// played, marks the next player (or, for Discard, the current one) with the card's effect, and
  /// ends the turn. Marked effects fire when that player acts, through OnDraw.
  /// </summary>
  void CheckRulePlay(Player p, Card c)
  {
    if (CheckEndGame()) return;

    if (gameState != GameState.EndGame)
    {
      if (c.cardType != CardType.Draw2 && c.cardType != CardType.WildDraw4)
      {
        stackCount = 0;
      }

      if (c.cardType == CardType.Discard || p.playerEffect == PlayerEffectType.Discard)
      {
        Discard();
      }
      else if (c.cardType == CardType.Skip)
      {
        Skip();
      }
      else if (c.cardType == CardType.Reverse)
      {
        Revert();
      }
      else if (c.cardType == CardType.Draw2)
      {
        Draw2();
      }
      else if (c.cardType == CardType.Wild)
      {
        Wild();
      }
      else if (c.cardType == CardType.WildDraw4)
      {
        WildDraw4();
      }
      else if (c.cardType == CardType.DrawColor)
      {
        DrawColor();
      }

      actionNumber++;

      EndPlayerTurn();
    }
  }

  /// <summary>
  /// True as soon as any seat holds no cards, in which case EndGame is called before returning.
  /// </summary>
  bool CheckEndGame()
  {
    bool isEndGame = false;
    foreach (Player p in players)
    {
      if (p.cards.Count == 0)
      {
        isEndGame = true;
        break;
      }
    }

    if (isEndGame)
    {
      EndGame();
    }

    return isEndGame;
  }

  /// <summary>
  /// Waits for its step, then pauses play and clears the player's effect unless it is Discard. With
  /// the stack rule, draw effects are multiplied by stackCount: Draw2 with stackCount 3 becomes
  /// "Draw6", and Draw4 with stackCount 2 becomes "Draw8". DrawColor becomes DrawColor plus the
  /// active colour. After the animation, draw effects draw and then end the turn. Skip ends the
  /// turn directly. Other effects only animate.
  /// </summary>
  IEnumerator PlayerEffectAction(Player p, PlayerEffectType effectName, int number)
  {
    while (actionNumber < number)
    {
      yield return new WaitForEndOfFrame();
    }
    gameState = GameState.Pause;
    if (effectName != PlayerEffectType.Discard)
    {
      p.playerEffect = PlayerEffectType.None;
    }

    if (isStackRule)
    {
      if (effectName == PlayerEffectType.Draw2 && stackCount > 1)
      {
        effectName = (PlayerEffectType)Enum.Parse(typeof(PlayerEffectType), "Draw" + (2 * stackCount).ToString());
      }
      else if (effectName == PlayerEffectType.Draw4 && stackCount > 1)
      {
        effectName = (PlayerEffectType)Enum.Parse(typeof(PlayerEffectType), "Draw" + (4 * stackCount).ToString());
      }
    }

    if (effectName == PlayerEffectType.DrawColor)
    {
      effectName = (PlayerEffectType)Enum.Parse(typeof(PlayerEffectType), effectName + "_" + activeColor.ToString());
      Debug.Log(effectName);
    }

    int playerEffectId = (int)effectName;

    if (playerEffectId >= 0)
    {
      if (effectName == PlayerEffectType.Challenge || effectName == PlayerEffectType.Stacking || effectName == PlayerEffectType.TimeOut)
      {
        // Challenge, Stacking and TimeOut play at the centre of the table. Every other effect
        // plays over the player.
        playerEffects[playerEffectId].transform.position = new Vector3(0, 0, -5);
      }
      else
      {
        playerEffects[playerEffectId].transform.position = p.transform.position + new Vector3(0, 0, -5);
      }

      playerEffects[playerEffectId].transform.rotation = Quaternion.identity;
      playerEffects[playerEffectId].OnEffect(p, effectName);
    }

    yield return new WaitForSeconds(0.5f);

    if (effectName == PlayerEffectType.Draw2)
    {
      yield return StartCoroutine(DrawCard(p, 2, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw4)
    {
      yield return StartCoroutine(DrawCard(p, 4, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw6)
    {
      yield return StartCoroutine(DrawCard(p, 6, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw8)
    {
      yield return StartCoroutine(DrawCard(p, 8, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw10)
    {
      yield return StartCoroutine(DrawCard(p, 10, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw12)
    {
      yield return StartCoroutine(DrawCard(p, 12, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw14)
    {
      yield return StartCoroutine(DrawCard(p, 14, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.Draw16)
    {
      yield return StartCoroutine(DrawCard(p, 16, true));
      stackCount = 0;
    }
    else if (effectName == PlayerEffectType.DrawColor_Red)
    {
      yield return StartCoroutine(DrawCardColor(p, CardColor.Red));
    }
    else if (effectName == PlayerEffectType.DrawColor_Blue)
    {
      yield return StartCoroutine(DrawCardColor(p, CardColor.Blue));
    }
    else if (effectName == PlayerEffectType.DrawColor_Green)
    {
      yield return StartCoroutine(DrawCardColor(p, CardColor.Green));
    }
    else if (effectName == PlayerEffectType.DrawColor_Yellow)
    {
      yield return StartCoroutine(DrawCardColor(p, CardColor.Yellow));
    }
    else if (effectName == PlayerEffectType.Skip)
    {
      actionNumber++;
      stackCount = 0;
      EndPlayerTurn();
    }
  }

  /// <summary>
  /// Only marks the next player. The turn is skipped when that player's effect fires.
  /// </summary>
  void Skip()
  {
    GetNextPlayer().playerEffect = PlayerEffectType.Skip;
  }

  /// <summary>
  /// Flips the direction and updates the on-screen indicator to match.
  /// </summary>
  void Revert()
  {
    if (gameDirection == GameDirection.ClockWise)
    {
      gameDirection = GameDirection.CounterClockWise;
      turnDirection.ChangeDirection(gameDirection);
    }
    else
    {
      gameDirection = GameDirection.ClockWise;
      turnDirection.ChangeDirection(gameDirection);
    }
  }

  void Wild()
  {
  }

  /// <summary>
  /// With the stack rule, each Draw2 adds 1 to stackCount, which PlayerEffectAction uses to
  /// multiply the draw.
  /// </summary>
  void Draw2()
  {
    if (isStackRule)
    {
      stackCount++;
    }
    GetNextPlayer().playerEffect = PlayerEffectType.Draw2;
  }

  void WildDraw4()
  {
    if (isStackRule)
    {
      stackCount++;
    }

    GetNextPlayer().playerEffect = PlayerEffectType.Draw4;
  }

  /// <summary>
  /// Marks the current player, so EndPlayerTurn keeps the turn with them.
  /// </summary>
  void Discard()
  {
    activePlayer.playerEffect = PlayerEffectType.Discard;
  }

  void DrawColor()
  {
    GetNextPlayer().playerEffect = PlayerEffectType.DrawColor;
  }

  /// <summary>
  /// Plays the UNO call effect at the table centre for the active player. It is not sent over the
  /// network from here.
  /// </summary>
  public void CallUNO()
  {
    playerEffects[(int)PlayerEffectType.CallUNO].transform.position = new Vector3(0, 0, -5);
    playerEffects[(int)PlayerEffectType.CallUNO].transform.rotation = Quaternion.identity;
    playerEffects[(int)PlayerEffectType.CallUNO].OnEffect(activePlayer, PlayerEffectType.CallUNO);
  }

  /// <summary>
  /// Shows the timeout effect, then draws n cards and ends the turn. The stack and challenge offers
  /// are cleared on activePlayer.
  /// </summary>
  public void TimeOut(Player p, int n)
  {
    CastPlayerEffect(p, PlayerEffectType.TimeOut);
    StartCoroutine(DrawCard(p, n, true));

    if (isStackRule)
    {
      activePlayer.PlayerOffStack();
    }

    if (isChallengeRule)
    {
      activePlayer.PlayerOffChallenge();
    }
  }

  /// <summary>
  /// Draws n cards 0.3 seconds apart. An empty pile does not stop the loop but marks the round to
  /// end. Example: n = 4 with two cards left draws two cards, then calls EndGame instead of
  /// EndPlayerTurn.
  /// </summary>
  IEnumerator DrawCard(Player p, int n, bool isNext)
  {
    bool isEndGame = false;
    for (int i = 0; i < n; i++)
    {
      Card c = drawCardPile.DrawCard(p);
      if (c == null)
      {
        isEndGame = true;
      }
      yield return new WaitForSeconds(0.3f);
    }

    actionNumber++;

    if (isEndGame)
    {
      EndGame();
    }
    else if (isNext)
    {
      EndPlayerTurn();
    }
  }

  /// <summary>
  /// Keeps drawing, 0.3 seconds per card, until a card of the wanted colour arrives or the pile
  /// runs out. When the active player is not Local, the matching card is shown face-up and raised
  /// for 1 second, then turned back.
  /// </summary>
  IEnumerator DrawCardColor(Player p, CardColor color)
  {
    bool isEndDraw = false;
    bool isEndGame = false;
    while (!isEndDraw)
    {
      Card c = drawCardPile.DrawCard(p);
      yield return new WaitForSeconds(0.3f);

      if (c == null)
      {
        isEndGame = true;
        isEndDraw = true;
      }
      else if (c.cardColor == color)
      {
        isEndDraw = true;
        if (activePlayer.playerType != PlayerType.Local)
        {
          c.SpawnCard();
          c.cardObject.transform.position = c.cardObject.transform.position + new Vector3(0, 0, -1);
          yield return new WaitForSeconds(1f);
          c.SpawnBack();
          c.cardObject.transform.position = c.cardObject.transform.position - new Vector3(0, 0, -1);
        }
      }
    }
    stackCount = 0;
    actionNumber++;

    if (!isEndGame)
    {
      EndPlayerTurn();
    }
    else
    {
      EndGame();
    }
  }

  /// <summary>
  /// Online, only the master sends, so the round ends once for all clients.
  /// </summary>
  public void EndGame()
  {
    if (RoomManager.instance.isOnline == true)
    {
      if (PhotonNetwork.isMasterClient)
      {
        photonView.RPC("OnReceviedEndGame", PhotonTargets.AllBuffered, actionNumber);
      }
    }
    else
    {
      OnReceviedEndGame(actionNumber);
    }
  }

  [PunRPC]
  void OnReceviedEndGame(int number)
  {
    StartCoroutine(EndGameCoroutine(number));
  }

  /// <summary>
  /// Sets EndGame before waiting, so a second call cannot run this twice. Every hand is turned
  /// face-up one card per frame, player animations are hidden, and hands are laid out for scoring.
  /// After 2 seconds the round panel opens.
  /// </summary>
  IEnumerator EndGameCoroutine(int number)
  {
    if (gameState != GameState.EndGame)
    {
      gameState = GameState.EndGame;

      while (actionNumber < number)
      {
        yield return new WaitForEndOfFrame();
      }

      foreach (Player p in players)
      {
        Debug.Log(p.cards.Count);
        foreach (Card c in p.cards)
        {
          Debug.Log(c.cardType);
          if (c != null)
          {
            c.SpawnCard();
          }
          yield return new WaitForEndOfFrame();
        }

        p.anim.gameObject.SetActive(false);
        p.ArrangeCard(isEndGame: true);
      }

      yield return new WaitForSeconds(2);

      actionNumber++;
      OnEndRoundPanel();
    }
  }

  public void OnEndGamePanel()
  {
    SoundManager.instance.PlayMusicName("EndGame", 0, false);
    endRoundPanel.gameObject.SetActive(false);
    endGamePanel.gameObject.SetActive(true);
    endGamePanel.Load();
  }

  public void OnEndRoundPanel()
  {
    SoundManager.instance.PlayMusicName("EndRound", 0, false);
    endRoundPanel.gameObject.SetActive(true);
    endRoundPanel.Load();
  }

  /// <summary>
  /// Skips when already Loading, so a repeated continue request resets only once. Card objects,
  /// hands, piles and turn state are torn down, the deck object is destroyed, and then a new deck
  /// is loaded and dealt.
  /// </summary>
  IEnumerator LoadNewRound(int number)
  {
    if (gameState != GameState.Loading)
    {
      while (actionNumber < number)
      {
        yield return new WaitForEndOfFrame();
      }

      foreach (Card card in allCards)
      {
        if (card.cardObject != null)
        {
          Destroy(card.cardObject.gameObject);
        }
      }

      foreach (Player player in players)
      {
        player.Clear();
        player.anim.gameObject.SetActive(true);
      }

      gameState = GameState.Loading;

      // Cleared before the object is destroyed, and allCards is emptied, so LoadCard can fill
      // everything again.
      deckData.Clear();
      drawCardPile.cards.Clear();
      disCardPile.cards.Clear();
      disCardPile.activeCard = null;
      initTurn = 0;

      allCards.Clear();

      activePlayer = null;
      activeCard = null;
      activeColor = CardColor.None;
      activeType = CardType.None;
      activeCardEffect = null;
      gameDirection = GameDirection.ClockWise;
      stackCount = 0;
      watingTime = 0f;
      actionNumber++;

      Destroy(deckData.gameObject);

      if (RoomManager.instance.confirmationPanel != null)
      {
        RoomManager.instance.confirmationPanel.Close();
      }

      waitingWindow.gameObject.SetActive(false);
      settingWindow.gameObject.SetActive(false);
      challengeButton.gameObject.SetActive(false);
      endGamePanel.gameObject.SetActive(false);
      endRoundPanel.gameObject.SetActive(false);
      skipButton.gameObject.SetActive(false);

      LoadCard();
      StartDeal();
    }
  }

  #region OnButton

  /// <summary>
  /// Acts for the active player, which is expected to be the local player when the button is shown.
  /// </summary>
  public void OnSkipButton()
  {
    PlayerSkip(activePlayer.photonId);
    SoundManager.instance.PlaySoundName("Button_Press");
  }

  public void OnChallengeButton()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    PlayerChallenge(activePlayer.photonId);
    challengeButton.gameObject.SetActive(false);
  }

  public void OnDrawButton()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    drawCardPile.OnDrawButton();
  }

  /// <summary>
  /// Opens a confirmation dialog and, if it exists, adds QuitGame to its button delegate, so
  /// leaving only happens after confirming.
  /// </summary>
  public void OnHome()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    RoomManager.instance.OnConfirmationPanel("You will loss coin if leaving.", string.Empty);
    if (RoomManager.instance.confirmationPanel != null)
    {
      RoomManager.instance.confirmationPanel.buttonClickDelegate += QuitGame;
    }
  }

  public void QuitGame()
  {
    RoomManager.instance.isQuit = true;
    SoundManager.instance.PlaySoundName("Button_Press");
    SceneManager.LoadScene("Home");
  }

  public void ReLoadGame()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    ContinueGame();
  }

  public void ReLoadRound()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    ContinueRound();
  }

  public void OnStack()
  {
  }

  /// <summary>
  /// The clock stops only offline. An online match keeps running for the other players.
  /// </summary>
  public void OnSettingWindow()
  {
    if (!RoomManager.instance.isOnline)
    {
      Time.timeScale = 0f;
    }

    SoundManager.instance.PlaySoundName("Button_Press");
    isOnPopUp = true;
    settingWindow.SetActive(true);
  }

  public void OffSettingWindow()
  {

    if (!RoomManager.instance.isOnline)
    {
      Time.timeScale = 1f;
    }

    SoundManager.instance.PlaySoundName("Button_Press");
    isOnPopUp = false;
    settingWindow.SetActive(false);
  }

  public void OnPauseGame()
  {
  }

  /// <summary>
  /// Restores normal speed regardless of the online state.
  /// </summary>
  public void UnPauseGame()
  {
    Time.timeScale = 1f;
  }

  public void OnEmojiPanle()
  {
    SoundManager.instance.PlaySoundName("Button_Press");
    emojiPanel.gameObject.SetActive(true);
    emojiButton.gameObject.SetActive(false);
  }
  #endregion

  #region Funcation


  /// <summary>
  /// Moves at a constant speed set so the trip takes about t seconds, then snaps to the target.
  /// Example: 0.6 units over 0.2 seconds gives 3 units per second. It stops early if the object is
  /// destroyed.
  /// </summary>
  IEnumerator ObjectMoveTime(GameObject go, Vector3 target, float t)
  {
    float time = 0;
    float speed = Vector3.Distance(go.transform.position, target) / t;
    while (go != null && time < t)
    {
      go.transform.position = Vector3.MoveTowards(go.transform.position, target, Time.deltaTime * speed);
      time = time + Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    if (go != null)
    {
      go.transform.position = target;
    }
  }

  /// <summary>
  /// Eases toward the target by a fraction of the remaining distance each frame, then snaps once
  /// within 0.1 units.
  /// </summary>
  IEnumerator ObjectMoveSpeed(GameObject go, Vector3 target, float speed)
  {
    while (go != null && Vector3.Distance(go.transform.position, target) > 0.1f)
    {
      if (go != null)
      {
        go.transform.position = Vector3.Lerp(go.transform.position, target, Time.deltaTime * speed);
      }
      yield return new WaitForEndOfFrame();
    }

    if (go != null)
    {
      go.transform.position = target;
    }
  }

  /// <summary>
  /// Uses an angle per second times deltaTime as the Lerp factor for about t seconds. There is no
  /// final snap, so the rotation ends wherever the last step left it.
  /// </summary>
  IEnumerator ObjectRotateTime(GameObject go, Quaternion target, float t)
  {
    float time = 0;
    float speed = Quaternion.Angle(go.transform.rotation, target) / t;
    while (go != null && time < t)
    {
      if (go != null)
      {
        go.transform.rotation = Quaternion.Lerp(go.transform.rotation, target, Time.deltaTime * speed);
      }
      time = time + Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }
  }

  /// <summary>
  /// Eases toward the target rotation until within 0.1 degrees, stopping early if the object is
  /// destroyed.
  /// </summary>
  IEnumerator ObjectRotateSpeed(GameObject go, Quaternion target, float speed)
  {
    while (go != null && Mathf.Abs(Quaternion.Angle(go.transform.rotation, target)) > 0.1f)
    {
      if (go != null)
      {
        go.transform.rotation = Quaternion.Lerp(go.transform.rotation, target, Time.deltaTime * speed);
      }
      yield return new WaitForEndOfFrame();
    }
  }
  #endregion
}
