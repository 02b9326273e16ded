/*
 * Serializable player record holding display name, Photon id, avatar id, player type, and level
 * stored as a string.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    [SerializeField]
    public string playerName;
    [SerializeField]
    public int photonId;
    [SerializeField]
    public string avatarId;
    [SerializeField]
    public PlayerType playerType;
    [SerializeField]
    public string level;
}
