/*
 * Snaps a ScrollRect to the nearest item after release and can also enlarge the centered item.
 * Init fills one of two lists: GameObjects for the horizontal path or GameBoards for the vertical
 * path, and the vertical path also aligns to the last board at start. Update then runs
 * ScaleObjects and SliderMagnet every frame. Both split the scrollbar range into equal steps of
 * 1/(count-1), or 1 for a single item, and treat the value as belonging to item i when it lies in
 * (step/2 + (i-1)*step, step/2 + i*step].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Слайдер в котором работает магнит при переключении
/// </summary>
public class SliderMenuOld : MonoBehaviour
{
    /// <summary>
    /// Lerp factor of the snap; the vertical path multiplies it by Time.deltaTime.
    /// </summary>
    [SerializeField]
    private float _margnetTransition = 0.05f;
    /// <summary>
    /// A vertical release speed at or below this magnitude switches the vertical snap to the slow
    /// _margnetTransition * Time.deltaTime rate.
    /// </summary>
    [SerializeField]
    private float _velocityFreeScroll = 80f;
    [SerializeField]
    private bool _isSliderMagnet;
    [SerializeField]
    private bool _isScaleObjects;

    [SerializeField]
    private Vector2 _activeScale = new Vector2(1.1f, 1.1f); //Какой будет масштаб объекта в активном состоянии
    [SerializeField]
    private Vector3 _baseScale = Vector3.one; //Какой будет первоначальний масштаб объекта 

    public Action<GameObject> OnCurrentContentAction; //Передаем активный контейнер 

    /// <summary>
    /// A value of 0 means the vertical lerp uses speedMagnet; otherwise this holds
    /// _margnetTransition.
    /// </summary>
    private float _currentTransition;
    [SerializeField]
    private bool _isVerticalScrollBar;
    [SerializeField]
    private bool _isHorizontalScrollBar;

    [SerializeField]
    private List<GameObject> _slides;
    /// <summary>
    /// The vertical snap reads board ids from this list.
    /// </summary>
    public List<GameBoard> _slidesGameBoards;
    /// <summary>
    /// Equals 1/(count-1), or 1 for a single item; for example, 5 items give 0.25, so item i sits
    /// at i*0.25.
    /// </summary>
    private float _scrollStep;
    private ScrollRect _scrollRect;
    /// <summary>
    /// Set to -1 by Init so the first matched item counts as a change and raises the event.
    /// </summary>
    private int _idCurrentContent;
    /// <summary>
    /// Lerp factor used while _currentTransition is 0. Mathf.Lerp clamps it to 1, so the default of
    /// 1 sets the scrollbar straight to the item's position.
    /// </summary>
    [SerializeField]
    private float speedMagnet = 1f;

    //Test
    [SerializeField]
    private bool _isTestFunctional;

    private void Start()
    {
        // Self-initialization from the inspector slides happens only in test mode; otherwise the
        // owner calls Init.
        if (!_isTestFunctional)
        {
            return;
        }
        //Если в инспекторе добавили объекты для скролла, то вызываем инициализацию 
        if (_slides.Count > 0)
        {
            Init(_slides);
        }
    }

    public void Init(List<GameObject> contentList)
    {
        if (_scrollRect == null)
        {
            _scrollRect = GetComponentInChildren<ScrollRect>();
        }

        _slides = contentList;

        _idCurrentContent = -1;
        //устанавливаем в ноль
        _scrollRect.horizontalNormalizedPosition = 0f;
    }

    public void Init(List<GameBoard> contentList)
    {
        if (_scrollRect == null)
        {
            _scrollRect = GetComponentInChildren<ScrollRect>();
        }

        _slidesGameBoards = contentList;

        _idCurrentContent = -1;
        //устанавливаем в ноль
        _scrollRect.verticalNormalizedPosition = 0f;

        // Forces a layout pass so the scrollbar reflects the reset position before StartPosition
        // reads it.
        Canvas.ForceUpdateCanvases();

        StartPosition();
    }

    //добавляем в список новую доску
    public void Init(GameBoard gameBoard)
    {
        // Duplicates are ignored. The step is recomputed so the ranges match the new count; going
        // from 3 to 4 boards changes it from 0.5 to 1/3.
        if (!_slidesGameBoards.Contains(gameBoard))
        {
            _slidesGameBoards.Add(gameBoard);
        }

        //перерасчитыввем шаг
        _scrollStep = 1f / Mathf.Max(1, _slidesGameBoards.Count - 1);
    }

    public void ClearContainer()
    {
        // Destroys only the GameObject slides and leaves the board list untouched.
        for (int i = 0; i < _slides.Count; i++)
        {
            Destroy(_slides[i].gameObject);
        }

        _slides.Clear();
    }

    private void ScaleObjects()
    {
        for (int i = 0; i < _slides.Count; i++)
        {
            for (int j = 0; j < _slides.Count; j++)
            {
                if (_isHorizontalScrollBar)
                {
                    // When the value lies in item i's range, that item moves 10% per frame toward
                    // _activeScale and every other slide moves 10% toward _baseScale. The step
                    // comes from whichever of SliderMagnet, Init or StartPosition last set it.
                    if (_scrollRect.horizontalScrollbar.value > _scrollStep / 2 + (i - 1) * _scrollStep && _scrollRect.horizontalScrollbar.value <= Mathf.Clamp(_scrollStep / 2 + i * _scrollStep, 0f, 1f))
                    {
                        if (j == i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _activeScale, 0.1f);
                        }
                        else if (j < i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _baseScale, 0.1f);
                        }
                        else if (j > i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _baseScale, 0.1f);


                        }
                    }

                }

                if (_isVerticalScrollBar)
                {
                    if (_scrollRect.verticalScrollbar.value > _scrollStep / 2 + (i - 1) * _scrollStep && _scrollRect.verticalScrollbar.value <= Mathf.Clamp(_scrollStep / 2 + i * _scrollStep, 0f, 1f))
                    {
                        if (j == i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _activeScale, 0.1f);
                        }
                        else if (j < i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _baseScale, 0.1f);
                        }
                        else if (j > i)
                        {
                            _slides[j].transform.localScale = Vector2.Lerp(_slides[j].transform.localScale, _baseScale, 0.1f);
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// prevId is the board before the last switch, and current is the board the snap locked on. A
    /// press sets current to -1, so after release the velocity test decides whether to lock again.
    /// </summary>
    int prevId;
    int current;
    private void SliderMagnet()
    {
        // The step follows _slides only when there are no boards; otherwise it follows the board
        // count.
        if (_slides.Count > 0 && _slidesGameBoards.Count <= 0)
        {
            _scrollStep = 1f / Mathf.Max(1, _slides.Count - 1);
        }
        else
        {
            _scrollStep = 1f / Mathf.Max(1, _slidesGameBoards.Count - 1);
        }
        // Snapping runs only while no mouse button is held, or on touch devices while no finger is
        // down.
        if (!Input.GetMouseButton(0) || (Input.touchSupported && Input.touchCount == 0))
        {
            for (int i = 0; i < ((_slides.Count > 0 && _slidesGameBoards.Count <= 0) ? _slides.Count : _slidesGameBoards.Count); i++)
            {
                if (_isHorizontalScrollBar)
                {
                    if (_scrollRect.horizontalScrollbar.value > _scrollStep / 2 + (i - 1) * _scrollStep && _scrollRect.horizontalScrollbar.value <= Mathf.Clamp(_scrollStep / 2 + i * _scrollStep, 0f, 1f))
                    {
                        // The horizontal path pulls by a fixed share each frame: at 0.05, a value
                        // of 0.6 with target 0.5 becomes 0.595 on the next frame.
                        _scrollRect.horizontalScrollbar.value = Mathf.Lerp(_scrollRect.horizontalScrollbar.value, i * _scrollStep, _margnetTransition);
                    }
                }

                if (_isVerticalScrollBar)
                {
                    // After a switch, prevId differs from the current id, so the rate is cleared
                    // on each pass and the snap speed is chosen again below.
                    if(prevId != _idCurrentContent)
                    {
                        _currentTransition = 0;
                    }
                    if (_scrollRect.verticalScrollbar.value > _scrollStep / 2 + (i - 1) * _scrollStep && _scrollRect.verticalScrollbar.value <= Mathf.Clamp(_scrollStep / 2 + i * _scrollStep, 0f, 1f))
                    {
                        // If this is the board just locked on and no press has come since, the
                        // slow snap rate is kept.
                        if (current == _idCurrentContent)
                        {
                            _currentTransition = _margnetTransition;
                        }

                        if (_currentTransition == 0)
                        {
                            // Taken together, the condition holds whenever the absolute value of
                            // velocity.y is at most _velocityFreeScroll; for example, 50 snaps but
                            // 120 does not.
                            if ((_scrollRect.velocity.y <= _velocityFreeScroll && (_scrollRect.velocity.y > 0))
                                || ((_scrollRect.velocity.y >= -_velocityFreeScroll && _scrollRect.velocity.y <= _velocityFreeScroll)))//если юзер отпустил итмпульс меньше 80 то магнитим
                            {
                                _currentTransition = _margnetTransition;//прлочим
                            }
                        }

                        // With the rate set, for example 0.05 with deltaTime 0.016, each frame
                        // moves the value 0.0008 of the way. With rate 0 it moves by speedMagnet.
                        _scrollRect.verticalScrollbar.value = Mathf.Lerp(_scrollRect.verticalScrollbar.value, i * _scrollStep, _currentTransition == 0 ? speedMagnet /*Свободное скролирование*/ : _currentTransition * Time.deltaTime);
                        //Если переходим к следующей

                        if (_idCurrentContent == i)
                        {
                            continue;
                        }

                        // On entering a new board, the old id is remembered, the snap locks on the
                        // new one and its board id is announced.
                        prevId = _idCurrentContent; //сохраняем предыдущий
                        _idCurrentContent = i;
                        current = _idCurrentContent;
                        int id = _slidesGameBoards[i].GetGameBoardId();
                        ObserverPattern.instance.OnChangeGameBoardIdAction?.Invoke(id);
                        // At player level 15, moving to a board with an id above 0 hides the
                        // new-board tutorial hint.
                        if (id > 0)
                        {
                            if (PlayerData.Instance.Level == 15)
                            {
                                //если юзер перешел на следующую доску то убираем остаток круга тутора
                                if (GamePlayUI.Instance.TutorialNewGameBoard.activeSelf)
                                {
                                    GamePlayUI.Instance.TutorialNewGameBoard.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A new press releases the lock so the next release is judged by velocity.
            current = -1;
        }

    }

    private void StartPosition()
    {
        _scrollStep = 1f / Mathf.Max(1, _slidesGameBoards.Count - 1);

        // A fast start leaves the rate at 0; a slow one uses _margnetTransition.
        if (_scrollRect.velocity.y > _velocityFreeScroll || _scrollRect.velocity.y < -_velocityFreeScroll) //если юзер установил большой импульс то свобдоное скролирование
        {
            _currentTransition = 0f;
        }
        else
        {
            _currentTransition = _margnetTransition;
        }

        // Only the last board is tested. If the scrollbar already lies in its range, the value is
        // pulled toward 1, that board is marked current with no previous board, and its id is
        // announced.
        int i = _slidesGameBoards.Count - 1;


        if (_scrollRect.verticalScrollbar.value > _scrollStep / 2 + (i - 1) * _scrollStep && _scrollRect.verticalScrollbar.value <= Mathf.Clamp(_scrollStep / 2 + i * _scrollStep, 0f, 1f))
        {
            _scrollRect.verticalScrollbar.value = Mathf.Lerp(_scrollRect.verticalScrollbar.value, i * _scrollStep, _currentTransition);
            _idCurrentContent = i;
            int id = _slidesGameBoards[i].GetGameBoardId();
            prevId = -1;
            ObserverPattern.instance.OnChangeGameBoardIdAction?.Invoke(id);
        }
    }

    private void Update()
    {
        // Nothing happens until a list and the ScrollRect exist.
        if (_slides == null)
        {
            return;
        }

        if (_slides.Count < 1 && _slidesGameBoards.Count < 1)
        {
            return;
        }

        if (_scrollRect == null)
        {
            return;
        }

        if (_isScaleObjects)
        {
            ScaleObjects();
        }

        if (_isSliderMagnet)
        {
            SliderMagnet();
        }
    }
}
