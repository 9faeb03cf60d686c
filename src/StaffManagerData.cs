/*
 * Plain data holders for staff: ability limits per ability type, stats and upgrade cost per level,
 * and each staff member's saved level, duty timing and duty state.
 */
using UnityEngine;
using System;

public class StaffAbilityLimitData
{
	public StaffAbilityType abilityType;
	public float minAbility;
	public float maxAbility;
	public int maxLv;
}

public class StaffLvData
{
	public int speed;
	public int bonusTips;
	public int bonusHappiness;
	public int health;
	/// <summary>
	/// Says which currency upgradePrice is charged in.
	/// </summary>
	public CurrencyType currencyType;
	public int upgradePrice;
}

public class StaffSaveData
{
	public string staffID;	
	public int currentLv;	
	public DateTime workFinishTime;
	public DateTime restFinishTime;
	public int workRemainingTime;
	public StaffDutyState staffDutyState;
	public bool isOnDuty;
	public bool isFirstTimeOnDuty;
}
