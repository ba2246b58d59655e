/*
 * Stores the hoe's three upgradeable stats as an editor asset: critical multiplier, critical
 * chance and base damage. Each stat keeps a default and a current value, a per-upgrade increment,
 * a level, upgrade counters and a cost. DefaultSettings copies the defaults into the current
 * fields, sets each Level to "1" and each CurrentUpgrade to 1, and clears the two doubling flags.
 * Damage and cost are strings so that HoePanel can parse them as UnityBigInteger.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HoeConfig", menuName = "Data/HoeConfig")]
public class HoeConfig : ScriptableObject {
	[Header("Множитель критического удара")]
	public HoeMultiCriticalHit MultiCriticalHit;
	[Header("Критический удар")]
	public HoeCriticalHit CriticalHit;
	[Header("Базовый урон")]
	public HoeBaseDamage BaseDamage;

	/// <summary>
	/// MaxUpgrade and all the Default fields are left unchanged by the reset.
	/// </summary>
	public void DefaultSettings() {
		MultiCriticalHit.CurrentMultiCriticalHit = MultiCriticalHit.DefaultMultiCriticalHit;
		MultiCriticalHit.Level = "1";
		MultiCriticalHit.CurrentUpgrade = 1;
		MultiCriticalHit.CurrentCostUpgrade = MultiCriticalHit.DefaultCostUpgrade;
		MultiCriticalHit.AddMultiCriticalHit = MultiCriticalHit.DefaultAddMultiCriticalHit;

		BaseDamage.AddBaseDamage = BaseDamage.DefaultAddBaseDamage;
		BaseDamage.CurrentUpgrade = 1;
		BaseDamage.CurrentCostUpgrade = BaseDamage.DefaultCostUpgrade;
		BaseDamage.Level = "1";
		BaseDamage.CurrentBaseDamage = BaseDamage.DefaultBaseDamage;
		BaseDamage.IsDoubleDamage = false;

		CriticalHit.AddChanceCriticalHit = CriticalHit.DefaultAddChanceCriticalHit;
		CriticalHit.CurrentUpgrade = 1;
		CriticalHit.CurrentCostUpgrade = CriticalHit.DefaultCostUpgrade;
		CriticalHit.Level = "1";
		CriticalHit.CurrentChanceCriticalHit = CriticalHit.DefaultChanceCriticalHit;
		CriticalHit.IsDoubleChanceCrit = false;
	}
}

[System.Serializable]
public class HoeMultiCriticalHit {
	public float DefaultMultiCriticalHit;
	[Header("Текущий множитель критического удара")]
	public float CurrentMultiCriticalHit;
	[Header("Увеличивает множитель критического удара на:")]
	public float DefaultAddMultiCriticalHit;
	/// <summary>
	/// The amount added to CurrentMultiCriticalHit on each upgrade; DefaultSettings resets it from
	/// DefaultAddMultiCriticalHit.
	/// </summary>
	public float AddMultiCriticalHit;
	[Header("Уровень множителя критического удара")]
	public string Level;
	/// <summary>
	/// Set to 1 by DefaultSettings and raised by one with each purchase in HoePanel, which shows it
	/// as the level.
	/// </summary>
	[Header("Текущий уровень улучшения")]
	public int CurrentUpgrade;
	[Header("Максимальный уровень улучшения")]
	public int MaxUpgrade;
	[Header("Базовая стоимость улучшения")]
	public string DefaultCostUpgrade;
	[Header("Текущая стоимость улучшения")]
	public string CurrentCostUpgrade;
}

[System.Serializable]
public class HoeCriticalHit {
	/// <summary>
	/// A percentage that HoePanel caps at 100 after each upgrade; the Range attribute limits only
	/// editing in the inspector.
	/// </summary>
	[Header("Текущий шанс критического удара")]
	[Range(0, 100)]
	public float CurrentChanceCriticalHit;
	public float DefaultChanceCriticalHit;
	[Header("Увеличивает шанс критического удара на:")]
	public float DefaultAddChanceCriticalHit;
	public float AddChanceCriticalHit;
	[Header("Уровень критического удара")]
	public string Level;
	[Header("Текущий уровень улучшения")]
	public int CurrentUpgrade;
	[Header("Максимальный уровень улучшения")]
	public int MaxUpgrade;
	[Header("Базовая стоимость улучшения")]
	public string DefaultCostUpgrade;
	[Header("Текущая стоимость улучшения")]
	public string CurrentCostUpgrade;
	public bool IsDoubleChanceCrit;
}

[System.Serializable]
public class HoeBaseDamage {
	[Header("Урон мотыги")]
	public string DefaultBaseDamage;
	/// <summary>
	/// A decimal string parsed as a big integer; it grows by AddBaseDamage with each upgrade.
	/// </summary>
	public string CurrentBaseDamage;
	[Header("Увеличивает базовый урон мотыги на:")]
	public string DefaultAddBaseDamage;
	/// <summary>
	/// Doubled by HoePanel on every tenth upgrade, before it is added to the damage.
	/// </summary>
	public string AddBaseDamage;
	[Header("Уровень базового урона")]
	public string Level;
	[Header("Текущий уровень улучшения")]
	public int CurrentUpgrade;
	[Header("Максимальный уровень улучшения")]
	public int MaxUpgrade;
	[Header("Базовая стоимость улучшения")]
	public string DefaultCostUpgrade;
	[Header("Текущая стоимость улучшения")]
	public string CurrentCostUpgrade;
	public bool IsDoubleDamage;
}
