/*
 * Shows the level-up reward panel and pays out half of PlayerData.NeedGlobalLevelExp as money,
 * either directly or tripled through the ad button. Each payout path grants the money, advances
 * the level, tells ObserverPattern listeners through OnUpdateLevelUpButtonAction(false), plays
 * gold particles, may move the tutorial pointer, saves the board and hides the screen. The plain
 * collect button stays hidden for the first 3 seconds of every showing: OnEnable starts the timer
 * and OnDisable hides the button again.
 */
using Numerics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenLevelUp : ScreenGUI
{
    [SerializeField] private Button getIncomeButon;
    [SerializeField] private Button getIncomeAdsButton;
    [SerializeField] private Text incomeText;
    [SerializeField] private ParticleSystem goldParticle;

    // Методы -----------------------------------------------
    private void Start()
    {
        getIncomeButon.onClick.AddListener(GetIncome);
        getIncomeAdsButton.onClick.AddListener(GetIncomeAds);
    }
    /// <summary>
    /// Fills the reward label using the same half-of-NeedGlobalLevelExp formula the buttons pay
    /// out, so the shown figure matches the plain payout. For example, 1000 shows "+" followed by
    /// the short form of 500. It then restarts the 3-second reveal of the collect button.
    /// </summary>
    private void OnEnable()
    {
        if (incomeText != null)
        {
            incomeText.text = "+"+ (new UnityBigInteger(PlayerData.Instance.NeedGlobalLevelExp)/2).Short;
        }
        StartCoroutine(cr_openCloseButton());
    }

    /// <summary>
    /// Hiding the button here means the next OnEnable starts hidden, so the 3-second delay applies
    /// again on every showing.
    /// </summary>
    private void OnDisable()
    {
        getIncomeButon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Money is computed from NeedGlobalLevelExp before ChangeLevel runs, so the payout uses the
    /// value the label was built from.
    /// </summary>
    private void GetIncome()
    {
        PlayerData.Instance.Vibration();
        UnityBigInteger income = new UnityBigInteger(PlayerData.Instance.NeedGlobalLevelExp) / 2;
        PlayerData.Instance.ChangeMoney(income.ToString, false);
        PlayerData.Instance.ChangeLevel();
        ObserverPattern.instance.OnUpdateLevelUpButtonAction?.Invoke(false);
        if (goldParticle != null)
        {
            goldParticle.Emit(40);
        }
        // Only during the tutorial and at step 7, points at the toolbar boosters button; passing 7
        // makes ScreenTutorial store step 8.
        if (PlayerData.Instance.IsTutorial && Singleton<GamePlay>.Instance.TutorialStep == 7)
        {
            Singleton<ScreenTutorial>.Instance.TutorialSteps(Singleton<Toolbar>.Instance.BoostersButton.transform.position, Singleton<Toolbar>.Instance.BoostersButton.transform, 7);
        }
        Singleton<GameBoardGenerator>.Instance.SaveGame();
        Hide();
    }
    /// <summary>
    /// Tripled reward: with NeedGlobalLevelExp 1000 the payout is 500 * 3 = 1500. No-ads players
    /// get it at once, others only after the ad reports completion.
    /// </summary>
    private void GetIncomeAds()
    {
        PlayerData.Instance.Vibration();
        if (PlayerData.Instance.IsNoAds)
        {
            UnityBigInteger income = new UnityBigInteger(PlayerData.Instance.NeedGlobalLevelExp) / 2;
            income *= 3;
            PlayerData.Instance.ChangeMoney(income.ToString, false);
            PlayerData.Instance.ChangeLevel();
            ObserverPattern.instance.OnUpdateLevelUpButtonAction?.Invoke(false);
            if (goldParticle != null)
            {
                goldParticle.Emit(40);
            }
            if (PlayerData.Instance.IsTutorial && Singleton<GamePlay>.Instance.TutorialStep == 7)
            {
                Singleton<ScreenTutorial>.Instance.TutorialSteps(Singleton<Toolbar>.Instance.BoostersButton.transform.position, Singleton<Toolbar>.Instance.BoostersButton.transform, 7);
            }
            Singleton<GameBoardGenerator>.Instance.SaveGame();
            Hide();
        }
        else
        {
            // Nothing is granted or hidden until the callback runs, so the screen stays open while
            // the ad plays and after a skipped or failed ad.
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                UnityBigInteger income = new UnityBigInteger(PlayerData.Instance.NeedGlobalLevelExp) / 2;
                income *= 3;
                PlayerData.Instance.ChangeMoney(income.ToString, false);
                PlayerData.Instance.ChangeLevel();
                ObserverPattern.instance.OnUpdateLevelUpButtonAction?.Invoke(false);
                if (goldParticle != null)
                {
                    goldParticle.Emit(40);
                }
                if (PlayerData.Instance.IsTutorial && Singleton<GamePlay>.Instance.TutorialStep == 7)
                {
                    Singleton<ScreenTutorial>.Instance.TutorialSteps(Singleton<Toolbar>.Instance.BoostersButton.transform.position, Singleton<Toolbar>.Instance.BoostersButton.transform, 7);
                }
                Singleton<GameBoardGenerator>.Instance.SaveGame();
                Hide();
            });
        }
    }
    /// <summary>
    /// Waits 3 seconds, then reveals the plain collect button; the ad button is never toggled here.
    /// </summary>
    private IEnumerator cr_openCloseButton()
    {
        yield return new WaitForSeconds(3);
        getIncomeButon.gameObject.SetActive(true);
    }
}
