/*
 * Serializable response models. Game pairs the sport-specific data chosen in Api.GetGame with live
 * and auth flags, and Games holds a count, next and previous strings, and results.
 */
using System;
using SolveTor;
using Newtonsoft.Json;
using UnityEngine;

namespace TaldeVik
{
    [System.Serializable]
    public class Game
    {
        public BaseGameData game;
        public bool is_live;
        public bool requires_auth;
    }

    [System.Serializable]
    public class Games
    {
        public int count;
        public string next;
        public string previous;
        public Game[] results;
    }
}
