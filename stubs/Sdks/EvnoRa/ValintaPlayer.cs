// Stand-in for the EvnoRa (Valinta) audio player SDK: ValintaPlayer with its playlist catalogue, VPlayerController
// and VPlaylist. The catalogue loads after a short delay once the player is initialised with an application id;
// playing a playlist loads it, plays an audio ad for a second, then plays the playlist.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace EvnoRa
{
    public class VPlaylist
    {
        internal readonly string name;

        internal VPlaylist(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class VCatalogue
    {
        internal readonly List<VPlaylist> playlists = new List<VPlaylist>();

        public List<VPlaylist> GetAllPlaylists()
        {
            return playlists;
        }
    }

    public class ValintaPlayer : MonoBehaviour
    {
        private static readonly VCatalogue catalogue = new VCatalogue();
        private static ValintaPlayer instance;

        public string ValintaApplicationID;

        public static ValintaPlayer Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<ValintaPlayer>();
                if (instance == null)
                    instance = new GameObject("ValintaPlayer").AddComponent<ValintaPlayer>();
                return instance;
            }
        }

        private void Awake()
        {
            if (instance == null)
                instance = this;
        }

        public VCatalogue GetCatalogueInstance()
        {
            return catalogue;
        }

        public void InitComponents()
        {
            if (string.IsNullOrEmpty(ValintaApplicationID))
            {
                Debug.LogError("[ads] evnora has no application id");
                return;
            }
            string appId = ValintaApplicationID;
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (!catalogue.playlists.Exists(p => p.name == appId))
                    catalogue.playlists.Add(new VPlaylist(appId));
            });
        }
    }

    public class VPlayerController
    {
        private static VPlayerController instance;

        // One a run of the app (a new run starts with none, and so with no listeners of the last).
        public static VPlayerController Instance
        {
            get { return instance ?? (instance = new VPlayerController()); }
        }

        public event Action controllerLoadingStartEvent;
        public event Action controllerLoadingEndEvent;
        public event Action controllerAdFinishedEvent;

        private VPlaylist current;
        private bool playing;

        public void Play()
        {
            List<VPlaylist> playlists = ValintaPlayer.Instance.GetCatalogueInstance().GetAllPlaylists();
            if (current == null && playlists.Count > 0)
                current = playlists[0];
            if (current == null)
            {
                Debug.Log("[ads] evnora has no playlist to play");
                return;
            }
            VPlaylist playlist = current;
            playing = true;
            if (controllerLoadingStartEvent != null) controllerLoadingStartEvent();
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (!playing || current != playlist)
                    return;
                if (controllerLoadingEndEvent != null) controllerLoadingEndEvent();
                StandInRunner.ShowAd("evnora", "audio", playlist.name, null, () =>
                {
                    if (controllerAdFinishedEvent != null) controllerAdFinishedEvent();
                    if (playing && current == playlist)
                        Debug.Log("[ads] evnora plays playlist " + playlist.name);
                });
            });
        }

        public void Play(VPlaylist playlist)
        {
            current = playlist;
            Play();
        }

        public void Stop()
        {
            if (!playing)
                return;
            playing = false;
            Debug.Log("[ads] evnora stops playlist " + current);
        }

        public void Skip()
        {
            if (playing)
                Debug.Log("[ads] evnora skips to the next track of " + current);
        }
    }
}
