/*
 * One per-user property (voice status, avatar data, display name...): this user's value and the
 * values of the other users, keyed by user id. Changes go to the UserPropertyBroadcaster that
 * wraps the controller; a removed user is reported with the default value.
 */
using System;
using System.Collections.Generic;

public abstract class UserPropertyController<T>
{
    private readonly Dictionary<string, T> otherValues = new Dictionary<string, T>();

    public event Action<T> MyValueChanged;
    public event Action<Dictionary<string, T>> OtherValuesChanged;

    protected UserPropertyController(T defaultValue)
    {
        MyValue = defaultValue;
    }

    public T MyValue { get; private set; }

    public Dictionary<string, T> OtherValues
    {
        get { return new Dictionary<string, T>(otherValues); }
    }

    public void SetMyValue(T value)
    {
        MyValue = value;
        if (MyValueChanged != null)
        {
            MyValueChanged(value);
        }
    }

    public bool TryGetOtherValue(string userId, out T value)
    {
        return otherValues.TryGetValue(userId, out value);
    }

    protected void StoreOtherValue(string userId, T value)
    {
        otherValues[userId] = value;
        RaiseOtherValueChanged(userId, value);
    }

    protected void DropOtherValue(string userId)
    {
        if (otherValues.Remove(userId))
        {
            RaiseOtherValueChanged(userId, default(T));
        }
    }

    private void RaiseOtherValueChanged(string userId, T value)
    {
        if (OtherValuesChanged != null)
        {
            OtherValuesChanged(new Dictionary<string, T> { { userId, value } });
        }
    }
}
