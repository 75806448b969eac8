/*
 * One request for the TV programming and the time it should be asked for again
 * (ProgrammingRequest).
 */
using System;

public interface IProgrammingInfoRequest
{
    IObservable<ProgrammingInfo> Execute();
}
