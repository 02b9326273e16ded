/*
 * Represents one seat at the card table, holding its hand, turn flags, pending penalty and turn
 * timer. DeckManager drives it through SetState at each turn change, and it reports plays, draws,
 * skips, challenges and timeouts back to DeckManager using photonId. SetState first clears the
 * turn flags through Reset, then sets them again from playerEffect: a Local player gets
 * highlighted cards and buttons, an AILocal player decides through coroutines, and Remote seats
 * only keep the flags. ArrangeCard lays the hand out as a fan whose shape depends on the seat
 * index id. Update runs the turn timer, and the master client reports a timeout once per turn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    [HideInInspector] public string userId = string.Empty;
    /// <summary>
    /// Seat index from 0 to 3; ArrangeCard picks the fan orientation from it.
    /// </summary>
    [HideInInspector] public int id;
    /// <summary>
    /// Sent with every request to DeckManager to identify this player.
    /// </summary>
    [HideInInspector] public int photonId;
    [HideInInspector] public string pName = string.Empty;
    /// <summary>
    /// A penalty waiting for this player; SetState reads it at the start of the turn, and it is
    /// cleared when the turn ends.
    /// </summary>
    [HideInInspector] public PlayerState playerState = PlayerState.None;
    [HideInInspector] public PlayerEffectType playerEffect = PlayerEffectType.None;
    /// <summary>
    /// Hand in display order; ArrangeCard sorts it only for the Local player.
    /// </summary>
    [HideInInspector] public List<Card> cards = new List<Card>();

    public Image avatar;
    public Image timeBar;
    public Animator anim;
    public Text scoreText;
    public Text playerName;
    public Animator winAnim;
    public Text level;
    /// <summary>
    /// Grows only through AddScore; Update copies it into scoreText every frame.
    /// </summary>
    private int score;

    /// <summary>
    /// True once drawing is no longer allowed this turn; AIThink skips rather than draws when it is
    /// set.
    /// </summary>
    [HideInInspector] public bool isDraw = true;
    /// <summary>
    /// True when playing is blocked; PlayerPlayCard and AIPlayCard act only while it is false, then
    /// set it so only one card is played per turn.
    /// </summary>
    [HideInInspector] public bool isPlay = true;
    [HideInInspector] public PlayerType playerType;
    [HideInInspector] public bool isStack;
    [HideInInspector] public bool isChallenge;
    /// <summary>
    /// Seconds spent in the current turn. OnEffect moves it forward, and Challenge and ResetTimeBar
    /// set it back to zero.
    /// </summary>
    [HideInInspector] public float playTime;
    /// <summary>
    /// Set when this client has reported the timeout, so it is sent once; ResetTimeBar and Reset
    /// clear it.
    /// </summary>
    private bool isTimeOut;

    private void Start()
    {
        score = 0;
        anim.Play("Idle");
        playerEffect = PlayerEffectType.None;
        ResetTimeBar();
    }

    public void Load(int n, int pId, string avatarId, PlayerType t, string name, string l)
    {
        pName = name;
        photonId = pId;
        id = n;
        // The sprite path is the prefix plus avatarId, so "3" loads "Player/Playeravatar3".
        avatar.sprite = Resources.Load<Sprite>("Player/Playeravatar" + avatarId);
        playerType = t;
        level.text = "Lv" + l;
        playerName.text = name;
        // The score panel is hidden in a one-round match.
        if (RoomManager.instance.matchType == MatchType.OneRound)
        {
            scoreText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            scoreText.transform.parent.gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        // The timer runs only during this player's turn and stops while the game is ending,
        // waiting or loading.
        if (playerState == PlayerState.InTurn && DeckManager.instance.gameState != GameState.EndGame
            && DeckManager.instance.gameState != GameState.Waiting && DeckManager.instance.gameState != GameState.Loading)
        {
            playTime += Time.deltaTime;
            // Fill is the elapsed fraction of the turn, so half of Common.maxTime shows a half
            // bar.
            timeBar.fillAmount = playTime / Common.maxTime;
            // The bar turns red after 70 percent of the time and goes back to white only through
            // ResetTimeBar.
            if (playTime / Common.maxTime > 0.7f)
            {
                timeBar.color = Color.red;
            }

            // During the tutorial the turn never times out, although the bar keeps filling.
            if (playTime > Common.maxTime && ApiManager.instance.IsTutorialPassed())
            {
                // Only the master client reports the timeout, and only once. Every other client,
                // and the master after it has reported, keeps setting isPlay each frame, so no
                // card can be played after time runs out.
                if (!isTimeOut && PhotonNetwork.isMasterClient)
                {
                    DeckManager.instance.PlayerTimeOut(photonId);
                    isTimeOut = true;
                }
                else
                {
                    isPlay = true;
                }
            }
        }

        // The animation is set again every frame from playerState, so it follows any state change
        // without a callback.
        if (playerState == PlayerState.InTurn)
        {
            anim.Play("Active");
        }
        else
        {
            anim.Play("Idle");
        }

        scoreText.text = score.ToString();

    }

    /// <summary>
    /// Moves the timer forward so exactly Common.maxTimeSellect seconds remain; if maxTime were 15
    /// and maxTimeSellect 5, playTime would become 10.
    /// </summary>
    public void OnEffect()
    {
        playTime = Common.maxTime - Common.maxTimeSellect;
    }

    public void SetState(PlayerState state)
    {
        playerState = state;
        // Reset must run first: it sets every flag to false, and the effect branches below then
        // block play or draw as they need.
        Reset();
        if (playerType == PlayerType.Local)
        {
            if (state == PlayerState.InTurn)
            {
                if (!ApiManager.instance.IsTutorialPassed())
                {
                    // Passes 8 minus the current hand size to the tutorial instruction panel.
                    RoomManager.instance.OnInstructionPanel(8 - cards.Count);
                }

                if (playerEffect == PlayerEffectType.None)
                {
                    // IsPlayableCard sees isPlay as false here because of Reset; if nothing
                    // matches, the card is drawn for the player automatically.
                    if (!IsPlayableCard())
                    {
                        PlayerDrawCard();
                    }
                    else
                    {
                        ArrangeCard();
                        SuggestionCards();
                    }
                }
                else if (playerEffect == PlayerEffectType.Discard)
                {
                    // The Discard effect blocks drawing and shows the skip button, so the player
                    // either plays a card of the active color or skips.
                    isDraw = true;
                    DeckManager.instance.skipButton.gameObject.SetActive(true);
                    ArrangeCard();
                    SuggestionCards();
                }
                else if (playerEffect == PlayerEffectType.DrawColor)
                {
                    // DrawColor blocks both play and draw and is cast at once.
                    isPlay = true;
                    isDraw = true;
                    DeckManager.instance.CastPlayerEffect(this, playerEffect);
                }
                else
                {
                    // Other penalties block play and draw by default; the stack and challenge
                    // checks below may open a way out.
                    isPlay = true;
                    isDraw = true;

                    if (DeckManager.instance.isStackRule)
                    {
                        if (playerEffect == PlayerEffectType.Draw2 || playerEffect == PlayerEffectType.Draw4)
                        {
                            // Holding a matching card lets the player stack: play is reopened, and
                            // isStack makes CheckPlayableCard enable only Draw2, or only
                            // WildDraw4.
                            if (IsStack(playerEffect))
                            {
                                isPlay = false;
                                isStack = true;
                            }
                        }
                    }

                    if (DeckManager.instance.isChallengeRule)
                    {
                        // Challenge is offered only against a Draw4 and only while
                        // DeckManager.stackCount is at most 1.
                        if (playerEffect == PlayerEffectType.Draw4 && DeckManager.instance.stackCount <= 1)
                        {
                            DeckManager.instance.challengeButton.gameObject.SetActive(true);
                            isChallenge = true;
                        }
                    }

                    // The penalty is cast now only if the player neither stacks nor may challenge.
                    // Otherwise it stays pending: a draw, a challenge or TimeOut settles it.
                    if (!isStack && !isChallenge)
                    {
                        DeckManager.instance.CastPlayerEffect(this, playerEffect);
                    }
                    // ArrangeCard runs CheckPlayableCard for the Local player, so SuggestionCards
                    // then lifts exactly the cards that can be played.
                    ArrangeCard();
                    SuggestionCards();
                }
            }
            else
            {
                ResetTimeBar();
                playerEffect = PlayerEffectType.None;
                // Out of turn, CheckPlayableCard marks every card as not playable but leaves it
                // white.
                CheckPlayableCard();
            }

        }
        else if (playerType == PlayerType.AILocal)
        {
            if (state == PlayerState.InTurn)
            {
                if (playerEffect == PlayerEffectType.None)
                {
                    // AIThink waits, then plays, draws or skips.
                    StartCoroutine(AIThink());
                }
                else if (playerEffect == PlayerEffectType.Discard)
                {
                    isDraw = true;
                    // With Discard set, GetRandomCard offers only cards of the active color, so
                    // the AI plays one or skips.
                    StartCoroutine(AIThink());
                }
                else if (playerEffect == PlayerEffectType.DrawColor)
                {
                    isPlay = true;
                    isDraw = true;
                    DeckManager.instance.CastPlayerEffect(this, playerEffect);
                }
                else
                {
                    isPlay = true;
                    isDraw = true;

                    // The AI decides on a challenge before it considers stacking. A challenge
                    // returns early because DeckManager.PlayerChallenge takes over the turn.
                    if (DeckManager.instance.isChallengeRule)
                    {
                        if (playerEffect == PlayerEffectType.Draw4 && DeckManager.instance.stackCount <= 1)
                        {
                            // roll runs from 0 to 99, and the AI challenges when roll > threshold.
                            // That is 49 percent at threshold 50, or 19 percent at threshold 80
                            // when it could stack instead.
                            int roll = Random.Range(0, 100);
                            int threshold = 50;
                            if (DeckManager.instance.isStackRule)
                            {
                                if (IsStack(playerEffect))
                                {
                                    // If the AI could stack instead, it challenges less often.
                                    threshold = 80;
                                }
                            }
                            if (roll > threshold)
                            {
                                DeckManager.instance.PlayerChallenge(photonId);
                                return;
                            }
                            else
                            {
                                isChallenge = false;
                            }
                        }
                    }

                    if (DeckManager.instance.isStackRule)
                    {

                        if (playerEffect == PlayerEffectType.Draw2 || playerEffect == PlayerEffectType.Draw4)
                        {
                            if (IsStack(playerEffect))
                            {
                                // AIOnStack plays the matching card, and the early return keeps
                                // the penalty from being cast here.
                                AIOnStack();
                                return;
                            }
                        }
                    }

                    if (!isStack && !isChallenge)
                    {
                        DeckManager.instance.CastPlayerEffect(this, playerEffect);
                    }
                    else
                    {
                        DeckManager.instance.OnDraw(photonId);
                    }
                }
            }
            else
            {
                ResetTimeBar();
                playerEffect = PlayerEffectType.None;
            }
        }
        else if (playerType == PlayerType.Remote || playerType == PlayerType.AIRemote)
        {
            // Remote and AIRemote seats get the same flags as the Local rules, so TimeOut behaves
            // the same for them; no cards are chosen and no UI is shown for them here.
            if (state == PlayerState.InTurn)
            {

                if (playerEffect == PlayerEffectType.None)
                {


                }
                else if (playerEffect == PlayerEffectType.Discard)
                {
                    // Only the draw is blocked; whatever this seat plays next is not started in
                    // this method.
                    isDraw = true;

                }
                else if (playerEffect == PlayerEffectType.DrawColor)
                {
                    isPlay = true;
                    isDraw = true;
                    DeckManager.instance.CastPlayerEffect(this, playerEffect);
                }
                else
                {
                    isPlay = true;
                    isDraw = true;

                    if (DeckManager.instance.isStackRule)
                    {
                        if (playerEffect == PlayerEffectType.Draw2 || playerEffect == PlayerEffectType.Draw4)
                        {
                            if (IsStack(playerEffect))
                            {
                                isPlay = false;
                                isStack = true;
                            }
                        }
                    }

                    if (DeckManager.instance.isChallengeRule)
                    {
                        if (playerEffect == PlayerEffectType.Draw4 && DeckManager.instance.stackCount <= 1)
                        {
                            isChallenge = true;
                        }
                    }

                    if (!isStack && !isChallenge)
                    {
                        DeckManager.instance.CastPlayerEffect(this, playerEffect);
                    }
                }
            }
            else
            {
                ResetTimeBar();
                playerEffect = PlayerEffectType.None;
            }
        }
    }

    #region Player Action

    /// <summary>
    /// Ignored once the turn has timed out, and only a Local player draws through this path.
    /// </summary>
    public void PlayerDrawCard()
    {
        if (!isTimeOut)
        {
            
            if (playerType == PlayerType.Local)
            {
                isDraw = true;
                // Drawing gives up the chance to challenge and hides the challenge button.
                PlayerOffChallenge();
                DeckManager.instance.PlayerDrawCard(photonId);
                DeckManager.instance.drawCardPile.CheckHightlight();
                DeckManager.instance.skipButton.gameObject.SetActive(true);
            }
        }
    }

    public void PlayerPlayCard(Card c)
    {
        // A play is accepted only during this player's turn, while play is not blocked, and no
        // later than 0.2 seconds before Common.maxTime.
        if (!isPlay && playerState == PlayerState.InTurn && playTime < Common.maxTime - 0.2f)
        {
            isDraw = true;
            isPlay = true;
            PlayerOffChallenge();         
            DeckManager.instance.drawCardPile.CheckHightlight();
            DeckManager.instance.PlayerPlayCard(photonId, c.id);
            // After a play there is nothing left to skip, so the skip button is hidden.
            DeckManager.instance.skipButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves c1 to just after c2. For [A,B,C], moving A after C removes A to give [B,C], finds C at
    /// index 1 and inserts at 2, giving [B,C,A]. If c2 is not in the hand, GetCardID returns 0, so
    /// c1 goes to index 1.
    /// </summary>
    public void SwipCard(Card c1, Card c2)
    {
        cards.Remove(c1);
        int i = GetCardID(c2);
        cards.Insert(i + 1, c1);
        // Sorting is turned off so the order set by hand stays as it is.
        ArrangeCard(isSort: false);
    }

    public void PlayerOffStack()
    {
        // Leaving the stack blocks play again, so the only way out is the penalty.
        isPlay = true;
        isStack = false;
    }

    public void PlayerOffChallenge()
    {
        isChallenge = false;
        DeckManager.instance.challengeButton.gameObject.SetActive(false);
    }

    public void OnPlayerChallenge()
    {
        isChallenge = false;
    }

    #endregion

    #region Player Event

    /// <summary>
    /// Lifts only the given card and lowers all the others in the hand.
    /// </summary>
    public void OnCard(Card card)
    {
        foreach (Card c in cards)
        {
            if (c == card)
            {
                c.cardObject.OnCard();
            }
            else
            {
                c.cardObject.OffCard();
            }
        }
    }
    #endregion

    #region AI Logic
    private IEnumerator AIThink()
    {
        // A random delay of 1 to 2 seconds before the AI acts.
        yield return new WaitForSeconds(Random.Range(1f, 2f));
        // The type is checked again because the seat may have changed during the wait.
        if (playerType == PlayerType.AILocal)
        {
            Card c = GetRandomCard();
            if (c != null)
            {
                AIPlayCard(c);
            }
            else if (!isDraw)
            {
                // AIDrawCard starts AIThink again, so the next pass decides with the new card in
                // hand; whether it then draws again or skips depends on isDraw at that time.
                AIDrawCard();
            }
            else
            {
                DeckManager.instance.PlayerSkip(photonId);
            }
        }
    }

    private void AIPlayCard(Card c)
    {
        // isPlay allows only one play per turn, and AIOnStack must clear it before calling this.
        if (!isPlay)
        {
            isPlay = true;
            DeckManager.instance.PlayerPlayCard(photonId, c.id);
        }
    }

    private void AIDrawCard()
    {
        DeckManager.instance.PlayerDrawCard(photonId);
        StartCoroutine(AIThink());
    }

    /// <summary>
    /// Collects the cards the AI may play: with Discard, cards of the active color only; otherwise
    /// wild cards (color None), cards of the active type, or cards of the active color.
    /// </summary>
    private Card GetRandomCard()
    {
        List<Card> cs = new List<Card>();
        foreach (Card c in cards)
        {
            if (playerEffect == PlayerEffectType.Discard)
            {
                if (c.cardColor == DeckManager.instance.activeColor)
                {

                    // Same-color cards that are not action cards are always candidates; the listed
                    // action cards go through the roll below.
                    if (c.cardType != CardType.Discard && c.cardType != CardType.DrawColor && c.cardType != CardType.Draw2 && c.cardType != CardType.WildDraw4 && c.cardType != CardType.Reverse)
                    {
                        cs.Add(c);
                    }
                    else
                    {
                        // Same-color action cards are kept only when roll is 71 to 99, about 29
                        // percent of the time.
                        int roll = Random.Range(0, 100);
                        if (roll > 70)
                        {
                            cs.Add(c);
                        }
                    }
                }
            }
            else if (c.cardColor == CardColor.None || c.cardType == DeckManager.instance.activeType || c.cardColor == DeckManager.instance.activeColor)
            {
                cs.Add(c);
            }
        }
        if (cs.Count > 0)
        {
            // Past the tutorial the pick is random; in the tutorial the first match in hand order
            // is played.
            if (ApiManager.instance.IsTutorialPassed())
            {
                return cs[Random.Range(0, cs.Count)];
            }
            else
            {
                return cs[0];
            }
        }
        else
        {
            return null;
        }
    }

    private void AIOnStack()
    {
        isStack = true;
        isPlay = false;
        // IsStack has already confirmed a matching card, so GetStackCard returns one here.
        AIPlayCard(GetStackCard(playerEffect));
    }

    #endregion

    #region Player Logic

    /// <summary>
    /// Settles a challenge against the player returned by DeckManager.GetBackPlayer. The game is
    /// paused, and the challenged player loses if BeCheckChallenged finds a card of the last active
    /// color other than WildDraw4. The loser's penalty then runs in a coroutine.
    /// </summary>
    public void Challenge()
    {
        playTime = 0;
        if (playerType == PlayerType.Local)
        {
            if (isStack)
            {
                // A Local player who could have stacked gives that up by challenging.
                PlayerOffStack();
            }
        }
        DeckManager.instance.gameState = GameState.Pause;
        DeckManager.instance.CastPlayerEffect(this, PlayerEffectType.Challenge);
        isChallenge = false;

        if (DeckManager.instance.GetBackPlayer().BeCheckChallenged())
        {
            DeckManager.instance.GetBackPlayer().BeChallengeLose();
            ChallengeWin();
        }
        else
        {
            DeckManager.instance.GetBackPlayer().BeChallengeWin();
            ChallengeLose();
        }

        // Both effects are cleared as soon as the coroutines start, before their penalties are
        // cast.
        playerEffect = PlayerEffectType.None;
        DeckManager.instance.GetBackPlayer().playerEffect = PlayerEffectType.None;
    }

    public void ChallengeLose()
    {
        StartCoroutine(ChallengeLoseCoroutine());
    }

    /// <summary>
    /// Waits 2 seconds, then makes the losing challenger draw six (Draw6).
    /// </summary>
    private IEnumerator ChallengeLoseCoroutine()
    {
        isChallenge = false;
        yield return new WaitForSeconds(2f);
        DeckManager.instance.CastPlayerEffect(this, PlayerEffectType.Draw6);
    }

    public void ChallengeWin()
    {

    }

    public void BeChallengeWin()
    {
        // A challenged player who wins clears the stack count.
        DeckManager.instance.stackCount = 0;
    }

    public void BeChallengeLose()
    {
        isChallenge = false;
        StartCoroutine(ChallengeTurnCard());
    }

    /// <summary>
    /// Waits 1 second, shows the first card of the last active color as proof, waits 2 seconds,
    /// hides it, rearranges the hand, then casts Draw4 on this player and clears stackCount. If no
    /// card matches, nothing is shown but the Draw4 still follows.
    /// </summary>
    private IEnumerator ChallengeTurnCard()
    {
        yield return new WaitForSeconds(1f);
        List<Card> challenges = new List<Card>();
        foreach (Card c in cards)
        {
            if (c.cardColor == DeckManager.instance.lastActiveColor && c.cardColor != CardColor.None)
            {
                challenges.Add(c);
            }
        }

        if (challenges.Count > 0)
        {
            Card c = challenges[0];
            if (playerType == PlayerType.Local)
            {
                c.cardObject.OnCard();
            }
            else
            {
                // Other players' cards are drawn face up and moved 2 units toward negative z while
                // they are shown.
                c.SpawnCard();
                c.cardObject.transform.position += new Vector3(0, 0, -2);
            }

        }

        yield return new WaitForSeconds(2f);

        if (challenges.Count > 0)
        {
            Card c = challenges[0];
            if (playerType == PlayerType.AILocal || playerType == PlayerType.Remote || playerType == PlayerType.AIRemote)
            {
                c.SpawnBack();
            }
            else
            {
                c.OffCard();
            }
        }

        ArrangeCard();
        DeckManager.instance.CastPlayerEffect(this, PlayerEffectType.Draw4);
        DeckManager.instance.stackCount = 0;
    }

    /// <summary>
    /// Returns true at the first card of the last active color that is not a WildDraw4; an empty
    /// hand gives false.
    /// </summary>
    public bool BeCheckChallenged()
    {
        foreach (Card c in cards)
        {
            if (c.cardColor == DeckManager.instance.lastActiveColor && c.cardType != CardType.WildDraw4)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets isPlayable on each card that has a cardObject and tints it white if playable, gray if
    /// not. The rules apply only to the Local player in turn with play open: Discard allows the
    /// active color, a Draw2 stack allows Draw2, a Draw4 stack allows WildDraw4, no effect allows
    /// the normal match, and any other effect allows nothing.
    /// </summary>
    public void CheckPlayableCard()
    {
        foreach (Card c in cards)
        {
            if (c.cardObject != null)
            {
                if (playerType == PlayerType.Local && playerState == PlayerState.InTurn && !isPlay)
                {
                    if (playerEffect == PlayerEffectType.Discard)
                    {
                        if (c.cardColor == DeckManager.instance.activeColor)
                        {
                            c.cardObject.isPlayable = true;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.white;
                        }
                        else
                        {
                            c.cardObject.isPlayable = false;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.gray;
                        }
                    }

                    else if (isStack && playerEffect == PlayerEffectType.Draw2)
                    {
                        if (c.cardType == CardType.Draw2)
                        {
                            c.cardObject.isPlayable = true;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.white;
                        }
                        else
                        {
                            c.cardObject.isPlayable = false;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.gray;
                        }
                    }
                    else if (isStack && playerEffect == PlayerEffectType.Draw4)
                    {
                        if (c.cardType == CardType.WildDraw4)
                        {
                            c.cardObject.isPlayable = true;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.white;
                        }
                        else
                        {
                            c.cardObject.isPlayable = false;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.gray;
                        }
                    }
                    else if (playerEffect == PlayerEffectType.None)
                    {
                        if (c.cardColor == CardColor.None || c.cardType == DeckManager.instance.activeType || c.cardColor == DeckManager.instance.activeColor)
                        {
                            c.cardObject.isPlayable = true;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.white;
                        }
                        else
                        {
                            c.cardObject.isPlayable = false;
                            if (c.cardObject != null && c.cardObject.cardImage != null)
                                c.cardObject.cardImage.color = Color.gray;
                        }
                    }
                    else
                    {
                        c.cardObject.isPlayable = false;
                        if (c.cardObject != null && c.cardObject.cardImage != null)
                            c.cardObject.cardImage.color = Color.gray;
                    }
                }
                else
                {
                    // Not this player's active turn: nothing is playable, but the card stays white
                    // so the hand is not dimmed.
                    c.cardObject.isPlayable = false;
                    if (c.cardObject != null && c.cardObject.cardImage != null)
                        c.cardObject.cardImage.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Expects every card to have a cardObject, and should run after CheckPlayableCard so
    /// isPlayable is current.
    /// </summary>
    public void SuggestionCards()
    {
        foreach (Card c in cards)
        {
            if (c.cardObject.isPlayable)
            {
                c.cardObject.OnCard();
            }
            else
            {
                c.cardObject.OffCard();
            }
        }
    }

    /// <summary>
    /// Under Discard, a card counts only for the Local player in turn with play open. Otherwise the
    /// normal match rule applies whatever the flags are. An empty hand gives false.
    /// </summary>
    public bool IsPlayableCard()
    {
        if (playerEffect == PlayerEffectType.Discard)
        {
            foreach (Card c in cards)
            {
                if (playerType == PlayerType.Local && playerState == PlayerState.InTurn && !isPlay)
                {
                    if (c.cardColor == DeckManager.instance.activeColor)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            foreach (Card c in cards)
            {
                if (c.cardColor == CardColor.None || c.cardType == DeckManager.instance.activeType || c.cardColor == DeckManager.instance.activeColor)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tells whether the hand holds the card that stacks on the given penalty, Draw2 on Draw2 or
    /// WildDraw4 on Draw4; for any other effect it returns false.
    /// </summary>
    private bool IsStack(PlayerEffectType playerEffectName)
    {
        if (playerEffectName == PlayerEffectType.Draw2)
        {
            foreach (Card c in cards)
            {
                if (c.cardType == CardType.Draw2)
                {
                    return true;
                }
            }
        }
        else if (playerEffectName == PlayerEffectType.Draw4)
        {
            foreach (Card c in cards)
            {
                if (c.cardType == CardType.WildDraw4)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first card in hand order that stacks on the given penalty, or null.
    /// </summary>
    private Card GetStackCard(PlayerEffectType playerEffectName)
    {
        if (playerEffectName == PlayerEffectType.Draw2)
        {
            foreach (Card c in cards)
            {
                if (c.cardType == CardType.Draw2)
                {
                    return c;
                }
            }

        }
        else if (playerEffectName == PlayerEffectType.Draw4)
        {
            foreach (Card c in cards)
            {
                if (c.cardType == CardType.WildDraw4)
                {
                    return c;
                }
            }

        }

        return null;
    }

    private void CheckStackCard(PlayerEffectType playerEffectName)
    {

    }

    /// <summary>
    /// Calls UNO only when exactly one card is left.
    /// </summary>
    public void CheckUNO()
    {
        if (cards.Count == 1)
        {
            DeckManager.instance.CallUNO();
        }
    }

    #endregion
    #region Display 
    /// <summary>
    /// Returns the card's index, or 0 when the card is not in the hand.
    /// </summary>
    private int GetCardID(Card c)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i] == c)
            {
                return i;
            }
        }
        return 0;
    }

    private void ArrangeCardType()
    {
        cards.Sort(delegate (Card p1, Card p2)
        {
            // The key sorts by color, then type, then id. For example color 2, type 3, id 45 gives
            // 20345; color stays the main key while type*100+id stays under 10000.
            int v1 = ((int)p1.cardColor * 10000) + ((int)p1.cardType * 100) + p1.id;
            int v2 = ((int)p2.cardColor * 10000) + ((int)p2.cardType * 100) + p2.id;

            return v1.CompareTo(v2);
        });
    }

    public void ArrangeCard(bool isEndGame = false, bool isSort = true)
    {
        if (playerType == PlayerType.Local)
        {
            // Sorting would undo a card that the player has just moved.
            if (isSort)
                ArrangeCardType();
            // Playability must be up to date before the loop below counts the playable cards.
            CheckPlayableCard();
        }

        float deg = 10;
        float fan = 1;
        float arc = 0.2f;
        float maxfan = 7;
        if (cards.Count > 30)
        {
            maxfan = 9;
        }
        else if (cards.Count > 20)
        {
            maxfan = 8;
        }


        if (playerType == PlayerType.Local)
        {
            // Fan width is 0.8 per card, from 1 up to maxfan: 5 cards give 4, and 12 cards give
            // 9.6, cut to 7. Only the Local hand uses the full arc.
            fan = Mathf.Clamp(0.8f * cards.Count, 1, maxfan);
            arc = 1;
        }


        if (isEndGame && playerType != PlayerType.Local)
        {
            // At game end other hands are spread out the same way so they can be seen.
            fan = Mathf.Clamp(0.8f * cards.Count, 1, 7);
        }

        int number = 0;
        // At least 1, so the divisions below never divide by zero with zero or one card.
        int max = Mathf.Clamp(cards.Count - 1, 1, 1000);
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;

        int suggestionNum = 0;

        // Each playable card adds 1, 2 or 3 extra slots, depending on hand size, so playable cards
        // get wider gaps.
        if (playerType == PlayerType.Local)
        {
            foreach (Card c in cards)
            {
                if (c.cardObject.isPlayable)
                {
                    suggestionNum++;
                }
            }

            if (cards.Count > 30)
            {
                max += 3 * suggestionNum;
            }
            else if (cards.Count > 20)
            {
                max += 2 * suggestionNum;
            }
            else
            {
                max += 1 * suggestionNum;
            }
        }
        foreach (Card c in cards)
        {
            // Tilt runs from +deg at slot 0 to -deg at slot max, so the cards fan from +10 to -10
            // degrees.
            float theta = deg - number * deg * 2 / max;

            // Only seat 0 moves playable cards apart; other seats are laid out one slot per card.
            if (id == 0)
            {
                if (c.cardObject.isPlayable)
                {
                    // The slot moves forward before the position is computed, so a playable card
                    // opens a gap before itself, and the cards after it shift along.
                    if (cards.Count > 30)
                    {
                        number += 3;
                    }
                    else if (cards.Count > 20)
                    {
                        number += 2;
                    }
                    else
                    {
                        number += 1;
                    }
                }
                // x runs from -fan/2 to +fan/2, and y drops by ((max/2 - number)/max)^2 times arc.
                // With max 3, slot 0 drops arc/4 and the middle does not drop. Each slot also
                // moves 0.01 lower in z.
                Vector3 offset = new Vector3(-fan / 2f + number * fan / max, (max / 2f - number) / max * (max / 2f - number) / max * -arc, 0);
                pos = transform.position + new Vector3(0, 0f, number * -0.01f) + offset;

                rot = Quaternion.Euler(0, 0, theta);
            }
            else if (id == 1)
            {
                // Seat 1 fans vertically with the same curve turned sideways, plus a random tilt
                // of up to 2 degrees.
                pos = transform.position + new Vector3(0, 0f, number * -0.01f) + new Vector3((max / 2f - number) / max * (max / 2f - number) / max * -arc, -fan / 2 + number * fan / max, 0);
                rot = Quaternion.Euler(0, 0, 90 + Random.Range(-2f, 2f) + theta);
            }
            else if (id == 2)
            {
                // Seat 2 mirrors seat 0: the tilt and the x direction are reversed.
                theta = -deg + number * deg * 2 / max;
                pos = transform.position + new Vector3(0, 0f, number * -0.01f) + new Vector3(fan / 2f - number * fan / max, (max / 2f - number) / max * (max / 2f - number) / max * -arc, 0);
                rot = Quaternion.Euler(0, 0, Random.Range(-2f, 2f) + theta);
            }
            else if (id == 3)
            {
                // Seat 3 is a vertical fan facing the other way from seat 1, rotated -90 degrees.
                pos = transform.position + new Vector3(0, 0f, number * -0.01f) + new Vector3((max / 2f - number) / max * (max / 2f - number) / max * arc, fan / 2f - number * fan / max, 0);
                rot = Quaternion.Euler(0, 0, -90 + Random.Range(-2f, 2f) + theta);
            }

            // Each card gets its new pose, is deselected and goes back to unit scale.
            c.LockPosition(pos, rot);
            c.cardObject.isSellected = false;
            c.cardObject.SetTarget(pos, rot, 10f);
            c.cardObject.transform.localScale = Vector3.one;
            number++;
        }

    }

    #endregion

    /// <summary>
    /// Applies the draw for a timed-out turn. A Draw2 stack draws 2 plus 2 per stack, so 6 with
    /// stackCount 2. A Draw4 stack draws 2 plus 4 per stack. A pending Draw4 challenge draws 6, and
    /// any other timeout draws 2.
    /// </summary>
    public void TimeOut()
    {
        if (isStack)
        {
            if (playerEffect == PlayerEffectType.Draw2)
            {
                DeckManager.instance.TimeOut(this, 2 + DeckManager.instance.stackCount * 2);
            }
            else if (playerEffect == PlayerEffectType.Draw4)
            {
                DeckManager.instance.TimeOut(this, 2 + DeckManager.instance.stackCount * 4);
            }
            playerEffect = PlayerEffectType.None;
            PlayerOffStack();
        }
        else if (isChallenge)
        {

            if (playerEffect == PlayerEffectType.Draw4)
            {
                DeckManager.instance.TimeOut(this, 6);
            }
            // Clearing the effect and the challenge keeps the next SetState from applying them
            // again.
            playerEffect = PlayerEffectType.None;
            PlayerOffChallenge();
        }
        else
        {
            DeckManager.instance.TimeOut(this, 2);
        }

    }

    private void ResetTimeBar()
    {
        timeBar.color = Color.white;
        playTime = 0;
        timeBar.fillAmount = 0;
        isTimeOut = false;
    }

    /// <summary>
    /// Clears only the turn flags; the timer, hand, effect and state are kept, so SetState can
    /// still read playerEffect after calling it.
    /// </summary>
    public void Reset()
    {
        isDraw = false;
        isPlay = false;
        isTimeOut = false;
        isStack = false;
        isChallenge = false;
    }

    /// <summary>
    /// Returns the seat to its empty starting state, with the timer, flags, hand, state and effect
    /// all cleared.
    /// </summary>
    public void Clear()
    {
        ResetTimeBar();
        isDraw = false;
        isPlay = false;
        isTimeOut = false;
        isStack = false;
        isChallenge = false;
        cards.Clear();
        playerState = PlayerState.None;
        playerEffect = PlayerEffectType.None;
    }

    #region Win lose

    public void Win()
    {
        winAnim.Play("Active");
    }

    /// <summary>
    /// Scores the hand by card type. Number0 counts 3, action cards 20 and wild cards 50; types not
    /// listed add nothing. For example Wild, Skip and Number7 give 50+20+7=77.
    /// </summary>
    public int GetCardPoint()
    {
        int s = 0;
        foreach (Card c in cards)
        {
            if (c.cardType == CardType.Number0)
            {
                s = s + 3;
            }
            else if (c.cardType == CardType.Number4)
            {
                s = s + 4;
            }
            else if (c.cardType == CardType.Number5)
            {
                s = s + 5;
            }
            else if (c.cardType == CardType.Number6)
            {
                s = s + 6;
            }
            else if (c.cardType == CardType.Number7)
            {
                s = s + 7;
            }
            else if (c.cardType == CardType.Number8)
            {
                s = s + 8;
            }
            else if (c.cardType == CardType.Number9)
            {
                s = s + 9;
            }
            else if (c.cardType == CardType.Number10)
            {
                s = s + 10;
            }
            else if (c.cardType == CardType.Skip)
            {
                s = s + 20;
            }
            else if (c.cardType == CardType.Reverse)
            {
                s = s + 20;
            }
            else if (c.cardType == CardType.DrawColor)
            {
                s = s + 20;
            }
            else if (c.cardType == CardType.Discard)
            {
                s = s + 20;
            }
            else if (c.cardType == CardType.Draw2)
            {
                s = s + 20;
            }
            else if (c.cardType == CardType.Wild)
            {
                s = s + 50;
            }
            else if (c.cardType == CardType.WildDraw4)
            {
                s = s + 50;
            }
        }
        return s;
    }

    public int GetScore()
    {
        return score;
    }

    /// <summary>
    /// Adds without limits, so a negative s lowers the score.
    /// </summary>
    public void AddScore(int s)
    {
        score += s;
    }

    #endregion

}
