/*
 * Player wraps a PlayerData record of identity, coin balances, level, experience, likes, trophies,
 * login times and newbie bonus flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player
{
		public PlayerData playerData;
}

public class PlayerData
{
		public string ID;
		public string playerName;
		public int basicCoins;
		public int premiumCoins;
		public int playerLevel;
		public int playerExp;
		public int numBeingLikes;
		public int numLikesToClaim;
		public bool isInitedGame;
		/// <summary>
		/// Starts as an empty list, whereas didEarnNewbieBonuses stays null until assigned.
		/// </summary>
		public List<string> trophiesGot = new List<string>();
		
		public int ownProductCreatorSlot;
		
		public DateTime lastLogoutTime;
		public DateTime FirstLoginTime;
		
		public List<bool> didEarnNewbieBonuses;
		
}
