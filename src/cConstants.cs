/// <summary>
/// Holds tuning values in one static class. The fields are static but neither const nor readonly,
/// so any code can reassign them at run time, and the new value holds for every later reader.
/// </summary>
public static class cConstants
{
	public static float GlyphSpinSpeed = 4;

	public static float PowerUpDamageMultiplier = 0.5f;
	public static float MonsterSpawnDelay = 0.25f;
	public static float DamageTimer = 0.5f;
	public static float StatusEffectTimer = 0.75f;
	public static float HealthBarDelayTimer = 0.5f;
	public static float WaveBase = 3.7f;
	public static float WavePerLevel = 0.09f;
	public static float MonsterHealthBase = 6;
	public static float MonsterHealthPerLevel = 1.6f;
	public static float MonsterDamageBase = 0.7f;
	public static float MonsterDamagePerLevel = 0.2f;
	public static float PlayerHealthBase = 10;
	public static float PlayerHealthPerLevel = 0.75f;
	public static float PlayerDamagePerLevel = 0.1f;
	/// <summary>
	/// LevelUpBase and LevelUpDelta are int, unlike most of their neighbours. In C# dividing one
	/// int by another truncates, so 6 / 4 gives 1.
	/// </summary>
	public static int LevelUpBase = 6;
	public static int LevelUpDelta = 1;
	public static float MinGoldPerLevel = 7.5f;
	public static float MaxGoldPerLevel = 15;
	public static int BossLevelBonus = 2;
	public static int StatusBreakThreshold = 4;
	public static float BossBaseResist = 0.2f;
	public static float DiscoveryXP = 0.5f;
	public static int LimitBreak = 6;
	public static int PatronTierPurchases = 24;
	public static float ChainDamageMultiplierBase = 0.1f;
	public static float ReversalDamageMultiplierBase = 2;
	public static float ReversalDamageBonus = 0.5f;
	public static float AftertouchDamage = 0.1f;
	public static float BackfireDamage = 0.5f;
	public static float HealthBonus = 0.1f;
	public static float GoldBonus = 0.05f;
	public static float DoomsdayDamage = 0.5f;
	public static int InvalidateTimer = 2;
	public static float SpellGemBonusDamage = 0.25f;
	public static int SpellUpgradeCostPerLevel = 1;
	public static float FirstIslandMultiplier = 0.75f;
	public static float MinHealthPotionStrength = 0.25f;
	public static float ElementalResistance = 0.25f;
	public static float ElementalWeakness = 2;
	public static float PlayerElementalResistance = 0.1f;
	public static float PlayerElementalWeakness = 1.1f;
	public static float GearAttack = 0.1f;
	public static float GearNegativeAttack = 0.05f;
	public static float GearDefend = 0.003f;
	public static float GearNegativeDefend = 0.0015f;
	public static float GearResist = 0.05f;
	public static float ItemResist = 0.25f;
	public static float FamiliarResist = 0.15f;
	public static float MaterialDropRate = 0.5f;
	public static float DamageBurn = 0.5f;
	public static float DamagePoison = 0.3f;
	public static float DamageBleed = 0.3f;
	public static float DamageInfect = 0.125f;
	public static float DamageFreeze = 0.4f;
	public static float HealRegen = 0.125f;
	public static float DamageGravityPerTurn = 0.1f;
	public static float DamageConstrict = 0.5f;
	public static float DamageRage = 0.1f;
	public static float DamageProtection = 0.2f;
	public static float DamageConfuse = 0.2f;
	public static int CurseDuration= 2;
	public static float MissBlind = 0.5f;
	public static float MissFreeze = 0.3f;
	public static float MissRoot = 0.75f;
	public static float MissConstrict = 0.4f;
	public static float MissConfuse = 0.5f;
	public static int MaxAffinityLevel = 5;
	public static int MaxAttributeLevel = 5;
	public static float AffinityDamage = 0.2f;
	public static float AttributeResistance = 0.05f;
	public static int MaxFamiliarLevel = 5;
	public static int SpellUnlock6 = 12;
	public static int SpellUnlock5 = 9;
	public static int SpellUnlockCombo = 6;
	public static int SpellUnlock4 = 4;
	public static int ChallengeModeLevel = 7;
	public static int DailyQuestLevel = 5;
	/// <summary>
	/// The f suffix makes this float division, about 0.00111. Written as 1 / 900 it would be
	/// integer division and give 0.
	/// </summary>
	public static float ManaGainRate = 1 / 900f;
	public static int MaxMana = 4;
	public static float ManaCost = 1;
	public static float DailyQuestTime = 82800;
	public static float AdManaTime = 900;
	public static float BuyBackMultiplier = 0.5f;
	public static float DoomsdayBase = 20;
	public static float DoomsdayWave = 5;
	/// <summary>
	/// Five entries, so any index past 4 throws. As a public array, its elements can also be
	/// changed in place by any caller.
	/// </summary>
	public static int[] mCraftCost = { 100, 250, 600, 1000, 2000 };
	public static int TransmuteAmount = 3;
	public static int TransmuteCost = 50;
	public static int EvolveCost = 5;
	public static int FamiliarCost = 500;
	public static float MaxFamiliarBreak = 10;
	public static int ManaRestoreCost = 10;
	public static int MaxStarterPackLevel = 10;
	public static float EndlessLevelIncrease = 0.75f;
	/// <summary>
	/// Six entries in ascending order, starting at 0. Like mCraftCost, the array is shared and
	/// mutable.
	/// </summary>
	public static int[] UnlockQuests = { 0, 2, 3, 4, 5, 8};
	public static int UnlockDelivery = 4;
	public static int UnlockBagOfHolding = 5;
	public static int MaxQuestsPerAdventure = 8;
	public static float CoinMultiplier = 2;
	public static int MaxStamps = 10;
	public static int MaxStampsLoyal = 6;
	public static int BOHGemsBase = 1;
	public static int BOHGoldBase = 100;
	public static int BOHMaterialsBase = 10;
	/// <summary>
	/// Same value as DailyQuestTime. The f suffix is optional here, since an integer literal
	/// converts to float implicitly.
	/// </summary>
	public static float BOHTime = 82800f;
	public static int BaseInterstitial = 0;
	public static int InterstitialGap = 2;
	public static int FullInterstitialGap = 5;

	public static int CardFullGems = 2;

	/// <summary>
	/// The heroes between cAvatarManager.eType.none and numAvatars.
	/// </summary>
	public static int MaxCharacters = (int)cAvatarManager.eType.numAvatars - 1;
	/// <summary>
	/// Follows the value of cGlyph.eType.numElementTypes, so it changes whenever that enum member's
	/// value changes, with no edit here.
	/// </summary>
	public static int NumGlyphs = (int)cGlyph.eType.numElementTypes;

	/// <summary>
	/// Indexes into cItemManager.mCurrencySprite.
	/// </summary>
	public enum eCurrency
	{
		/// <summary>
		/// The explicit values make (int)eCurrency.gold equal 4 and gems equal 5.
		/// default(eCurrency) is 0, which matches no named member.
		/// </summary>
		gold = 4,
		gems = 5
	}
	public static float MessageDelay = 0.1f;
}
