/*
 * Drives the tutorial pointer: an Animator object that is reparented under the current target and
 * either plays a tap animation at a point or slides repeatedly between two transforms. The current
 * step lives in StepIndex. Each change is copied to GamePlay.TutorialStep and saved to PlayerPrefs
 * under "StepIndex", and LoadTutotrial rebuilds the pointer from that saved value. Other screens
 * advance the steps through the TutorialSteps overloads, and ObserverPattern advances them through
 * ChangeTutorialStep. Once the count passes 11, or TutorialComplited runs, "IsTutorial" is stored
 * as 0 and the object is deactivated.
 */
using System.Collections;
using UnityEngine;

public class ScreenTutorial : Singleton<ScreenTutorial>
{
    public int StepIndex = 1;

    public Animator TutorialStep;
    public float SpeedMove;
    public float SpeedTap;
    public float EndTime = 2;

    private Transform _startTransform;
    private Transform _nextTransform;
    /// <summary>
    /// Handle of the running slide loop; StopMove and StopTutorialMove use it to end the loop, and
    /// cr_MovePointer replaces it on each new pass.
    /// </summary>
    private Coroutine cr_Move;

    // Методы -----------------------------------------------
    private void Start()
    {
        ObserverPattern.instance.OnChangeTutorialStepAction += ChangeTutorialStep;
    }

    /// <summary>
    /// Resets StepIndex to 0 and then calls TutorialSteps with index 0, which sets the step to 1
    /// and saves it.
    /// </summary>
    public void StartTutorial(Transform tapPosition, Transform parent)
    {
        TutorialStep.gameObject.transform.SetParent(parent);
        TutorialStep.gameObject.SetActive(true);

        StepIndex = 0;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        TutorialSteps(tapPosition.position, parent, 0);
    }

