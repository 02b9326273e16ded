// The host's part that the Unity engine plays for the game: it creates the managers from the
// options, registers the prefabs that the scripts load by path and builds the Game scene, each in
// its plainest form (no art, no sound), and turns typed commands into the clicks a player makes.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Command-line settings for one game. Defaults are offline, no stacking or challenge rule, one
/// round, theme 0, turn direction 0 and the name "You".
/// </summary>
public class GameOptions
{
    /// <summary>
    /// Each flag becomes true only when its switch appears; no switch sets one back to false.
    /// </summary>
    public bool online, stackRule, challengeRule, tutorial;
    public MatchType matchType = MatchType.OneRound;
    /// <summary>
    /// Both are 0 or 1 and are passed straight to ApiManager, whose comments read theme 0 as Basic
    /// and 1 as Monster, and turn direction 0 as Basic and 1 as Lobster.
    /// </summary>
    public int theme, turnDirection;
    public string name = "You";

    /// <summary>--online --stack --challenge --tutorial --match one|250|350|500 --theme basic|monster --turn basic|lobster --name NAME</summary>
    public static GameOptions Parse(string[] args)
    {
        GameOptions o = new GameOptions();
        for (int i = 0; i < args.Length; i++)
        {
            // The argument after the current one, or "" when the current one is last. Each switch
            // that takes a value consumes it with i++, so "--name" given last sets the name to ""
            // and the loop ends.
            string next = i + 1 < args.Length ? args[i + 1] : "";
            switch (args[i])
            {
                case "--online": o.online = true; break;
                case "--stack": o.stackRule = true; break;
                case "--challenge": o.challengeRule = true; break;
                case "--tutorial": o.tutorial = true; break;
                // "250" gives ScoreLimit200, "350" gives ScoreLimit300 and "500" gives
                // ScoreLimit500. Any other word, including "one", a typo or a missing value, gives
                // OneRound.
                case "--match": o.matchType = next == "250" ? MatchType.ScoreLimit200 : next == "350" ? MatchType.ScoreLimit300 : next == "500" ? MatchType.ScoreLimit500 : MatchType.OneRound; i++; break;
                case "--theme": o.theme = next == "monster" ? 1 : 0; i++; break;
                case "--turn": o.turnDirection = next == "lobster" ? 1 : 0; i++; break;
                case "--name": o.name = next; i++; break;
                // Any argument not matched above throws, including a stray value. For example,
                // "--match 250 250" consumes the first 250 and then throws on the second.
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return o;
    }
}

public static class GameHost
{
    /// <summary>
    /// Kept here rather than on DeckManager so that the "home" command can reach the scene's Home
    /// button. It is null until BuildGame runs.
    /// </summary>
    public static Button homeButton;
    /// <summary>
    /// The order sets the index of each colour: Command maps a typed colour to this index, and
    /// RegisterPrefabs creates the colour choices in this same order. For example, "green" is 2 and
    /// picks Sellect_green.
    /// </summary>
    static readonly string[] colors = { "red", "blue", "green", "yellow" };

    /// <summary>Managers, prefabs and, at the end of the next frame, the Game scene.</summary>
    public static void Start(GameOptions options)
    {
        // Runs before anything else is created, so the managers and prefabs below come after the
        // reset and the disconnect.
        Engine.Reset();
        PhotonNetwork.Disconnect();
        // Prefabs are registered before the managers exist and before the scene loads, so any path
        // lookup made during startup already finds them.
        RegisterPrefabs();

        // The RoomManager fields are copied from the options right after AddComponent. The card
        // pack is always Basic, which is the only CardPack value.
        RoomManager room = new GameObject("RoomManager").AddComponent<RoomManager>();
        room.isOnline = options.online;
        room.isStackRule = options.stackRule;
        room.isChallengeRule = options.challengeRule;
        room.cardPack = CardPack.Basic;
        room.matchType = options.matchType;

        ApiManager api = new GameObject("ApiManager").AddComponent<ApiManager>();
        api.user = new GameUser { fullname = options.name, playerType = PlayerType.Local };
        api.theme = options.theme;
        api.turnDirection = options.turnDirection;
        // The flag is inverted: passing --tutorial marks the tutorial as not passed, which
        // ApiManager's comment says makes the match the tutorial.
        api.isTutorialPassed = !options.tutorial;

        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        // The sound manager gets one AudioSource for sound effects and two for music, all on its
        // own object.
        sound.soundSource = sound.gameObject.AddComponent<AudioSource>();
        sound.musicSources = new[] { sound.gameObject.AddComponent<AudioSource>(), sound.gameObject.AddComponent<AudioSource>() };

        if (options.online)
        {
            // Connect runs only for an online game; an offline game never calls it.
            room.Connect();
        }
        // The loader is set before LoadScene so that loading "Game" builds its objects. Any other
        // scene name, such as "Home", builds nothing.
        Engine.sceneLoader = name =>
        {
            if (name == "Game")
            {
                BuildGame();
            }
        };
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// A null parent leaves the new object at the scene root; Node passes null that way for prefab
    /// roots and for world objects.
    /// </summary>
    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// T is appended after the other component types and then fetched from the new object, so
    /// callers get the typed component in one call.
    /// </summary>
    static T Node<T>(string name, Transform parent, params Type[] components) where T : Component =>
        Node(name, parent, components.Append(typeof(T)).ToArray()).GetComponent<T>();

    static Text Label(string name, Transform parent) => Node<Text>(name, parent, typeof(RectTransform));

    /// <summary>
    /// Creates four labels named name0 to name3, one per seat. Table reads them by the indexes 0 to
    /// 3.
    /// </summary>
    static Text[] Labels(string name, Transform parent) => Enumerable.Range(0, 4).Select(i => Label(name + i, parent)).ToArray();

    /// <summary>
    /// These buttons live in the built scene and are never instantiated as copies, so a runtime
    /// listener is enough here. Panel prefabs use AnimatedButton instead.
    /// </summary>
    static Button UIButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Node<Button>(name, parent, typeof(RectTransform));
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A panel's button, which stays joined to the panel's copy when the panel is instantiated.</summary>
    static void AnimatedButton(string name, Transform parent, UnityAction onClick)
    {
        // An Animator is added next to the button, and the listener is stored in the event itself
        // rather than only at runtime.
        Ricimi.AnimatedButton button = Node<Ricimi.AnimatedButton>(name, parent, typeof(RectTransform), typeof(Animator));
        UnityEventTools.AddPersistentListener(button.onClick, onClick);
    }

    static void Prefab(string path, GameObject root) => Resources.Add(path, root);

    static void RegisterPrefabs()
    {
        // One turn-direction prefab for each turnDirection value, each with two crab Animators as
        // children.
        foreach (string kind in new[] { "Basic", "Lobster" })
        {
            TurnDirection turn = Node<TurnDirection>("TurnDirection_" + kind, null);
            turn.transform.position = new Vector3(0, 0.5f, 1);
            turn.crabs = new[] { Node<Animator>("Crab0", turn.transform), Node<Animator>("Crab1", turn.transform) };
            Prefab("TurnDirection/TurnDirection_" + kind, turn.gameObject);
        }

        // For each theme, the discard pile sits at x 1.5 and the draw pile at x -1.5, both at y
        // 0.5. The pile component goes on a child named "Pile", not on the prefab root.
        foreach (string theme in new[] { "Basic", "Monster" })
        {
            GameObject discard = Node("DiscardPile_" + theme, null);
            discard.transform.position = new Vector3(1.5f, 0.5f, 0);
            DisCardPile disCardPile = Node<DisCardPile>("Pile", discard.transform, typeof(Animator));
            disCardPile.anim = disCardPile.GetComponent<Animator>();
            disCardPile.anchor = Node("Anchor", disCardPile.transform).transform;
            Prefab("DiscardPile/DiscardPile_" + theme, discard);

            GameObject draw = Node("DrawcardPile_" + theme, null);
            draw.transform.position = new Vector3(-1.5f, 0.5f, 0);
            DrawCardPile drawCardPile = Node<DrawCardPile>("Pile", draw.transform, typeof(Animator));
            drawCardPile.anim = drawCardPile.GetComponent<Animator>();
            drawCardPile.effectCardHighlight = Node<Animator>("Highlight", drawCardPile.transform);
            Prefab("DrawcardPile/DrawcardPile_" + theme, draw);
        }

        foreach (string deck in new[] { "Basic", "Tutorial" })
        {
            DeckData deckData = Node<DeckData>("Deck_" + deck, null);
            // Fills the DeckData fields from BaseDirectory/Resources/Deck/Deck_<name>.json. A
            // missing file throws in File.ReadAllText and stops Start before any manager exists.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Deck", "Deck_" + deck + ".json")), deckData);
            Prefab("Deck/Deck_" + deck, deckData.gameObject);
        }

        foreach (string template in new[] { "CardTemplate_Basic", "CardTemplate_Back_Basic" })
        {
            // The BoxCollider2D is what lets Unity send mouse events such as CardObject's
            // OnMouseUp to a card made from these templates.
            CardObject card = Node<CardObject>(template, null, typeof(SpriteRenderer), typeof(BoxCollider2D));
            card.cardImage = card.GetComponent<SpriteRenderer>();
            Prefab("CardTemplate/" + template, card.gameObject);
        }

        // Creates one prefab for each of the 14 CardEffectType names, named after the enum value.
        foreach (string effect in Common.GetAllCardEffectType(CardPack.Basic))
        {
            CardEffect cardEffect = Node<CardEffect>("Effect_Basic_" + effect, null, typeof(Animator));
            // Only the two wild effects get a progress sprite and the four colour choices, each
            // with a collider so it can be clicked. Other effects have an empty effectSellections,
            // which Command and Table check through its length.
            if (effect == "Wild" || effect == "WildDraw4")
            {
                cardEffect.progress = Node<SpriteRenderer>("Progress", cardEffect.transform);
                cardEffect.effectSellections = colors.Select(c => Node<EffectSellection>("Sellect_" + c, cardEffect.transform, typeof(BoxCollider2D), typeof(Animator))).ToArray();
                // A parallel array of the same four objects, in the same colour order.
                cardEffect.effectSellectionObjects = cardEffect.effectSellections.Select(s => s.gameObject).ToArray();
            }
            Prefab("CardEffect/Effect_Basic_" + effect, cardEffect.gameObject);
        }

        foreach (string effect in Common.GetAllPlayerEffectType(CardPack.Basic))
        {
            // GetAllPlayerEffectType stops before DrawColor, so 17 player-effect prefabs are made,
            // from Draw2 to DrawColor_Yellow. None, DrawColor and Discard get none.
            Prefab("PlayerEffect/Effect_Player_Basic_" + effect, Node("Effect_Player_Basic_" + effect, null, typeof(Animator), typeof(PlayerEffect)));
        }

        for (int i = 1; i <= 6; i++)
        {
            // Six emoji prefabs, numbered 1 to 6 like the emoji buttons that BuildGame makes.
            Prefab("Emoji/Emoji_Lump_" + i, Node("Emoji_Lump_" + i, null, typeof(SpriteRenderer)));
        }

        // The children are named Description, OK and Close; Command finds "OK" and "Close" by
        // those exact names through Child.
        ConfirmationPanel confirmation = Node<ConfirmationPanel>("ConfirmationPanel", null, typeof(RectTransform));
        confirmation.description = Label("Description", confirmation.transform);
        AnimatedButton("OK", confirmation.transform, confirmation.OnOkClick);
        AnimatedButton("Close", confirmation.transform, confirmation.Close);
        Prefab("Panel/ConfirmationPanel", confirmation.gameObject);

        // Has only a Close button, which the "close" command reaches by name.
        InstructionPanel instruction = Node<InstructionPanel>("InstructionPanel", null, typeof(RectTransform));
        instruction.image = Node<Image>("Image", instruction.transform, typeof(RectTransform));
        AnimatedButton("Close", instruction.transform, instruction.Close);
        Prefab("Panel/InstructionPanel", instruction.gameObject);
    }

    /// <summary>The Game scene: DeckManager with its seats, piles' places, buttons, panels and texts.</summary>
    static void BuildGame()
    {
        Node<Camera>("Main Camera", null);
        GameObject deck = new GameObject("DeckManager");
        // The PhotonView is added before DeckManager and handed to it directly through the
        // photonView field.
        PhotonView view = deck.AddComponent<PhotonView>();
        DeckManager dm = deck.AddComponent<DeckManager>();
        dm.photonView = view;
        // Root for the screen UI; seats and the emoji panel are placed outside it.
        Transform ui = Node("Canvas", null, typeof(RectTransform)).transform;

        dm.waitingWindow = Node<WaitingWindow>("WaitingWindow", ui, typeof(RectTransform));
        dm.waitingWindow.progress = Node<Image>("Progress", dm.waitingWindow.transform, typeof(RectTransform));

        // Seat i holds player i: 0 bottom, 1 left, 2 top, 3 right (lower, at y -1).
        Vector3[] seats = { new Vector3(0, -3.5f, 0), new Vector3(-6, 0.5f, 0), new Vector3(0, 3.5f, 0), new Vector3(6, -1, 0) };
        dm.players = new Player[4];
        dm.playerEmojiAnchors = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            Player p = Node<Player>("Player_" + i, null);
            p.transform.position = seats[i];
            p.avatar = Node<Image>("Avatar", p.transform, typeof(RectTransform));
            p.timeBar = Node<Image>("TimeBar", p.transform, typeof(RectTransform));
            p.anim = Node<Animator>("Anim", p.transform);
            p.winAnim = Node<Animator>("Win", p.transform);
            p.playerName = Label("Name", p.transform);
            p.level = Label("Level", p.transform);
            // The score label sits inside a ScorePanel child, not directly under the player.
            p.scoreText = Label("Score", Node("ScorePanel", p.transform, typeof(RectTransform)).transform);
            dm.players[i] = p;
            // Table reports that a player shows an emoji whenever this anchor has any child.
            dm.playerEmojiAnchors[i] = Node("EmojiAnchor", p.transform).transform;
        }

        // The button names below are the ones Command and Child look up, so renaming one breaks
        // its typed command.
        dm.skipButton = UIButton("Skip", ui, dm.OnSkipButton);
        dm.challengeButton = UIButton("Challenge", ui, dm.OnChallengeButton);
        dm.drawButton = UIButton("Draw", ui, dm.OnDrawButton);
        dm.settingButton = UIButton("Setting", ui, dm.OnSettingWindow);
        homeButton = UIButton("Home", ui, dm.OnHome);
        dm.emojiButton = UIButton("Emoji", ui, dm.OnEmojiPanle);
        dm.matchTypeText = Label("MatchType", ui);

        // The settings window is a plain object; its Close child is what "back" clicks.
        dm.settingWindow = Node("SettingWindow", ui, typeof(RectTransform));
        UIButton("Close", dm.settingWindow.transform, dm.OffSettingWindow);

        // Each end-of-round list has four labels in seat order, which Table joins by index.
        dm.endRoundPanel = Node<EndRoundPanel>("EndRoundPanel", ui, typeof(RectTransform));
        dm.endRoundPanel.playerNames = Labels("Name", dm.endRoundPanel.transform);
        dm.endRoundPanel.cardPoints = Labels("Points", dm.endRoundPanel.transform);
        dm.endRoundPanel.scores = Labels("Score", dm.endRoundPanel.transform);
        UIButton("Continue", dm.endRoundPanel.transform, dm.endRoundPanel.OnContinue);

        dm.endGamePanel = Node<EndGamePanel>("EndGamePanel", ui, typeof(RectTransform));
        dm.endGamePanel.playerNames = Labels("Name", dm.endGamePanel.transform);
        dm.endGamePanel.scores = Labels("Score", dm.endGamePanel.transform);
        dm.endGamePanel.winnerName = Label("Winner", dm.endGamePanel.transform);
        UIButton("PlayAgain", dm.endGamePanel.transform, dm.ReLoadGame);
        UIButton("Home", dm.endGamePanel.transform, dm.QuitGame);

        // The emoji panel is a world object at the root, not under the Canvas. Its six children
        // Emoji_1 to Emoji_6 are what "emoji N" finds.
        dm.emojiPanel = Node<EmoJiPanel>("EmojiPanel", null);
        for (int i = 1; i <= 6; i++)
        {
            SpriteButton emoji = Node<SpriteButton>("Emoji_" + i, dm.emojiPanel.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            // Each button is given the panel object, the method name "OnEmoji" and its own number
            // as text.
            emoji.eventObject = dm.emojiPanel.gameObject;
            emoji.method = "OnEmoji";
            emoji.variable = i.ToString();
        }
    }

    /// <summary>
    /// Searches only the direct children and returns the first whose name matches exactly. It
    /// returns null for a null root or when nothing matches.
    /// </summary>
    static GameObject Child(Component root, string name)
    {
        if (root == null)
        {
            return null;
        }
        for (int i = 0; i < root.transform.childCount; i++)
        {
            if (root.transform.GetChild(i).name == name)
            {
                return root.transform.GetChild(i).gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// A typed command as the click that a player makes. False when the player quits.
    /// </summary>
    public static bool Command(string line)
    {
        // Splits on spaces and drops empty pieces, so a blank or all-space line yields no words
        // and changes nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        DeckManager dm = DeckManager.instance;
        RoomManager room = RoomManager.instance;
        if (words.Length == 0)
        {
            return true;
        }
        int n;
        // A leading number picks a card of the local hand, counted from 1. For example, "3" clicks
        // local.cards[2]. Out-of-range numbers and cards without an object are ignored, and the
        // line still counts as handled.
        if (int.TryParse(words[0], out n) && dm != null && dm.GetLocalPlayer() != null)
        {
            Player local = dm.GetLocalPlayer();
            if (n >= 1 && n <= local.cards.Count && local.cards[n - 1].cardObject != null)
            {
                Engine.Click(local.cards[n - 1].cardObject.gameObject);
            }
            return true;
        }
        string command = words[0].ToLowerInvariant();
        // A colour word counts only while the active card effect has at least that many choices.
        // For example, "yellow" is index 3 and needs four.
        int color = Array.IndexOf(colors, command);
        if (color >= 0)
        {
            if (dm.activeCardEffect != null && dm.activeCardEffect.effectSellections.Length > color)
            {
                Engine.Click(dm.activeCardEffect.effectSellections[color].gameObject);
            }
            return true;
        }
        switch (command)
        {
            case "draw": Engine.Click(dm.drawButton.gameObject); break;
            case "skip": Engine.Click(dm.skipButton.gameObject); break;
            case "challenge": Engine.Click(dm.challengeButton.gameObject); break;
            case "emoji":
                // "emoji N" takes N as typed. "emoji 7" or "emoji x" matches no child, so Click
                // receives null; a bare "emoji" clicks the panel's opening button.
                if (words.Length > 1)
                {
                    Engine.Click(Child(dm.emojiPanel, "Emoji_" + words[1]));
                }
                else
                {
                    Engine.Click(dm.emojiButton.gameObject);
                }
                break;
            case "settings": Engine.Click(dm.settingButton.gameObject); break;
            case "back": Engine.Click(Child(dm.settingWindow.transform, "Close")); break;
            case "home": Engine.Click(homeButton.gameObject); break;
            // A non-null confirmationPanel marks an open confirmation, as Table also assumes; with
            // none open, Child returns null.
            case "ok": Engine.Click(Child(room.confirmationPanel, "OK")); break;
            case "close":
                // "close" clicks both panels' Close buttons, so it works on whichever one is open.
                Engine.Click(Child(room.confirmationPanel, "Close"));
                Engine.Click(Child(room.instructionPanel, "Close"));
                break;
            case "esc": Engine.PressKey(KeyCode.Escape); break;
            case "continue": Engine.Click(Child(dm.endRoundPanel, "Continue")); break;
            case "again": Engine.Click(Child(dm.endGamePanel, "PlayAgain")); break;
            case "leave": Engine.Click(Child(dm.endGamePanel, "Home")); break;
            // Sends OnApplicationPause with true to pause and false to resume, as the engine would
            // on losing or regaining focus.
            case "pause": Engine.Broadcast("OnApplicationPause", true); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); break;
            case "join":
                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
                // Adds a player to the Photon room with a name (default "Guest"), avatar 1 and
                // level 1.
                properties["Fullname"] = words.Length > 1 ? words[1] : "Guest";
                properties["AvatarId"] = 1;
                properties["Level"] = 1;
                PhotonNetwork.AddPlayer(properties);
                break;
            case "part":
                // Removes the last of the other players, and does nothing when none are left.
                if (PhotonNetwork.otherPlayers.Length > 0)
                {
                    PhotonNetwork.RemovePlayer(PhotonNetwork.otherPlayers.Last());
                }
                break;
            // The only command that returns false.
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        return true;
    }

    /// <summary>
    /// A card with no colour shows only its type, such as "WildDraw4". A coloured card shows its
    /// colour, then its type with "Number" removed, so Red Number7 becomes "Red 7" and Blue Skip
    /// stays "Blue Skip".
    /// </summary>
    static string Name(Card c) => c.cardColor == CardColor.None ? c.cardType.ToString() : c.cardColor + " " + c.cardType.ToString().Replace("Number", "");

    /// <summary>
    /// Uses activeInHierarchy, so a component whose own object is active still counts as hidden
    /// when a parent is inactive.
    /// </summary>
    static bool Shown(Component c) => c != null && c.gameObject.activeInHierarchy;

    /// <summary>The table as the player sees it.</summary>
    public static string Table()
    {
        DeckManager dm = DeckManager.instance;
        if (dm == null || dm.gameState == GameState.None)
        {
            // An empty table matches Program's starting text, so nothing is printed before the
            // game begins.
            return "";
        }
        if (dm.gameState == GameState.Waiting || dm.gameState == GameState.Loading)
        {
            // While the waiting window is up, this reports the room's player count; otherwise the
            // line is "Dealing".
            return Shown(dm.waitingWindow) ? "Waiting for players: " + PhotonNetwork.playerList.Length + " in the room\n" : "Dealing\n";
        }
        StringBuilder s = new StringBuilder();
        if (dm.activeCard != null)
        {
            s.AppendLine("Top: " + Name(dm.activeCard) + "   colour: " + dm.activeColor + "   direction: " + dm.gameDirection + "   " + dm.matchTypeText.text);
        }
        for (int i = 0; i < dm.players.Length; i++)
        {
            Player p = dm.players[i];
            // The player in turn gets " > ". For example: " > You (Local): 7 cards, score 0,
            // Draw2".
            s.AppendLine((p.playerState == PlayerState.InTurn ? " > " : "   ") + p.pName + " (" + p.playerType + "): " + p.cards.Count + " cards, score " + p.GetScore()
                + (p.playerEffect != PlayerEffectType.None ? ", " + p.playerEffect : "") + (dm.playerEmojiAnchors[i].childCount > 0 ? ", shows an emoji" : ""));
        }
        Player local = dm.GetLocalPlayer();
        if (local != null && local.cards.Count > 0)
        {
            // Hand numbers start at 1, as the number commands expect. "*" marks a playable card
            // and "^" the selected one, for example "1:Red 7*  2:Wild^".
            s.AppendLine("Hand: " + string.Join("  ", local.cards.Select((c, i) => (i + 1) + ":" + Name(c)
                + (c.cardObject != null && c.cardObject.isPlayable ? "*" : "") + (c.cardObject != null && c.cardObject.isSellected ? "^" : ""))));
        }
        // Lists only the shown buttons, always in the order draw, skip, challenge.
        string buttons = string.Join(" ", new[] { ("draw", dm.drawButton), ("skip", dm.skipButton), ("challenge", dm.challengeButton) }.Where(b => Shown(b.Item2)).Select(b => b.Item1));
        if (buttons.Length > 0)
        {
            s.AppendLine("Buttons: " + buttons);
        }
        // Asks for a colour only when no colour is active, the active effect offers choices, and
        // the local player is the one to choose.
        if (dm.activeColor == CardColor.None && dm.activeCardEffect != null && dm.activeCardEffect.effectSellections.Length > 0 && dm.activePlayer == local)
        {
            s.AppendLine("Pick a colour: red blue green yellow");
        }
        if (dm.settingWindow.activeSelf)
        {
            s.AppendLine("Settings open (back)");
        }
        if (RoomManager.instance.confirmationPanel != null)
        {
            s.AppendLine("Confirm: " + RoomManager.instance.confirmationPanel.description.text + " (ok / close)");
        }
        if (RoomManager.instance.instructionPanel != null)
        {
            s.AppendLine("Instruction panel open (close)");
        }
        if (Shown(dm.emojiPanel))
        {
            s.AppendLine("Emoji: emoji 1 .. emoji 6");
        }
        if (Shown(dm.endRoundPanel))
        {
            // Always reads seats 0 to 3, matching the four labels that Labels created for each
            // list.
            s.AppendLine("Round over: " + string.Join(", ", Enumerable.Range(0, 4).Select(i => dm.endRoundPanel.playerNames[i].text + " " + dm.endRoundPanel.cardPoints[i].text + " points, score " + dm.endRoundPanel.scores[i].text)) + " (continue)");
        }
        if (Shown(dm.endGamePanel))
        {
            s.AppendLine("Match over, winner " + dm.endGamePanel.winnerName.text + ": " + string.Join(", ", Enumerable.Range(0, 4).Select(i => dm.endGamePanel.playerNames[i].text + " " + dm.endGamePanel.scores[i].text)) + " (again / leave)");
        }
        return s.ToString();
    }
}
