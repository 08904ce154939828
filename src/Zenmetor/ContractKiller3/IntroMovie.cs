/*
 * Starts the intro movie file through MoviePlayer and hands onFinish on to it.
 */
using System;
using Zenmetor.MoviePlayer;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IntroMovie : MonoBehaviour
    {
        private const string INTRO_MOVIE_FILENAME = "Movies/intro.3gp";

        public static void Play(Action onFinish)
        {
            MoviePlayer.MoviePlayer.PlayMovie(INTRO_MOVIE_FILENAME, true, onFinish);
        }
    }
}
