/*
 * A UniRx ReactiveProperty subtype that adds no members of its own.
 */
using UniRx;
using UnityEngine;

namespace Redux
{
    public class ReduxProperty<T> : ReactiveProperty<T>
    {
    }
}
