/*
 * Shows a passive-income reward whose amount is supplied by the caller through Init, and pays it
 * out directly or tripled after an ad or for no-ads players. Each payout grants the money, plays
 * gold particles, saves the board and hides the screen. As with the level-up screen, the plain
 * collect button is revealed 3 seconds after every showing and hidden again when the screen
 * closes, which also turns the shape spawner's scroll back on.
 */
using Numerics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenPassiveIncomeExample : ScreenGUI
{
    [SerializeField] private Button getIncomeButton;
    [SerializeField] private Button getIncomeAdsButton;
    [SerializeField] private Text incomeText;
    [SerializeField] private ParticleSystem goldParticle;

    /// <summary>
    /// Holds the amount to pay; it stays at its default value until Init is called, so Init must
    /// run before the buttons are used.
    /// </summary>
    private UnityBigInteger incomeValue = new UnityBigInteger();
    // Методы -----------------------------------------------
    private void Start()
    {
        getIncomeButton.onClick.AddListener(GetIncome);
        getIncomeAdsButton.onClick.AddListener(GetIncomeAds);
    }
    private void OnEnable()
    {
        StartCoroutine(cr_openCloseButton());
    }

    private void OnDisable()
    {
        Singleton<BlockShapeSpawner>.Instance.Scroll.enabled = true;
        getIncomeButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Parses the income string and shows it in short form with a leading "+"; for example, "2500"
    /// is stored and displayed as "+" plus its short form.
    /// </summary>
    public void Init(string income)
    {
        incomeValue = new UnityBigInteger(income);
        incomeText.text = "+"+ incomeValue.Short;
    }
    private void GetIncome()
    {
        PlayerData.Instance.Vibration();
        PlayerData.Instance.ChangeMoney(incomeValue.ToString, true);
        if (goldParticle != null)
        {
            goldParticle.Emit(40);
        }
        Singleton<GameBoardGenerator>.Instance.SaveGame();
        Hide();
    }
    /// <summary>
    /// The tripling is written back into incomeValue itself, so after one ad payout the field holds
    /// three times the Init amount.
    /// </summary>
    private void GetIncomeAds()
    {    
        if (PlayerData.Instance.IsNoAds)
        {
            PlayerData.Instance.Vibration();
            incomeValue *= 3;
            PlayerData.Instance.ChangeMoney(incomeValue.ToString, true);
            if (goldParticle != null)
            {
                goldParticle.Emit(40);
            }
            Singleton<GameBoardGenerator>.Instance.SaveGame();
            Hide();
        }
        else
        {
            // Only a completed ad runs the payout; otherwise the value and the screen are left
            // unchanged.
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                PlayerData.Instance.Vibration();
                incomeValue *= 3;
                PlayerData.Instance.ChangeMoney(incomeValue.ToString, true);
                if (goldParticle != null)
                {
                    goldParticle.Emit(40);
                }
                Singleton<GameBoardGenerator>.Instance.SaveGame();
                Hide();
            });
        }
    }
    private IEnumerator cr_openCloseButton()
    {
        yield return new WaitForSeconds(3);
        getIncomeButton.gameObject.SetActive(true);
    }
}
