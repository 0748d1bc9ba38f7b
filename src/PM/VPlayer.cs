/*
 * Static front end over the VPlayerController singleton that forwards play, stop, skip and
 * playlist changes. Initialize must run first: it wires the controller's loading and ad events to
 * this class's events and fills playlists from the catalogue.
 */
using System.Collections.Generic;
using UnityEngine;
using EvnoRa;

namespace PM
{
    public class VPlayer
    {
        public static List<VPlaylist> playlists;
        private static int currentPlaylist;

        public static event System.Action loadingStartEvent;
        public static event System.Action loadingEndEvent;
        public static event System.Action adFinishedEvent;
        // Use this for initialization
        public static void Initialize()
        {
            // These lines add the delegates that the events hold at this moment. Handlers added to
            // loadingStartEvent or loadingEndEvent after Initialize are not forwarded, and null
            // adds nothing.
            VPlayerController.Instance.controllerLoadingStartEvent += loadingStartEvent;
            VPlayerController.Instance.controllerLoadingEndEvent += loadingEndEvent;
            // The ad event goes through adFinished, which reads adFinishedEvent when the event
            // fires, so later subscribers are still reached.
            VPlayerController.Instance.controllerAdFinishedEvent += adFinished;

            // Playlists are loaded only here, so playlists stays null until Initialize runs.
            playlists = ValintaPlayer.Instance.GetCatalogueInstance().GetAllPlaylists();

        }


        public static void Play()
        {
            VPlayerController.Instance.Play();
        }

        public static void ChangePlaylist(VPlaylist playlist)
        {
            VPlayerController.Instance.Play(playlist);
        }

        public static void Stop() => VPlayerController.Instance.Stop();

        public static void Next() => VPlayerController.Instance.Skip();

        static void LoadingStart()
        {
            if (loadingStartEvent != null)
                loadingStartEvent();
        }

        static void LoadingEnd()
        {
            if (loadingEndEvent != null)
                loadingEndEvent();
        }

        static void adFinished()
        {
            if (adFinishedEvent != null)
                adFinishedEvent();

        }
    }

}
