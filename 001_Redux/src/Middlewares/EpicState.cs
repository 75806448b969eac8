/*
 * Connects epics to a state: each epic receives the stream of actions dispatched to this state,
 * and the actions it emits are merged, moved to the main thread and dispatched to the whole store
 * or back to this state, depending on IsGlobalDispatch.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System.Linq;

namespace Redux.Middlewares
{
	public abstract class EpicState<T> : State<T>
		where T : EpicState<T>, IEpicState
	{
		protected abstract List<Epic<T>> GetEpics();

		private Subject <List<Epic<T>>> EpicSubject = new Subject<List<Epic<T>>>();
		private Subject<IAction> ActionSubject = new Subject<IAction>();
		private IDisposable EpicSubscription;
		
		public void SetupEpics()
		{
			IObservable<IAction> output = EpicSubject.SelectMany(
				epicList => epicList.Select(
					epic => epic.Invoke(ActionSubject, store, (T)this)
				)
			).Merge().ObserveOnMainThread();
			EpicSubscription = output.Subscribe(act =>
			{
				if (act.IsGlobalDispatch)
				{
					store.Dispatch(act);
				}
				else
				{
					store.Dispatch(act, this);
				}
			});

			// Pushed after subscribing because a Subject does not replay to later subscribers.
			EpicSubject.OnNext(GetEpics());
			
		}

		public void OnAction(IAction action)
		{
			ActionSubject.OnNext(action);
		}

		public override void Dispose()
		{
			if (EpicSubscription != null)
			{
				EpicSubscription.Dispose();
			}
			ActionSubject.OnCompleted();
			EpicSubject.OnCompleted();
			ActionSubject.Dispose();
			EpicSubject.Dispose();
			base.Dispose();
		}
	}
}
