/*
 * Acts as a central event hub. Components subscribe handlers to its public Action fields and raise
 * them with ?.Invoke, reaching the hub through the static instance that Awake assigns. Components
 * that use it in Start, such as HoePanel and MoneyListener, rely on Awake having already run.
 */
using UnityEngine;

public class ObserverPattern : MonoBehaviour
{
    public static ObserverPattern instance;

    public System.Action ShapeInfoUpdateInformationAction;
    public System.Action OnCheckLevelUpButtonEnableAction;
    public System.Action OnUpdateIncomePerSecondAction;
    public System.Action OnUnlockNextLevelAction;
    public System.Action OnCreateGameBoardAction;
    public System.Action OnCheckUnlockShapeInfoAction;
    public System.Action OnUpdateBoosterInformationAction;
    public System.Action<int> OnChangeGameBoardIdAction;
    public System.Action<bool> OnUpdateLevelUpButtonAction;
    public System.Action<bool> OnBoosterMoneyX2ActiveAction;
    public System.Action OnCheckInteractableUpgradeButtonsAction;
    public System.Action<string> OnChangeMoneyAction;
    public System.Action<string> OnChangeProgressAction;
    public System.Action<string, string> OnGlobalChangeProgressAction;
    public System.Action<BoosterTypeEnum, bool, bool> OnChangeBoosterActivateAction;
    
    public System.Action<int, int> OnClearBoosterAction;
    public System.Action OnChangeTutorialStepAction;
    public System.Action<int> OnTutorialStepDisableAction;
    public System.Action<int> OnTutorialStepIndexAction;

    public System.Action OnUpdateLocalizeAction;

    /// <summary>
    /// Each Awake overwrites instance, so the object that woke most recently is the one everyone
    /// uses.
    /// </summary>
    void Awake(){
        instance = this;
    }

    /// <summary>
    /// Clears only ShapeInfoUpdateInformationAction, dropping all of its subscribers; the other
    /// events keep theirs.
    /// </summary>
    public void UnscribleToEvent(){
        ShapeInfoUpdateInformationAction = null;
    }
}
