/*
 * Data for one building upgrade: identity, purchase state, technology cost and stat deltas. The
 * main constructor builds it from raw values, and the copy constructor clones another upgrade's
 * stats with fresh purchase state. GetDescription turns the first nonzero stat, in a fixed
 * priority order, into a one-line tooltip with rich-text color tags.
 */
using UnityEngine;

public class Upgrade
{
	public int id;
	public int buildingID;
	public int index; // 0 to 3 for building types that have multiple upgrades
	
	/// <summary>
	/// UIBuildingUpgrade shows a button only when available is true, and treats unlocked as bought.
	/// </summary>
	public bool available;
	public bool unlocked;
	/// <summary>
	/// Starts at -1 in both constructors.
	/// </summary>
	public int purchaseOrder;
	
	/// <summary>
	/// Price in technology points, compared with the player's unspent technology before unlocking.
	/// </summary>
	public int cost;
	
	public float constructionTime;
	
	public float metalCost;
	public float energyCost;
	
	public int territoryRange;
	public int range;
	public int minRange;
	
	public float metalProduction;
	public float metalStorage;
	public float energyProduction;
	public float energyStorage;
	public int technology;
	
	public float reload;
	public float damage;
	public float maxHealth;
	public float maxShield;
	
	/// <summary>
	/// The eight bonus fields affect adjacent buildings, going by the text GetDescription gives
	/// them.
	/// </summary>
	public float bonusEnergyProduction; // % increase
	public float bonusMetalCost; // % decrease
	public float bonusEnergyCost; // % decrease
	public float bonusDamage; // % increase
	public float bonusMetalProduction; // % increase
	public float bonusReload; // % decrease
	public float bonusDamageReduction; // % decrease
	public float bonusHealthRegen; // amount + 
	
	
	/// <summary>
	/// Parameter order differs from field order: after cost come territory range, range and min
	/// range, then construction time and the remaining stats. Every new upgrade starts available,
	/// locked and with purchaseOrder -1.
	/// </summary>
	public Upgrade (int i, int bid, int ix, int c, int tr, int r, int mr, float ct, float mc, float ec, float mp, float ms, float ep, float es, int te, float rr, float dmg, float hp, float sh, float bep, float bmc, float bec, float bd, float bmp, float br, float bdr, float bhr)
	{
		id = i;
		buildingID = bid;
		index = ix;
		available = true;
		unlocked = false;
		purchaseOrder = -1;
		
		cost = c;
		constructionTime = ct;
		
		metalCost = mc;
		energyCost = ec;
		
		territoryRange = tr;
		range = r;
		minRange = mr;
		
		metalProduction = mp;
		metalStorage = ms;

		energyProduction = ep;
		energyStorage = es;
		technology = te;

		reload = rr;
		damage = dmg;
		
		maxHealth = hp;
		maxShield = sh;
		
		bonusEnergyProduction = bep;
		bonusMetalCost = bmc;
		bonusEnergyCost = bec;
		bonusDamage = bd;
		bonusMetalProduction = bmp;
		bonusReload = br;
		bonusDamageReduction = bdr;
		bonusHealthRegen = bhr;
	}
	
	/// <summary>
	/// Copies every identity and stat field from u but resets available, unlocked and
	/// purchaseOrder, so a clone is always an unpurchased upgrade.
	/// </summary>
	public Upgrade (Upgrade u)
	{
		id = u.id;
		buildingID = u.buildingID;
		index = u.index;
		cost = u.cost;
		available = true;
		unlocked = false;
		purchaseOrder = -1;
		
		cost = u.cost;
		constructionTime = u.constructionTime;
		
		metalCost = u.metalCost;
		energyCost = u.energyCost;
		
		territoryRange = u.territoryRange;
		range = u.range;
		minRange = u.minRange;
		
		metalProduction = u.metalProduction;
		metalStorage = u.metalStorage;
		energyProduction = u.energyProduction;
		energyStorage = u.energyStorage;
		technology = u.technology;
		
		reload = u.reload;
		damage = u.damage;
		
		maxHealth = u.maxHealth;
		maxShield = u.maxShield;
		
		bonusEnergyProduction = u.bonusEnergyProduction;
		bonusMetalCost = u.bonusMetalCost;
		bonusEnergyCost = u.bonusEnergyCost;
		bonusDamage = u.bonusDamage;
		bonusMetalProduction = u.bonusMetalProduction;
		bonusReload = u.bonusReload;
		bonusDamageReduction = u.bonusDamageReduction;
		bonusHealthRegen = u.bonusHealthRegen;
	}
	
