/// <summary>
/// Holds a staff type's identity, assets, prices, recovery and work timing, and per-level data;
/// StaffDutyStatus records which staff is assigned to a site and whether it is there.
/// </summary>
public class StaffData
{
    public string staffID;
    public string assetPath;
    public string staffName;

    public CurrencyType currencyType;

    public int recoverNeedSec;
    public int recoverPrice;

    public CurrencyType recoverCurrenyType;
    public int workSecPerHealth;
    public int workRemainingTime;

    public int hirePrice;

    public string normalThumbnailPath;
    public string sleepThumbnailPath;

    public StaffLvData[] staffLvData;
}

[System.Serializable]
public class StaffDutyStatus
{
    public Staff staffOnDuty;

    public bool isDutyStaffAtSite;
}
