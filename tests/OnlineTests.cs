/*
 * Starts online matches and adds, removes or disconnects Photon players to check the waiting room,
 * seat assignment, the change of master and the return home.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Harness;

public class OnlineTests
{
    [Fact]
    public void MatchStartsAfterTheWaitWithThisPlayerAndThreeAISeats()
    {
        // Seeds and starts by hand, because Start would wait for Playing and miss the Waiting
        // state checked next.
        UnityEngine.Random.InitState(1);
        GameHost.Start(new GameOptions { online = true });
        Run(1);
        Assert.True(RoomManager.instance.isConnected);
        Assert.True(dm.waitingWindow.gameObject.activeSelf);
        Assert.Equal(GameState.Waiting, dm.gameState);

        Assert.True(Until(() => dm.gameState == GameState.Playing, 60));
        Assert.False(dm.waitingWindow.gameObject.activeSelf);
        // The room closes once play begins.
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.Equal(PhotonNetwork.player.ID, Seat(0).photonId);
        Assert.Equal("You", Seat(0).pName);
        Assert.All(dm.players.Skip(1), p => Assert.Equal(PlayerType.AILocal, p.playerType));
        Assert.All(dm.players, p => Assert.Equal(7, p.cards.Count));
        Assert.True(Until(() => dm.disCardPile.cards.Count > 2, 60));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void LeavingMemberIsReplacedByTheAIAndMasterComesBack()
    {
        UnityEngine.Random.InitState(1);
        GameHost.Start(new GameOptions { online = true });
        Run(0.1f);
        Hashtable guest = new Hashtable();
        guest["Fullname"] = "Guest";
        guest["AvatarId"] = 2;
        guest["Level"] = 3;
        // A second member joins during the wait with name, avatar and level properties, and then
        // holds a Remote seat.
        PhotonPlayer other = PhotonNetwork.AddPlayer(guest);
        Assert.True(Until(() => dm.gameState == GameState.Playing, 60));
        Player seat = dm.players.Single(p => p.photonId == other.ID);
        Assert.Equal(PlayerType.Remote, seat.playerType);
        Assert.Equal("Guest", seat.pName);

        // After pause this client is no longer master and two AI seats count as AIRemote.
        GameHost.Command("pause");
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal(2, dm.players.Count(p => p.playerType == PlayerType.AIRemote));

        // When the member leaves, this client is master again and that seat becomes a third
        // AILocal one.
        PhotonNetwork.RemovePlayer(other);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(3, dm.players.Count(p => p.playerType == PlayerType.AILocal));
        Assert.Equal(PlayerType.AILocal, seat.playerType);
    }

    [Fact]
    public void LostConnectionEndsAtHome()
    {
        Start(new GameOptions { online = true });
        PhotonNetwork.Disconnect();
        Run(0.1f);
        Assert.False(RoomManager.instance.isConnected);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }
}
