/*
 * Declares a Zenject signal type with no payload and no members.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.HighlightCenter
{
    public class MediaFinishedSignal : Signal<MediaFinishedSignal> {}
}
