/*
 * Drives the hoe upgrade panel. It works on the three stat objects held by PlayerData, shows their
 * costs, values and levels, and enables each buy button only while money covers its cost. A
 * purchase deducts the cost, raises the stat and multiplies the cost by 1.5. It then refreshes
 * buttons and texts, writes the object back to PlayerData and saves the game. Button states are
 * also rechecked whenever OnCheckInteractableUpgradeButtonsAction fires.
 */
using UnityEngine;
using UnityEngine.UI;
using Numerics;
using System;

public class HoePanel : MonoBehaviour
{
	[Header("Базовый урон мотыги")]
	[SerializeField] private Text CurrentBaseDamageText;
	[SerializeField] private Button BaseDamageLevelUpButton;
	[SerializeField] private Text CostBaseDamageUpgradeText;
	[SerializeField] private Text BaseDamageLevelText;

	[Header("Критический удар")]
	[SerializeField] private Text chanceCriticalHitText;
	[SerializeField] private Text costChanceCriticalUpgradeText;
	[SerializeField] private Text chanceCriticalLevelText;
	[SerializeField] private Button chanceCriticalLevelUpButton;

	[Header("Множитель критического удара")]
	[SerializeField] private Text multiCriticalHitText;
	[SerializeField] private Text costUpgradeMultiCriticalHitText;
	[SerializeField] private Text multiCriticalHitLevelText;
	[SerializeField] private Button multiCriticalLevelUpButton;

	/// <summary>
	/// Localization keys are looked up through I2 on every refresh, so the texts follow the current
	/// language the next time UpdateInformation runs.
	/// </summary>
	[SerializeField] private string lvlLocalization = "MotigaLvlText";
	[SerializeField] private string damageLocalization = "damageText";
	[SerializeField] private string multiCriticalLocalization = "multiCriticalText";
	[SerializeField] private string chanceCriticalLocalization = "chanceCriticalText";

	/// <summary>
	/// Taken from PlayerData in Start and changed in place by the upgrade handlers.
	/// </summary>
	private HoeBaseDamage hoeBaseDamage;
	private HoeMultiCriticalHit hoeMultiCriticalHit;
	private HoeCriticalHit hoeCriticalHit;

	void Start()
    {
		ObserverPattern.instance.OnCheckInteractableUpgradeButtonsAction += CheckButtonInteractable;

		// The stat objects must be fetched before StartInformation, which reads them to fill the
		// texts and button states.
		hoeBaseDamage = PlayerData.Instance.HoeBaseDamageInfo;
		hoeMultiCriticalHit = PlayerData.Instance.HoeMultiCriticalHitInfo;
		hoeCriticalHit = PlayerData.Instance.HoeCriticalHitInfo;

		BaseDamageLevelUpButton.onClick.AddListener(BaseDamageUpgrade);

		multiCriticalLevelUpButton.onClick.AddListener(MultiCriticalUpgrade);

		chanceCriticalLevelUpButton.onClick.AddListener(ChanceCriticalHitUpgrade);
		StartInformation();
	}

	private void StartInformation() {
		UpdateInformation();
		CheckButtonInteractable();
	}

	private void UpdateInformation() {
		// Costs are shown in the short big-integer form, while base damage is shown as its raw
		// string.
		CostBaseDamageUpgradeText.text = new UnityBigInteger(hoeBaseDamage.CurrentCostUpgrade).Short;
		costUpgradeMultiCriticalHitText.text = new UnityBigInteger(hoeMultiCriticalHit.CurrentCostUpgrade).Short;
		costChanceCriticalUpgradeText.text = new UnityBigInteger(hoeCriticalHit.CurrentCostUpgrade).Short;

		CurrentBaseDamageText.text = string.Format("{0}: <color=blue>{1}</color>", I2.Loc.LocalizationManager.GetTranslation(damageLocalization), hoeBaseDamage.CurrentBaseDamage);
		// The multiplier is shown with an X before it and the chance with a percent sign.
		multiCriticalHitText.text = string.Format("{0}:<color=blue> X {1} </color>", I2.Loc.LocalizationManager.GetTranslation(multiCriticalLocalization), hoeMultiCriticalHit.CurrentMultiCriticalHit);
		chanceCriticalHitText.text = string.Format("{0}: <color=blue>{1}%</color>", I2.Loc.LocalizationManager.GetTranslation(chanceCriticalLocalization), hoeCriticalHit.CurrentChanceCriticalHit);
	
		// Level labels show CurrentUpgrade, not the Level string field.
		BaseDamageLevelText.text = I2.Loc.LocalizationManager.GetTranslation(lvlLocalization) + hoeBaseDamage.CurrentUpgrade.ToString();
		chanceCriticalLevelText.text = I2.Loc.LocalizationManager.GetTranslation(lvlLocalization) + hoeCriticalHit.CurrentUpgrade.ToString();
		multiCriticalHitLevelText.text = I2.Loc.LocalizationManager.GetTranslation(lvlLocalization) + hoeMultiCriticalHit.CurrentUpgrade.ToString();
	}

