/*
 * Base class for GUIController screens: Show and Hide toggle the GameObject, subclasses hook
 * OnShow, and a per-screen flag tells the controller to pause time. The tip helpers record in
 * PlayerPrefs which situational tips have been shown.
 */
using Assets.Scripts.MenuGui.MainGuiMenu;
using I2.Loc;
using UnityEngine;
using Numerics;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenGUI : MonoBehaviour
{
    [SerializeField] private bool screenPauseGame;
    protected GUIController _controller;

    public bool IsPuasedGame
    {
        get { return screenPauseGame; }
        set { screenPauseGame = value; }
    }

    public virtual void Init(GUIController controller)
    {
        _controller = controller;
    }

    protected virtual void OnShow()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }

    public virtual void Show(string text)
    {
        gameObject.SetActive(true);
        OnShow();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    protected virtual void ShowTip(int id = 0)
    {
        ShowTipSaved(id);
    }

    private void ShowTipSaved(int id = 0)
    {
        PlayerPrefs.SetInt(TipSaveKey(id), 1);
        PlayerPrefs.Save();
    }

    private string TipSaveKey(int id = 0)
    {
        // Keys combine the GameObject name and the id; e.g. an object named Shop with id 2 gives
        // "Shop.situationaltip.2", so renaming the object makes its tips showable again.
        return string.Format("{0}.situationaltip.{1}", name, id);
    }

    protected bool IsCanShowTip(int id = 0)
    {
        // True until ShowTip has marked that id; PlayerData.ClearData's DeleteAll makes every tip
        // showable again.
        return !PlayerPrefs.HasKey(TipSaveKey(id));
    }
}
