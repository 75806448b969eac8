/*
 * Builds the table menu from the game data of the current environment content and drives its focus
 * animation. Start wires three streams: content changes reset the table and, once matching game
 * data is found, rebuild it through SetUpTable; entering fullscreen unfocuses the table; and
 * changes of IsTableActive play the root animator's Focus or Unfocus trigger. Focus changes only
 * by dispatching a store action in SetTableFocusState, called on pointer enter and exit, so the
 * animation follows the shared state rather than the pointer directly. Each rebuild creates fresh
 * holders and a ToggleGroup, which ResetTable destroys before the next one.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik;
using TaldeVik.Environment;
using TaldeVik.Environment.Factories;
using TaldeVik.States.TableMenuUIActions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using UniRx;
using TaldeVik.Data;
using Redux;
using TaldeVik.Data.Repositories;
using TaldeVik.States;
using TaldeVik.Utils;

public class TableMenu : Coroutiner, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Animator rootAnimator;

    [SerializeField]
    private GameObject loadingRoot;
    
    [SerializeField]
    private GameObject tabsParent;

    [SerializeField]
    private GameObject tabPanelTemplate;

    /// <summary>
    /// Clone of tabsParent that holds the tab buttons, and the object that holds the tab panels;
    /// both are rebuilt for each game data.
    /// </summary>
    GameObject tabsHolder;
    GameObject tabPanelHolder;
    /// <summary>
    /// Button whose toggle changed last, reselected in OnEnable.
    /// </summary>
    TableMenuTabButton currentTab;

    /// <summary>
    /// Hidden is a bool on each tab panel animator; Focus and Unfocus are triggers on the root
    /// animator.
    /// </summary>
    private int hideTabHash = Animator.StringToHash("Hidden");
    private int focusHash = Animator.StringToHash("Focus");
    private int unfocusHash = Animator.StringToHash("Unfocus");

    ToggleGroup toggleGroup;

    //Injections
    [Inject]
    private EnvironmentProvider environmentProvider = null;
    
    [Inject]
    private IGameDataRepository gameDataRepository = null;

    [Inject]
    private TabBase.Factory tabFactory = null;
    
    [Inject]
    private TableMenuTabButton.Factory tabButtonFactory = null;

    [Inject]
    private Store store;
    
    [Inject]
    private TableMenuUIState tableMenuUIState;
    
    [Inject]
    private ScreenState screenState;
    
    /// <summary>
    /// The table is reset as soon as new non-null content arrives, before its game data lookup
    /// completes, so the loading view shows while the lookup runs; content whose game data is not
    /// found leaves the table empty with loading shown.
    /// </summary>
    void Start()
    {
        //Loading
        loadingRoot.SetActive(true);
        
        //Setup the table when the Environment's Content/GameData is changed
        environmentProvider.CurrentContent
                           .Where(content => content != null)
                           .TakeUntilDestroy(this)
                           .Do((_) => { ResetTable(); })
                           .SelectMany(content => gameDataRepository.Find(new GameDataIdSpec(content.id)))
                           .Where(gameData => gameData != null)
                           .Subscribe(SetUpTable);
        
        //Unfocus table if app is entering fullscreen
        screenState.IsFullscreen
                   .TakeUntilDestroy(this)
                   .Where(isFullscreen => isFullscreen)
                   .Subscribe(_ =>
                   {
                       // Deferred by one Update frame; SetTableFocusState then dispatches only if
                       // the table is still focused.
                       Observable
                           .NextFrame(FrameCountType.Update)
                           .Subscribe(__ => SetTableFocusState(false));
                   });
        
        //Animate in and out
        tableMenuUIState.IsTableActive
                        .TakeUntilDestroy(this)
                        .Subscribe(isActive =>
                        {
                            if (isActive)
                            {
                                rootAnimator.SetTrigger(focusHash);
                            }
                            else
                            {
                                // Also runs once at subscribe with the current value, so the table
                                // starts with the Unfocus trigger.
                                rootAnimator.SetTrigger(unfocusHash);
                            }
                        });
        
        //Unfocus table by default
        SetTableFocusState(false);
     }

    /// <summary>
    /// Dispatches SetIsTableActive, whose reducer writes IsTableActive; the comparison skips the
    /// dispatch when the value already matches, e.g. a pointer exit while already unfocused.
    /// </summary>
    void SetTableFocusState(bool inFocus)
    {
        //Only change the Redux state if it changes to avoid redundant updates
        if (inFocus != tableMenuUIState.IsTableActive.Value)
        {
            store.Dispatch(new SetIsTableActive(inFocus), tableMenuUIState);
        }
    }
    
    void SetUpTable(BaseGameData gameData)
    {
        //Table config
        TableMenuParams tableParams = gameData.tableMenuParams;
        
        // A new ToggleGroup per build keeps only one tab button on at a time; ResetTable destroys
        // the previous one.
        toggleGroup = gameObject.AddComponent<ToggleGroup>();

        List<Tab> tabs = tableParams.tabs.elements.ToList();
        List<TableMenuTabButton> tabButtons = new List<TableMenuTabButton>();

        //Whole table holder
        tabsHolder = Instantiate(tabsParent);

        //Holder for tabs in the table(previews)
        tabPanelHolder = new GameObject("panel");

        // The clone is parented under the original tabsParent object it was copied from.
        tabsHolder.transform.SetParent(tabsParent.transform);
        tabsHolder.transform.Reset();

        // Panels sit beside the template under the template's parent; the template itself stays as
        // the source for Instantiate.
        tabPanelHolder.transform.SetParent(tabPanelTemplate.transform.parent);
        tabPanelHolder.transform.Reset();
        
        for(int i = 0; i < tabs.Count; i++)
        {
            // Tab configs that the factory resolves to null are skipped, so button indices need
            // not match config indices.
            TabBase tab = tabFactory.Create(tabs[i].name);
            if(tab == null)
            {
                continue;
            }

            GameObject tabPanel = Instantiate(tabPanelTemplate);
            tabPanel.transform.SetParent(tabPanelHolder.transform);
            Normalize(tabPanel.transform);
            tabPanel.gameObject.SetActive(true);

            // The tab content goes under the panel's first child, so the template must have at
            // least one child.
            tab.transform.SetParent(tabPanel.transform.GetChild(0));
            Normalize(tab.transform);
            tab.tabButtonData.locText.Init();

            TableMenuTabButton tableTabButton = tabButtonFactory.Create();
            tableTabButton.transform.SetParent(tabsHolder.transform);
            Normalize(tableTabButton.transform);

            tableTabButton.gameObject.SetActive(true);

            // The panel may have no Animator; the toggle handler checks for null.
            Animator tabAnimator = tabPanel.GetComponent<Animator>();
            tableTabButton.tabPanelAnimator = tabAnimator;

            string name = tab.tabButtonData.locText; // loc string implicit cast to string does a GetText on it for now
            if (name != null)
            {
                // Turns the two-character sequence backslash-n from the localized text into a real
                // line break.
                tableTabButton.text.text = name.Replace("\\n", "\n");
            }
           tableTabButton.image.sprite = tab.tabButtonData.buttonIcon;

            tabButtons.Add(tableTabButton);

            //Grouping
            tableTabButton.button.group = toggleGroup;
            // Runs for both on and off changes: records this button in currentTab and sets Hidden
            // to the opposite of the toggle, so switching tabs hides the old panel and shows the
            // new one.
            tableTabButton.button.OnValueChangedAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(isOn =>
                {
                    currentTab = tableTabButton;
                        
                    if(tabAnimator != null)
                    {
                        tabAnimator.SetBool(hideTabHash,!isOn);
                    }
                });
            loadingRoot.SetActive(false); 
        }

        // Hides the loading view even when no tab was created.
        loadingRoot.SetActive(false);

        //Brings up the first tab
        Observable
            .EveryUpdate()
            .Where(_ => tabButtons.Count > 0)
            .Skip(2) //Animators interfere with this
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // The stream fires once, on the third Update that sees a non-empty list, and never
                // fires if no tab was built. Invoking onValueChanged directly runs the handlers
                // even when isOn is already true, where assigning an unchanged isOn raises no
                // event.
                tabButtons[0].button.onValueChanged.Invoke(true);
                tabButtons[0].button.isOn = true;

                if(tabButtons[0].tabPanelAnimator != null)
                {
                    tabButtons[0].tabPanelAnimator.SetBool(hideTabHash, false);
                }

            });
        
    }

    /// <summary>
    /// DestroyImmediate removes the old holders and ToggleGroup at once rather than at frame end,
    /// so they are gone before a rebuild adds new ones; the loading view stays up until that
    /// rebuild.
    /// </summary>
    void ResetTable()
    {
        if (tabsHolder)
        {
            DestroyImmediate(tabsHolder);
        }
        if (tabPanelHolder)
        {
            DestroyImmediate(tabPanelHolder);
        }
        if (toggleGroup)
        {
            DestroyImmediate(toggleGroup);
            toggleGroup = null;
        }
        loadingRoot.SetActive(true);
    }

    /// <summary>
    /// Restores the last toggled tab when the menu is re-enabled; before any toggle change
    /// currentTab is null and nothing happens.
    /// </summary>
    void OnEnable()
    {
        if (currentTab != null)
        {
            currentTab.button.onValueChanged.Invoke(true);
            currentTab.button.isOn = true;
            currentTab.tabPanelAnimator.SetBool(hideTabHash, false);
        }
    }

    /// <summary>
    /// SetParent keeps the child's world pose by default; this moves it to the parent's origin with
    /// unit scale and no rotation.
    /// </summary>
    void Normalize(Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Hovering focuses the table; leaving it unfocuses.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        SetTableFocusState(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetTableFocusState(false);
    }
}