    /// <summary>
    /// Restores the pointer for the saved step. With no saved key GetInt returns 0, which matches
    /// no case, so only the pointer is activated.
    /// </summary>
    public void LoadTutotrial()
    {
        StepIndex = PlayerPrefs.GetInt("StepIndex");

        if (StepIndex > 8)
        {
            TutorialComplited();
        }

        Vector3 tapPosition = Vector3.zero;
        TutorialStep.gameObject.SetActive(true);
        // Most cases call a TutorialSteps overload, which moves the index forward, and then
        // SaveStepIndex, which moves it back one. For example, with a saved 3 the call sets 4 and
        // SaveStepIndex stores 3 again. Case 5 has no such call, so 6 stays stored.
        switch (StepIndex)
        {
            case 1:
                StartTutorial(Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[11].gameObject.transform, Singleton<GamePlay>.Instance.GameBoardList[0].gameObject.transform);
                break;
            case 2:
                TutorialSteps(Singleton<BlockShapeSpawner>.Instance.ShapeInfoList[0].gameObject.transform, Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[11].transform, gameObject.transform);
                SaveStepIndex();
                break;
            case 3:
                tapPosition = Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[11].gameObject.transform.position;
                TutorialSteps(tapPosition, Singleton<GamePlay>.Instance.GameBoardList[0].gameObject.transform, 3);
                SaveStepIndex();
                break;
            case 4:
                tapPosition = Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].LevelUpButton.gameObject.transform.position;
                TutorialSteps(tapPosition, Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].LevelUpButton.gameObject.transform, 4);
                if (TutorialStep.GetComponent<Canvas>() != null)
                {
                    Destroy(TutorialStep.GetComponent<Canvas>());
                }
                SaveStepIndex();
                break;
            case 5:
                tapPosition = Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].ShapeSpawn.position;
                Singleton<ScreenTutorial>.Instance.TutorialSteps(tapPosition, Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].transform, 5);
                break;
            case 6:
                TutorialSteps(Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].ShapeSpawn, Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[0].transform, Singleton<ScreenTutorial>.Instance.gameObject.transform);
                SaveStepIndex();
                break;
            case 7:
                TutorialSteps(Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[11].transform, Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].ShapeSpawn, Singleton<ScreenTutorial>.Instance.gameObject.transform);
                SaveStepIndex();
                break;
            case 8:
                Singleton<ScreenTutorial>.Instance.StopTutorialMove();
                Singleton<Toolbar>.Instance.ButtonsInteractable(true);
                SaveStepIndex();
                break;
        }
    }

    /// <summary>
    /// Undoes the increment made by the preceding TutorialSteps or StopTutorialMove call, so the
    /// stored step equals the loaded one.
    /// </summary>
    private void SaveStepIndex()
    {
        StepIndex--;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    public void StopTap()
    {
        TutorialStep.SetTrigger("IsStop");
    }

    public void StopMove()
    {
        if (cr_Move != null) {
            StopCoroutine(cr_Move);
        }
    }

    /// <summary>
    /// Subscribed in Start to OnChangeTutorialStepAction. Once the step passes 11, tutorial
    /// completion is stored and the tutorial object is deactivated; unlike TutorialComplited, it
    /// does not clear PlayerData.IsTutorial.
    /// </summary>
    public void ChangeTutorialStep()
    {
        StepIndex++;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
        if (StepIndex > 11)
        {
            PlayerPrefs.SetInt("IsTutorial", 0);
            PlayerPrefs.Save();
            gameObject.SetActive(false);
        }
    }   
    /// <summary>
    /// Moves the step forward by one and starts the slide loop from startTransform toward
    /// nextTransform. The pointer's Image is re-enabled first because StopTutorialTap and
    /// StopTutorialMove turn it off.
    /// </summary>
    public void TutorialSteps(Transform startTransform, Transform nextTransform, Transform parent) // Метод указывает, куда нажать
    {
        if (!TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled)
        {
            TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
        _startTransform = startTransform;
        _nextTransform = nextTransform;
        TutorialStep.gameObject.transform.SetParent(parent);
        StepIndex++;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        TutorialStep.gameObject.transform.position = startTransform.position;
        cr_Move = StartCoroutine(cr_MovePointer());
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same slide as above, but sets the step to index + 1 instead of incrementing, so a caller
    /// passing 3 stores step 4.
    /// </summary>
    public void TutorialSteps(Transform startTransform, Transform nextTransform, Transform parent, int index) // Метод указывает, куда нажать
    {
        if (!TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled)
        {
            TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
        _startTransform = startTransform;
        _nextTransform = nextTransform;
        TutorialStep.gameObject.transform.SetParent(parent);
        StepIndex = index + 1;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        TutorialStep.gameObject.transform.position = startTransform.position;
        cr_Move = StartCoroutine(cr_MovePointer());
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Places the pointer at a fixed point under parent and plays the "IsTap" animation; the step
    /// becomes index + 1.
    /// </summary>
    public void TutorialSteps(Vector3 tapPosition, Transform parent, int index) // Метод указывает, куда нажать
    {
        if (!TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled)
        {
            TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
        TutorialStep.gameObject.transform.SetParent(parent);
        StepIndex = index + 1;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        TutorialStep.gameObject.transform.position = tapPosition;
        TutorialStep.SetTrigger("IsTap");
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Taps at a point for a limited time: after timer seconds, StopTutorialTap runs through
    /// Invoke, which looks the method up by its name string, so renaming that method silently
    /// breaks this call.
    /// </summary>
    public void TutorialSteps(Vector3 tapPosition, float timer) // Метод указывает, куда нажать
    {
        StepIndex++;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        TutorialStep.gameObject.transform.position = tapPosition;
        TutorialStep.SetTrigger("IsTap");
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
        Invoke("StopTutorialTap", timer);
    }

    public void StopTutorialTap()
    {
        TutorialStep.SetTrigger("IsStop");
        TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Ends the slide loop, hides the pointer and advances one step.
    /// </summary>
    public void StopTutorialMove()
    {
        if (cr_Move != null)
        {
            StopCoroutine(cr_Move);
        }
        TutorialStep.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
        StepIndex++;
        Singleton<GamePlay>.Instance.TutorialStep = StepIndex;
        PlayerPrefs.SetInt("StepIndex", StepIndex);
        PlayerPrefs.Save();
    }

    public void TutorialComplited()
    {
        PlayerData.Instance.IsTutorial = false;
        PlayerPrefs.SetInt("IsTutorial", 0);
        PlayerPrefs.Save();
        TutorialStep.gameObject.transform.SetParent(gameObject.transform);
        TutorialStep.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Slides the pointer linearly over EndTime seconds; with EndTime 2, after 1 second it is
    /// halfway. Lerp clamps t at 1, so the pointer lands exactly on the target and the loop ends.
    /// It then jumps back to the start and launches a fresh pass, so the slide repeats until the
    /// handle is stopped.
    /// </summary>
    private IEnumerator cr_MovePointer()
    {
        float timer = 0f;
        while (TutorialStep.gameObject.transform.position != _nextTransform.position)
        {
            yield return null;
            timer += Time.deltaTime;
            TutorialStep.gameObject.transform.position = Vector3.Lerp(_startTransform.position, _nextTransform.position, timer / EndTime);
        }
        if (cr_Move != null)
        {
            StopCoroutine(cr_Move);
            TutorialStep.gameObject.transform.position = _startTransform.position;
            cr_Move = StartCoroutine(cr_MovePointer());
        }

    }
}
