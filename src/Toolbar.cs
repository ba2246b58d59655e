/*
 * Switches the side menu between the sapling, hoe and booster panels. The chosen panel moves to
 * the end of its siblings so Unity UI draws it above the others. Its button becomes
 * non-interactable and takes TextColorDisable, while the other two stay clickable with
 * TextColorActive. Start selects saplings, wires the three buttons, and early in the tutorial
 * locks the hoe and booster tabs until ButtonsInteractable(true) is called.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Управляем боковым меню
/// </summary>
public class Toolbar : Singleton<Toolbar>
{
    public enum ToolbarTypeEnum
    {
        Saplings,
        Hoe,
        Boosters,
    }

    [Header("Настройка вкладки Саженцы")]
    public GameObject SaplingsPanel;
    public Button SaplingsButton;

    [Header("Настройка вкладки Мотыга")]
    public GameObject HoePanel;
    public Button HoeButton;

    [Header("Настройка вкладки Бустеры")]
    public GameObject BoostersPanel;
    public Button BoostersButton;

    /// <summary>
    /// Active here means a clickable, unselected tab; the selected tab uses TextColorDisable.
    /// </summary>
    public Color TextColorActive;
    public Color TextColorDisable;

    private void Start()
    {
        DefaultSate();

        if (SaplingsButton != null) //если есть вкладка с саженцами
        {
            SaplingsButton.onClick.AddListener(() => //вкладка с саженцами
            {
                PlayerData.Instance.Vibration();
                ChangeState(ToolbarTypeEnum.Saplings);
            });
        }

        if (HoeButton != null) //если есть вкладка с мотыгой
        {
            HoeButton.onClick.AddListener(() =>
            {
                PlayerData.Instance.Vibration();
                ChangeState(ToolbarTypeEnum.Hoe);
            });
        }

        if (BoostersButton != null)
        {
            BoostersButton.onClick.AddListener(() => //вкладка с бустерами
            {
                PlayerData.Instance.Vibration();
                ChangeState(ToolbarTypeEnum.Boosters);
            });
        }

        if (PlayerData.Instance.IsTutorial)
        {
            // The tutorial lock applies up to step 8 and only below player level 2. Since the
            // saplings tab is already selected and disabled, no tab can be clicked until the lock
            // is lifted.
            if (GamePlay.Instance.TutorialStep <= 8)
            {
                if (PlayerData.Instance.Level < 2)
                {
                    ButtonsInteractable(false);
                }
            }

        }
    }

    /// <summary>
    /// Leaves the saplings button alone, because DefaultSate and ChangeState manage it.
    /// </summary>
    public void ButtonsInteractable(bool isActive)
    {
        HoeButton.interactable = isActive;
        BoostersButton.interactable = isActive;
    }

    private void DefaultSate()
    {
        if (SaplingsPanel != null)
        {
            // The default selection matches ChangeState(Saplings), but with null checks and no
            // vibration.
            SaplingsPanel.transform.SetAsLastSibling();
        }

        if (SaplingsButton != null)
        {
            SaplingsButton.interactable = false;
            SaplingsButton.GetComponentInChildren<Text>().color = TextColorDisable;
        }

        if (HoeButton != null)
        {
            HoeButton.interactable = true;
            HoeButton.GetComponentInChildren<Text>().color = TextColorActive;
        }
        if (BoostersButton != null)
        {
            BoostersButton.interactable = true;
            BoostersButton.GetComponentInChildren<Text>().color = TextColorActive;
        }
    }

    private void ChangeState(ToolbarTypeEnum type)
    {
        // All three buttons and panels must be assigned here, unlike in DefaultSate. Everything is
        // reset first, then only the chosen tab is disabled and brought to the front.
        SaplingsButton.interactable = true;
        HoeButton.interactable = true;
        BoostersButton.interactable = true;

        SaplingsButton.GetComponentInChildren<Text>().color = TextColorActive;
        HoeButton.GetComponentInChildren<Text>().color = TextColorActive;
        BoostersButton.GetComponentInChildren<Text>().color = TextColorActive;

        switch (type)
        {
            case ToolbarTypeEnum.Saplings:
                SaplingsButton.interactable = false;
                SaplingsPanel.transform.SetAsLastSibling();
                SaplingsButton.GetComponentInChildren<Text>().color = TextColorDisable;
                break;
            case ToolbarTypeEnum.Hoe:
                HoeButton.interactable = false;
                HoePanel.transform.SetAsLastSibling();
                HoeButton.GetComponentInChildren<Text>().color = TextColorDisable;
                break;
            case ToolbarTypeEnum.Boosters:
                BoostersButton.interactable = false;
                BoostersPanel.transform.SetAsLastSibling();
                BoostersButton.GetComponentInChildren<Text>().color = TextColorDisable;

                // Opening the boosters tab also asks listeners to refresh the booster data.
                ObserverPattern.instance.OnUpdateBoosterInformationAction?.Invoke();
                break;
        }
    }


}
