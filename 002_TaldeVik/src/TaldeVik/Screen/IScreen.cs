/*
 * A video screen of the venue (DynamicScreen, SphereScreen, TheaterScreen, StadiumScreen):
 * plays a content video and shows or hides itself.
 */
using System;
using TaldeVik.Data.Repositories;
using UniRx;

namespace TaldeVik.Screen
{
    public interface IScreen
    {
        void Play(ContentVideo contentVideo);
        IObservable<Unit> SetActive(bool active);
    }
}
