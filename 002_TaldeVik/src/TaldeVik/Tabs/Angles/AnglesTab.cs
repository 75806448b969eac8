/*
 * Connects the angles repository, the pin view and the environment's current video. Data from the
 * repository rebuilds the view, and the playing video decides which pin is highlighted. A pin
 * click asks the environment to load that video and dispatches an action that sets the table menu
 * inactive.
 */
using System;
using TaldeVik.Environment;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Redux;
using TaldeVik.States;

namespace TaldeVik.Tabs.Angles 
{
    [RequireComponent(typeof(Tabs.Angles.AnglesRepository))]
    public class AnglesTab : TabBase
    {
        [SerializeField] AnglesTabView tabView;
        AnglesRepository repository;

        [Inject] EnvironmentProvider environmentProvider;
        [Inject] Store store;
        [Inject] TableMenuUIState tableMenuUIState;
        
        string currentPOV;

        private void Awake()
        {
            repository = GetComponent<AnglesRepository>();
        }

        void Start()
        {
            // Subscribed before repository.Init so the handler is in place when the view builds
            // its pins, which capture the delegate's value at that moment.
            tabView.OnPovButtonClicked += OnPOVButtonClicked;

            repository.Init(OnGetAnglesData,OnDataUpdated);

            environmentProvider
                .CurrentContentVideo
                .TakeUntilDestroy(this)
                .Subscribe(env =>
                {
                    currentPOV = env.VideoId;
                    tabView.SetActivePin(currentPOV);
                });
        }

        void OnEnable()
        {
            if (tabView != null)
            {
                Debug.Log("Setting active tab - " + currentPOV);
                // force re-applies the highlight and opacities even when the id is unchanged.
                tabView.SetActivePin(currentPOV, true);
            }
        }

        void OnGetAnglesData(AnglesSet data)
        {
            tabView.Initialize(data);
            tabView.SetActivePin(environmentProvider.CurrentContentVideo.Value.VideoId);
        }

        void OnPOVButtonClicked(string id)
        {
            // Clicking the angle that is already playing does nothing.
            if (id == currentPOV)
                return;

            environmentProvider.LoadContentVideo(id);
            store.Dispatch(new States.TableMenuUIActions.SetIsTableActive(false), tableMenuUIState);
        }

        void OnDataUpdated(AnglesSet data)
        {
            tabView.Initialize(data);
            tabView.SetActivePin(currentPOV,true);
        }

        void OnDataError(Exception e)
        {
        }
    }
}
