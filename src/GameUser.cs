/*
 * Extends the Mage User model with the player's type.
 */
using Mage.Models.Users;
using UnityEngine;

public class GameUser : User
{
    public PlayerType playerType;
}
