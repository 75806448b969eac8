/*
 * Memberless key type whose instances compare by reference, so each instance names a distinct
 * event.
 */
using System;

namespace TaldeVik
{
    public class LLEvent<T> where T : EventArgs
    {

    }
}