	/// <summary>
	/// Returns text for only the first matching field in this order, or an empty string when none
	/// match; e.g. range 0, minRange 0 and constructionTime -2 give "Decrease construction time by
	/// &lt;color=white&gt;2&lt;/color&gt;".
	/// </summary>
	public string GetDescription ()
	{
		if (range != 0)
		{
			return "Increase range by <color=white>" + range + "</color>";
		}
		else if (minRange != 0)
		{
			return "Increase minimum range by <color=white>" + minRange + "</color>";
		}
		else if (constructionTime < 0.0f)
		{
			return "Decrease construction time by <color=white>" + (-constructionTime) + "</color>";
		}
		else if (metalCost < 0.0f)
		{
			return "Decrease metal cost by <color=white>" + (-metalCost) + "</color>";
		}
		else if (energyCost < 0.0f)
		{
			return "Decrease energy usage by <color=white>" + (-energyCost) + "</color>";
		}
		else if (metalProduction > 0.0f)
		{
			return "Increase metal production by <color=white>" + metalProduction + "</color>";
		}
		else if (metalStorage > 0.0f)
		{
			return "Increase metal storage by <color=white>" + metalStorage + "</color>";
		}
		else if (energyProduction > 0.0f)
		{
			return "Increase energy production by <color=white>" + energyProduction + "</color>";
		}
		else if (energyStorage > 0.0f)
		{
			return "Increase energy storage by <color=white>" + energyStorage + "</color>";
		}
		else if (technology > 0)
		{
			return "Increase technology by <color=white>" + technology + "</color>";
		}
		else if (reload < 0.0f)
		{
			return "Decrease reload time by <color=white>" + (-reload) + "</color>";
		}
		else if (damage > 0.0f)
		{
			return "Increase damage by <color=white>" + damage + "</color>";
		}
		else if (damage < 0.0f)
		{
			// A negative damage is described as healing.
			return "Increase healing by <color=white>" + (-damage) + "</color>";
		}
		else if (maxHealth > 0.0f)
		{
			return "Increase max health by <color=white>" + maxHealth + "</color>";
		}
		else if (maxShield > 0.0f)
		{
			return "Increase max shield by <color=white>" + maxShield + "</color>";
		}
		else if (bonusEnergyProduction > 0.0f)
		{
			// Fractions become floored percents: bonusEnergyProduction 0.25 reads "+25%".
			return "<color=white>+" + Mathf.FloorToInt(bonusEnergyProduction * 100) + "%</color> energy production to adjacent buildings";
		}
		else if (bonusMetalCost > 0.0f)
		{
			return "<color=white>-" + Mathf.FloorToInt(bonusMetalCost * 100) + "%</color> metal cost to adjacent buildings";
		}
		else if (bonusEnergyCost > 0.0f)
		{
			return "<color=white>-" + Mathf.FloorToInt(bonusEnergyCost * 100) + "%</color> energy cost to adjacent buildings";
		}
		else if (bonusDamage > 0.0f)
		{
			return "<color=white>+" + Mathf.FloorToInt(bonusDamage * 100) + "%</color> weapon damage to adjacent buildings";
		}
		else if (bonusMetalProduction > 0.0f)
		{
			return "<color=white>+" + Mathf.FloorToInt(bonusMetalProduction * 100) + "%</color> metal production to adjacent buildings";
		}
		else if (bonusReload > 0.0f)
		{
			return "<color=white>-" + Mathf.FloorToInt(bonusReload * 100) + "%</color> reload time to adjacent buildings";
		}
		else if (bonusDamageReduction > 0.0f)
		{
			return "<color=white>-" + Mathf.FloorToInt(bonusDamageReduction * 100) + "%</color> damage recieved to adjacent buildings";
		}
		else if (bonusHealthRegen > 0.0f)
		{
			// Regeneration is a flat amount, floored without scaling by 100.
			return "<color=white>+" + Mathf.FloorToInt(bonusHealthRegen) + "</color> health regeneration to adjacent buildings";
		}
		else
		{
			return string.Empty;
		}
	}
}