	/// <summary>
	/// Each button is enabled when money is at least its cost; the chance button also needs the
	/// chance to be below 100.
	/// </summary>
	private void CheckButtonInteractable() {
		BaseDamageLevelUpButton.interactable = PlayerData.Instance.GetMoney() >= new UnityBigInteger(hoeBaseDamage.CurrentCostUpgrade) ? true : false;

		multiCriticalLevelUpButton.interactable = PlayerData.Instance.GetMoney() >= new UnityBigInteger(hoeMultiCriticalHit.CurrentCostUpgrade) ? true : false;

		chanceCriticalLevelUpButton.interactable = PlayerData.Instance.GetMoney() >= new UnityBigInteger(hoeCriticalHit.CurrentCostUpgrade) && hoeCriticalHit.CurrentChanceCriticalHit < 100 ? true : false;
	}

	private void BaseDamageUpgrade() {
		// In tutorial step 10, buying base damage moves the tutorial on through the observer
		// event.
		if (PlayerData.Instance.IsTutorial) {
			if (GamePlay.Instance.TutorialStep == 10) {
				ObserverPattern.instance.OnChangeTutorialStepAction?.Invoke();
			}
		}

		PlayerData.Instance.Vibration();
		// Money is deducted by passing the negated cost, as a string, to ChangeMoney.
		UnityBigInteger money = new UnityBigInteger(hoeBaseDamage.CurrentCostUpgrade);
		money *= -1;
		PlayerData.Instance.ChangeMoney(money.ToString, false);

		hoeBaseDamage.CurrentUpgrade++;

		// On every tenth upgrade the increment doubles before it is applied: with AddBaseDamage 5,
		// reaching upgrade 10 sets it to 10, and damage rises by 10.
		if (hoeBaseDamage.CurrentUpgrade % 10 == 0) {
			hoeBaseDamage.AddBaseDamage = (new UnityBigInteger(hoeBaseDamage.AddBaseDamage) * 2).ToString;
		}
		hoeBaseDamage.CurrentBaseDamage = (new UnityBigInteger(hoeBaseDamage.CurrentBaseDamage) + new UnityBigInteger(hoeBaseDamage.AddBaseDamage)).ToString;
		// The cost grows by half each purchase: 100 becomes 150, then 225.
		hoeBaseDamage.CurrentCostUpgrade = (new UnityBigInteger(hoeBaseDamage.CurrentCostUpgrade) * 1.5).ToString;
		CheckButtonInteractable();

		UpdateInformation();
		// Writing the object back to PlayerData before SaveGame keeps the saved profile matched to
		// what the panel shows.
		PlayerData.Instance.HoeBaseDamageInfo = hoeBaseDamage;
		GameBoardGenerator.Instance.SaveGame();
	}

	private void ChanceCriticalHitUpgrade() {
		PlayerData.Instance.Vibration();
		UnityBigInteger money = new UnityBigInteger(hoeCriticalHit.CurrentCostUpgrade);
		money *= -1;
		PlayerData.Instance.ChangeMoney(money.ToString, false);
		
		hoeCriticalHit.CurrentUpgrade++;
		hoeCriticalHit.CurrentChanceCriticalHit += hoeCriticalHit.AddChanceCriticalHit;
		
		// Rounding to two decimals removes float drift that builds up over repeated additions.
		hoeCriticalHit.CurrentChanceCriticalHit = (float)Math.Round(hoeCriticalHit.CurrentChanceCriticalHit, 2);

		// A chance above 100 is capped and the button disabled; the check below keeps it disabled
		// through its chance-below-100 test.
		if (hoeCriticalHit.CurrentChanceCriticalHit >= 100) {
			hoeCriticalHit.CurrentChanceCriticalHit = 100f;
			chanceCriticalLevelUpButton.interactable = false;
		}

		// The cost is scaled by 1.5 through PlayerData.RoundUp instead of plain big-integer
		// multiplication.
		hoeCriticalHit.CurrentCostUpgrade = PlayerData.Instance.RoundUp(hoeCriticalHit.CurrentCostUpgrade, 1.5);
		CheckButtonInteractable();
		
		UpdateInformation();
		PlayerData.Instance.HoeCriticalHitInfo = hoeCriticalHit;
		GameBoardGenerator.Instance.SaveGame();
	}

	/// <summary>
	/// Follows the same flow as the chance upgrade, but the multiplier has no upper cap.
	/// </summary>
	private void MultiCriticalUpgrade() {
		PlayerData.Instance.Vibration();
		UnityBigInteger money = new UnityBigInteger(hoeMultiCriticalHit.CurrentCostUpgrade);
		money *= -1;
		PlayerData.Instance.ChangeMoney(money.ToString, false);

		hoeMultiCriticalHit.CurrentUpgrade++;
		hoeMultiCriticalHit.CurrentMultiCriticalHit += hoeMultiCriticalHit.AddMultiCriticalHit;

		hoeMultiCriticalHit.CurrentMultiCriticalHit = (float)Math.Round(hoeMultiCriticalHit.CurrentMultiCriticalHit, 2);


		hoeMultiCriticalHit.CurrentCostUpgrade = PlayerData.Instance.RoundUp(hoeMultiCriticalHit.CurrentCostUpgrade, 1.5);
		CheckButtonInteractable();
		
		UpdateInformation();
		PlayerData.Instance.HoeMultiCriticalHitInfo = hoeMultiCriticalHit;
		GameBoardGenerator.Instance.SaveGame();
	}
}
