/*
 * Reward popup offering idle income. On enable it asks GamePlay for two amounts, a base reward and
 * a longer-span ad reward, and shows the base amount. The free button appears three seconds later.
 * The ad button pays the larger amount directly when IsNoAds is set, or otherwise after a
 * completed ad; either way it then saves the board and hides the screen.
 */
using System.Collections;
using Assets.Scripts.MenuGui.MainGuiMenu;
using Numerics;
using UnityEngine;
using UnityEngine.UI;

public class ScreenRaven : ScreenGUI
{
    [SerializeField] private Button getRewardButton;
    [SerializeField] private Button getRewardAdsButton;
    [SerializeField] private Text incomeText;
    [SerializeField] private ParticleSystem goldParticle;

    private UnityBigInteger getIncomeX1; //награда без просмотра рекламы
    private UnityBigInteger getIncomeX3; //награда за просмотр рекламы

    /// <summary>
    /// Minutes of income per reward; OnEnable converts them to seconds, so the defaults request 60
    /// and 180.
    /// </summary>
    [SerializeField] private int incomeFromMinX1 = 1;
    [SerializeField] private int incomeFromMinX3 = 3;

    void Start()
    {
        getRewardButton.onClick.AddListener(GetReward);
        getRewardAdsButton.onClick.AddListener(GetRewardAds);
    }

    private void OnEnable()
    {
        // Recomputed on every enable, so the amounts match the state when the screen opens.
        getIncomeX1 = GamePlay.Instance.GetRewardRaven(60 * incomeFromMinX1);
        getIncomeX3 = GamePlay.Instance.GetRewardRaven(60 * incomeFromMinX3);
        if (incomeText != null)
        {
            incomeText.text = "+" + getIncomeX1.Short;
        }

        StartCoroutine(cr_openCloseButton());
    }
    private void OnDisable()
    {
        // Hiding the free button on disable restarts the three-second delay the next time the
        // screen opens.
        getRewardButton.gameObject.SetActive(false);
    }

    private IEnumerator cr_openCloseButton()
    {
        yield return new WaitForSeconds(3);
        getRewardButton.gameObject.SetActive(true);
    }

    private void GetReward()
    {
        PlayerData.Instance.Vibration();
        // Passing false keeps the reward out of level experience.
        PlayerData.Instance.ChangeMoney(getIncomeX1.ToString,false);

        if (goldParticle != null)
        {
            goldParticle.Emit(40);
        }

        GameBoardGenerator.Instance.SaveGame();

        Hide();
    }

    private void GetRewardAds()
    {
        PlayerData.Instance.Vibration();

        if (PlayerData.Instance.IsNoAds)
        {
            PlayerData.Instance.ChangeMoney(getIncomeX3.ToString,false);
            if (goldParticle != null)
            {
                goldParticle.Emit(40);
            }
            GameBoardGenerator.Instance.SaveGame();
            Hide();
        }
        else
        {
            // Payment happens only in the ad callback.
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo,
                b =>
                {
                    if (!b) return;   // only a completed ad grants the reward
                    PlayerData.Instance.ChangeMoney(getIncomeX3.ToString,false);
                    if (goldParticle != null)
                    {
                        goldParticle.Emit(40);
                    }
                    GameBoardGenerator.Instance.SaveGame();

                    Hide();
                });
        }
    }
}
