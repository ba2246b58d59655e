/*
 * Keeps the registry of ScreenGUI screens and decides which one is visible. Awake collects the
 * screens and binds each to this controller. The showScreen overloads look a screen up by type or
 * instance and pass it to ShowSelectedScreen. A normal show hides every screen, records the
 * previous and new active screen, and sets Time.timeScale to 0 or back to 1 according to the
 * screen's IsPuasedGame flag; popups appear on top without touching that state. A separate
 * string-keyed table of float callbacks carries GUI events between callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.MenuGui.MainGuiMenu
{
    public class GUIController : Singleton<GUIController>
    {
        /// <summary>
        /// Inspector-assigned screens; Awake appends scene screens not already listed, so a screen
        /// set in both places appears once.
        /// </summary>
        public List<ScreenGUI> screens;
        public ScreenGUI activeScreen;
        public ScreenGUI lastActiveScreen;

        Dictionary<string, Action<float>> guiEvents = new Dictionary<string, Action<float>>();

        private void Awake()
        {
            // FindObjectsOfType returns only active objects, so screens whose GameObject starts
            // disabled must be listed in the inspector or added through AddScreen.
            List<ScreenGUI> screenList = FindObjectsOfType<ScreenGUI>().OfType<ScreenGUI>().ToList();

            foreach (var screen in screenList)
            {
                if (!screens.Contains(screen))
                {
                    screens.Add(screen);
                }
            }

            // Runs after the merge, so every listed screen, inspector or scene-found, receives
            // this controller before any showScreen call.
            InitScreen();
        }

        void InitScreen()
        {
            foreach (var screen in screens)
            {
                screen.Init(this);
            }
        }

        public void AddScreen(ScreenGUI newScreen)
        {
            // Unlike Awake this neither checks for duplicates nor calls Init, so the new screen
            // has no controller reference unless it is set elsewhere.
            screens.Add(newScreen);
        }

        public void RemoveScreen(ScreenGUI screen)
        {
            screens.Remove(screen);
        }

        public void showScreen<T>(bool isPopupScreen = false) where T : ScreenGUI
        {
            foreach (ScreenGUI screen in screens)
            {
                // The type test matches subclasses too, so when two screens derive from T the
                // earlier one in the list wins.
                if (screen is T)
                {
                    ShowSelectedScreen(screen, isPopupScreen);
                    break;
                }
            }
        }

        public void showScreen<T>(string text) where T : ScreenGUI
        {
            foreach (ScreenGUI screen in screens)
            {
                if (screen is T)
                {
                    // Text screens skip HideAllScreens and leave activeScreen unchanged, as popups
                    // do.
                    ShowSelectedTextScreen(screen, text);
                    break;
                }
            }
        }

        public void showScreen(ScreenGUI screen, bool isPopupScreen = false)
        {
            foreach (ScreenGUI scr in screens)
            {
                // Only a screen already in the list is shown; an unregistered instance is ignored
                // without error.
                if (screen.Equals(scr))
                {
                    ShowSelectedScreen(scr, isPopupScreen);
                    break;
                }
            }
        }

        public ScreenGUI FindScreen<T>() where T : ScreenGUI
        {
            foreach (ScreenGUI screen in screens)
            {
                if (screen is T)
                {
                    return screen;
                }
            }

            return null;
        }

        public T FindScreenWithCast<T>() where T : ScreenGUI
        {
            // List.Find returns null when nothing matches, so callers get null rather than an
            // exception.
            ScreenGUI screen = screens.Find(s => s is T);
            if (screen != null)
            {
                return screen as T;
            }

            return null;
        }

        public bool isActiveScreen<T>() where T : ScreenGUI
        {
            foreach (ScreenGUI screen in screens)
            {
                if (screen is T)
                {
                    // Compares against the first T found only; false while no screen is active.
                    return activeScreen && activeScreen.Equals(screen);
                }
            }

            return false;
        }

        void ShowSelectedScreen(ScreenGUI s, bool isPopupScreen = false)
        {
            // Popups show over the current screen: nothing is hidden, and activeScreen,
            // lastActiveScreen and the time scale stay as they were.
            if (isPopupScreen)
            {
                if (s != null)
                {
                    s.Show();
                }

                return;
            }

            // Hiding first resumes time if the outgoing screen paused it, so the pause below
            // depends only on the new screen.
            HideAllScreens();

            if (s != null)
            {
                s.Show();
                // Going from screen A to screen B sets lastActiveScreen to A and activeScreen to
                // B; RestoreScreen then swaps them back.
                lastActiveScreen = activeScreen;
                activeScreen = s;
                if (activeScreen && activeScreen.IsPuasedGame)
                {
                    PauseGame();
                }
            }
        }

        void ShowSelectedTextScreen(ScreenGUI s, string text)
        {
            if (s != null)
            {
                s.Show(text);
            }
        }

        public void HideAllScreens()
        {
            // Unity's object truth test is false for null or destroyed screens, so a missing
            // active screen never triggers ResumeGame; activeScreen itself is not cleared here.
            if (activeScreen && activeScreen.IsPuasedGame)
            {
                ResumeGame();
            }

            foreach (var screen in screens)
            {
                screen.Hide();
            }
        }

        public void PauseGame()
        {
            Time.timeScale = 0;
        }

        public void ResumeGame()
        {
            Time.timeScale = 1;
        }

        public void RestoreScreen()
        {
            // Shown as a normal screen, so repeated calls flip between the last two screens; with
            // no previous screen it only hides all screens.
            ShowSelectedScreen(lastActiveScreen);
        }

        public void RaiseGuiEvent(string tag, float value)
        {
            Action<float> onEvent;
            // Tags with no listeners are ignored.
            if (guiEvents.TryGetValue(tag, out onEvent))
            {
                onEvent(value);
            }
        }

        public void AddEventListener(string tag, Action<float> onEvent)
        {
            Action<float> value;
            if (guiEvents.TryGetValue(tag, out value))
            {
                // Listeners for one tag are combined into a single multicast delegate and run in
                // the order they were added.
                value += onEvent;
                guiEvents[tag] = value;
            }
            else
            {
                guiEvents[tag] = onEvent;
            }
        }

        public void RemoveEventListener(string tag, Action<float> onEvent)
        {
            Action<float> value;
            if (guiEvents.TryGetValue(tag, out value))
            {
                // When the stored delegate equals the one being removed, the tag is dropped
                // entirely instead of storing a null delegate.
                if (value == onEvent)
                {
                    guiEvents.Remove(tag);
                }
                else
                {
                    value -= onEvent;
                    guiEvents[tag] = value;
                }
            }
        }
    }
}
