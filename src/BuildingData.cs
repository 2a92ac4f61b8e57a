/// <summary>
/// Holds one building type's static stats: costs, build rules, production and storage, combat
/// values and technology bonuses. All fields are filled once by the constructor and have no
/// behaviour of their own.
/// </summary>
public class BuildingData
{
    public int id;
    public string name;
    public string description;
    public int type;
    public int buildKey;
    public bool requireLand;
    public float constructionTime;
    public float metalCost;
    public float energyCost;
    public int territoryRange;
    public bool requireMetal;
    public bool requireSteam;

    public int range;
    public int minRange;
    public string rangeType;
    public float metalProduction;
    public float metalStorage;
    public float energyProduction;
    public float energyStorage;
    public float reload;
    public int projectileID;
    public float damage;
    public float maxHealth;
    public float maxShield;
    public int explosionID;
    public int targetType;

    public int technology;
    public float bonusEnergyProduction;
    public float bonusMetalCost;
    public float bonusEnergyCost;
    public float bonusDamage;
    public float bonusMetalProduction;
    public float bonusReload;
    public float bonusDamageReduction;
    public float bonusHealthRegen;


    //type: 0 = Core, 1 = Aero, 2 = Turret, 3 = Terminal, 4 = Extractor, 5 = Panel, 6 = Shield, 7 = Converter
    public BuildingData(int i, string n, int t, int b, bool rl, bool rm, bool rs, int tr, int r, int mr, string rt, 
        float ct, float mc, float ec, float mp, float ms, float ep, float es, int te, float rr, int pid, float dmg, 
        float hp, float sh, int e, int tt, float bep, float bmc, float bec, float bd, float bmp, float br, float bdr, float bhr, string desc)
    {
        // Arguments are read positionally and their order differs from the field order. rl, rm and
        // rs come before tr, te comes right after es, and desc is the final argument even though
        // description is assigned third.
        id = i;
        name = n;
        description = desc;
        type = t;
        buildKey = b;
        requireLand = rl;
        constructionTime = ct;
        metalCost = mc;
        energyCost = ec;
        territoryRange = tr;
        requireMetal = rm;
        requireSteam = rs;
        // Both range and minRange are whole numbers, unlike the float production and combat
        // values. rangeType stores whatever string it is given.
        range = r;
        minRange = mr;
        rangeType = rt;

        metalProduction = mp;
        metalStorage = ms;
        energyProduction = ep;
        energyStorage = es;
        // Technology is given as an int between energy storage and reload.
        technology = te;

        reload = rr;
        projectileID = pid;
        damage = dmg;
        maxHealth = hp;
        maxShield = sh;
        explosionID = e;
        targetType = tt;

        // The bonus fields are plain copies of the final floats, taken in order from bep to bhr.
        bonusEnergyProduction = bep;
        bonusMetalCost = bmc;
        bonusEnergyCost = bec;
        bonusDamage = bd;
        bonusMetalProduction = bmp;
        bonusReload = br;
        bonusDamageReduction = bdr;
        bonusHealthRegen = bhr;
    }
}
