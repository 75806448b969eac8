/*
 * Holds app-wide client state as reactive properties that UI can observe and that reducers update
 * in place. GetReducers routes each action type to its function in ApplicationStateReducers.
 * GetEpics adds the settings epic, which turns a FetchSettings action into loading and settings
 * actions. Initialize dispatches FetchSettings once, after base initialization, so the settings
 * load starts as soon as the state is initialized. Dispose runs base disposal first and then
 * releases every reactive property.
 */
using System.Collections.Generic;
using TaldeVik.Utils;
using LorraRex;
using Redux;
using Redux.Middlewares;
using UniRx;
using UnityEngine;

namespace TaldeVik
{
    public class ApplicationState : EpicState<ApplicationState>, IEpicState
    {
        /// <summary>
        /// Reads the static SERIAL field of android.os.Build through the Java bridge when the type
        /// is first initialized, so it needs the Android runtime.
        /// </summary>
        public static readonly string DeviceID = new AndroidJavaObject("android.os.Build").GetStatic<string>("SERIAL");
        public ReactiveProperty<bool>  IsLoading      = new ReactiveProperty<bool>(false);
        /// <summary>
        /// A plain field, unlike its neighbours, so changes to it raise no notification.
        /// </summary>
        public int MinVersion;
        public ReactiveProperty<SolveTor.ApplicationSettings> Settings  = new ReactiveProperty<SolveTor.ApplicationSettings>();
        public ReactiveProperty<Platform>                             Platform = new ReactiveProperty<Platform>();
        public BoolReactiveProperty                                   InAGame  = new BoolReactiveProperty(false);
        /// <summary>
        /// Keyed by game id, as built in UpdateMainMenuDatabase. It stays null until that action is
        /// reduced.
        /// </summary>
        public ReactiveProperty<Dictionary<string, SolveTor.MainMenuGame>> MainMenuDatabase = new ReactiveProperty<Dictionary<string, SolveTor.MainMenuGame>>();
        public ReactiveProperty<List<SolveTor.GamePOV>>       PovList  = new ReactiveProperty<List<SolveTor.GamePOV>>();
        public ReactiveProperty<Game>           CurrentGame   = new ReactiveProperty<Game>();

        protected override List<IReducer<ApplicationState>> GetReducers()
        {
            // Each entry routes one action type to one reducer. FetchSettings gets an empty
            // reducer because the epic, not the state, does its work.
            return new List<IReducer<ApplicationState>>
                   {
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.UpdateApplicationSettings>(ApplicationStateReducers.SetApplicationSettings),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.UpdateLoadingState>(ApplicationStateReducers.SetApplicationLoading),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.SetPlatform>(ApplicationStateReducers.SetApplicationPlatform),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.SetInAGame>(ApplicationStateReducers.SetInAGameReducer),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.UpdateMainMenuDatabase>(ApplicationStateReducers.SetMainMenuDatabase),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.AddMainMenuGame>(ApplicationStateReducers.AddMainMenuGameReducer),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.SetPovList>(ApplicationStateReducers.SetPovListReducer),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.SetCurrentGame>(ApplicationStateReducers.SetCurrentGameReducer),
                       ReducerUtils<ApplicationState>.GenerateReducer<ApplicationActions.SetMinVersion>(ApplicationStateReducers.SetMinVersionReducer),
                       ReducerUtils<ApplicationState>.GenerateEmptyReducer<ApplicationActions.FetchSettings>()
                   };
        }

        protected override List<Epic<ApplicationState>> GetEpics()
        {
            return new List<Epic<ApplicationState>>{ApplicationStateEpics.FetchSettingsEpic};
        }

        public override void Initialize()
        {
            base.Initialize();
            // Goes through the store so the epic sees the action. The IsLoading guard in the epic
            // drops repeats while a load is running.
            store.Dispatch(new ApplicationActions.FetchSettings());
        }

        public override void Dispose()
        {
            base.Dispose();
            // The properties are disposed after the base class, so the store stops dispatching
            // before their subscribers complete.
            IsLoading.Dispose();
            Settings.Dispose();
            Platform.Dispose();
            InAGame.Dispose();
            MainMenuDatabase.Dispose();
            PovList.Dispose();
            CurrentGame.Dispose();
        }
    }
}
