/*
 * Estimates the coins earned while the game was closed for timeSpan seconds. The estimate uses
 * stocked product counters, on-duty staff, chair count and store size, shaped by the static tuning
 * values. LastWorkRemaingTimes snapshots each staff member's remaining work time; it is filled
 * when StaffManager finishes loading its XML and refreshed at the start of each computation.
 * ComputeOfflineEarning returns the rounded coin total and reports an estimated number of products
 * sold through its ref parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfflineEarningController : MonoBehaviour 
{
    /// <summary>
    /// Final multiplier on the computed coins; for example, 100 coins becomes 87.
    /// </summary>
    public static float EarningModifier = 0.87f;
    public static float AvgCustomerWalkTimeAtSmallestStore = 5.0f;
    public static float CustomerWalkTimeToStoreSizeIncreaseRatio = 0.4f;
    public static float AvgCustomerWaitAtTableTime = 8.0f;
    public static float AvgCustomerUseProductTime = 35.0f;
    /// <summary>
    /// Tables one staff member can cover; the value is interpolated from 3 at the lowest speed
    /// level to 7 at the highest.
    /// </summary>
    public static int NumTablesCapableToServeAtMinSpeedLv = 3;
    public static int NumTablesCapableToServeAtMaxSpeedLv = 7;
    /// <summary>
    /// Staff key to workRemainingTime; it stays null until the first fetch, and
    /// ComputeOfflineEarning treats null as not ready.
    /// </summary>
    public static Dictionary<string, int> LastWorkRemaingTimes;
	
	void Awake()
	{
		StaffManager.OnXMLInited += FetchStaffsWorkHoursLeft;
	}

    public static void FetchStaffsWorkHoursLeft()
    {
        // A fresh dictionary is built on each call; if there is no save data, it stays empty.
        LastWorkRemaingTimes = new Dictionary<string, int>();
        if (StaffManager.StaffSaveDatas != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, StaffSaveData> data in StaffManager.StaffSaveDatas)
            {
                LastWorkRemaingTimes[data.Key] = data.Value.workRemainingTime;
            }
        }
    }

    public static int ComputeOfflineEarning(float timeSpan, ref int numProductsSold)
    {
        // Early returns give 0 coins and leave numProductsSold as the caller passed it.
        if (LastWorkRemaingTimes == null)
        {
            Debug.LogWarning("Staff data not inited yet");
            return 0;
        }
        Store store = Store.CurrentStore;
        FetchStaffsWorkHoursLeft();
        if (!store.canOpenStore)
        {
            return 0;
        }
        if (store.initialNumAvailableChairs == 0)
        {
            return 0;
        }
        if (store.nonEmptyProductCounters.Count == 0)
        {
            return 0;
        }
        if (StaffManager.StaffSaveDatas.Count == 0)
        {
            return 0;
        }
        float coinsPerPeople = 0f;
        float totalCoinsPerSecond = 0f;
        float avgCoinsPerDish = 0f;
        int numProducts = 0;
        int numProductCategories = 0;
        // Example: a counter with 10 of a 5-coin dish and one with 4 of a 20-coin dish give
        // avgCoinsPerDish 25 (a mean of 12.5 over 2 categories), totalCoinsPerSecond 130 and
        // numProducts 14.
        foreach (ProductCounter productCounter in store.nonEmptyProductCounters)
        {
            if (productCounter.productPool != null && productCounter.productPool.quantity > 0)
            {
                ProductGenericData productData = ProductSystem.GetProductGenericData(productCounter.productPool.product.productLifeCycleCategoryIndex, productCounter.productPool.product.productLifeCycleItemIndex);
                if (productData != null) {
                    avgCoinsPerDish += ProductSystem.GetProductGenericData(productCounter.productPool.product.productLifeCycleCategoryIndex, productCounter.productPool.product.productLifeCycleItemIndex).coinsEarnedPerDish;
                    totalCoinsPerSecond += productCounter.productPool.quantity * ProductSystem.GetProductGenericData(productCounter.productPool.product.productLifeCycleCategoryIndex, productCounter.productPool.product.productLifeCycleItemIndex).coinsEarnedPerDish;
                    numProducts += productCounter.productPool.quantity;
                    numProductCategories++;
                }
                else
                {
                    Debug.LogWarning("Product data not exist, ignore.");
                }
            }
        }
        StaffAbilityLimitData maxTipsChance = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsChance];
        StaffAbilityLimitData maxTipsRatio = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsQuantityRatio];
        StaffAbilityLimitData maxSpeed = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.Speed];
        float avgTipsRatio = 0f;
        float numCustomerAtOnceAvailable = 0f;
        int numStaffs = 0;
        foreach (KeyValuePair<string, StaffSaveData> data in StaffManager.StaffSaveDatas)
        {
            StaffSaveData staffData = data.Value;
            if (!staffData.isOnDuty)
            {
                continue;
            }
            if (!StaffManager.StaffDatasMap.ContainsKey(staffData.staffID))
            {
                Debug.LogWarning("Staff data not exist, ignore.");
                continue;
            }
            StaffLvData staffLvData = StaffManager.StaffDatasMap[staffData.staffID].staffLvData[staffData.currentLv];
            // A staff member's tips share is the tips-ratio ability multiplied by the tips-chance
            // ability, both read from bonusTips and scaled by their limits.
            avgTipsRatio += Staff.GetAbility(staffLvData.bonusTips, maxTipsRatio) * Staff.GetAbility(staffLvData.bonusTips, maxTipsChance);
            // Example: speed 2 with a maximum level of 4 gives 3 + 4*2/4 = 5 tables; with 50 of
            // 100 seconds of work left, this staff member adds 0.5 * 5 = 2.5.
            numCustomerAtOnceAvailable += Mathf.Clamp(LastWorkRemaingTimes[staffData.staffID] / timeSpan, 0f, 1f) * (NumTablesCapableToServeAtMinSpeedLv + (NumTablesCapableToServeAtMaxSpeedLv - NumTablesCapableToServeAtMinSpeedLv) * staffLvData.speed / maxSpeed.maxLv);
            numStaffs++;
        }
        if (numStaffs == 0)
        {
            return 0;
        }
        float avgStaffTipsRatio = avgTipsRatio / numStaffs;
        // Example: a mean dish value of 12.5 with an average tips ratio of 0.2 gives 15 coins per
        // customer.
        coinsPerPeople = avgCoinsPerDish / numProductCategories * (1.0f + avgStaffTipsRatio);
        // Share of chairs the staff can cover, capped at 1; for example, 2.5 over 5 chairs gives
        // 0.5.
        float maxCustomerServedPercentage = Mathf.Min(numCustomerAtOnceAvailable / store.initialNumAvailableChairs, 1f);
        // Example: with the default values and a store area twice Store.MinArea, walking takes 5 *
        // 1.4 = 7 seconds, for 35 + 8 + 7 = 50 seconds per customer.
        float avgCustomerServeTime = AvgCustomerUseProductTime + AvgCustomerWaitAtTableTime + AvgCustomerWalkTimeAtSmallestStore * (1.0f + CustomerWalkTimeToStoreSizeIncreaseRatio * ((float)(store.storeData.numCols * store.storeData.numRow) - Store.MinArea) / Store.MinArea);
        float maxCustomerPersonPerSec = 1f / avgCustomerServeTime;
        // Arrivals per chair per second, capped at one customer per serve time (0.02 in the
        // 50-second example).
        float avgCustomerArriving = Mathf.Min(store.getCustomerGenerationPerMin(1.0f) / 60.0f / store.initialNumAvailableChairs, maxCustomerPersonPerSec);
        float numPeopleArrivingPerSec = avgCustomerArriving * store.initialNumAvailableChairs * maxCustomerServedPercentage;
        float earnAmountPerSec = coinsPerPeople * numPeopleArrivingPerSec;
        // Earnings over the span can never exceed the value of all stocked dishes plus tips.
        float coins = Mathf.Min(earnAmountPerSec * timeSpan, totalCoinsPerSecond * (1.0f + avgStaffTipsRatio));
        float earning = EarningModifier * coins;
        // The estimate of products sold is rounded up, so any positive earning counts at least one
        // product.
        numProductsSold = (int)Mathf.Ceil(earning / coinsPerPeople);
        return (int)Mathf.Round(earning);
    }
}
