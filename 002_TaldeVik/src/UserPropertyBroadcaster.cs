/*
 * Lets views follow a per-user property: a subscriber to this user's value gets the current value
 * at once and every later one; a subscriber to the other users gets the values known so far and
 * then each change as a map of user id to new value (the default value when a user is gone); a
 * subscriber to one other user gets that user's known value and later changes. ToObservable gives
 * one user's value (this user's when isMine) as a stream of the same kind.
 */
using System;
using System.Collections.Generic;
using UniRx;

public class UserPropertyBroadcaster<T>
{
    private readonly UserPropertyController<T> controller;
    private readonly Dictionary<string, Action<T>> userHandlers = new Dictionary<string, Action<T>>();

    public UserPropertyBroadcaster(UserPropertyController<T> controller)
    {
        this.controller = controller;
        controller.OtherValuesChanged += HandleOtherValuesChanged;
    }

    public void SetMyValue(T value)
    {
        controller.SetMyValue(value);
    }

    public void SubscribeMy(Action<T> handler)
    {
        controller.MyValueChanged += handler;
        handler(controller.MyValue);
    }

    public void UnsubscribeMy(Action<T> handler)
    {
        controller.MyValueChanged -= handler;
    }

    public void SubscribeOther(Action<Dictionary<string, T>> handler)
    {
        controller.OtherValuesChanged += handler;
        var known = controller.OtherValues;
        if (known.Count > 0)
        {
            handler(known);
        }
    }

    public void UnsubscribeOther(Action<Dictionary<string, T>> handler)
    {
        controller.OtherValuesChanged -= handler;
    }

    public void SubscribeOther(string userId, Action<T> handler)
    {
        Action<T> handlers;
        userHandlers.TryGetValue(userId, out handlers);
        userHandlers[userId] = handlers + handler;

        T value;
        if (controller.TryGetOtherValue(userId, out value))
        {
            handler(value);
        }
    }

    public void UnsubscribeOther(string userId, Action<T> handler)
    {
        Action<T> handlers;
        if (userHandlers.TryGetValue(userId, out handlers))
        {
            handlers -= handler;
            if (handlers == null)
            {
                userHandlers.Remove(userId);
            }
            else
            {
                userHandlers[userId] = handlers;
            }
        }
    }

    public IObservable<T> ToObservable(string userId, bool isMine)
    {
        return Observable.Create<T>(observer =>
        {
            Action<T> handler = observer.OnNext;
            if (isMine)
            {
                SubscribeMy(handler);
                return Disposable.Create(() => UnsubscribeMy(handler));
            }

            SubscribeOther(userId, handler);
            return Disposable.Create(() => UnsubscribeOther(userId, handler));
        });
    }

    private void HandleOtherValuesChanged(Dictionary<string, T> diff)
    {
        foreach (var pair in diff)
        {
            Action<T> handlers;
            if (userHandlers.TryGetValue(pair.Key, out handlers))
            {
                handlers(pair.Value);
            }
        }
    }
}
