// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): files kept in memory for the
// signed-in player, answered on a later frame; the select screen opens through the device dialogs.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using StandIns;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        AuthenticationError = -3
    }

    public enum ConflictResolutionStrategy
    {
        UseOriginal
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal string description;
        internal byte[] coverImage;

        public class Builder
        {
            private SavedGameMetadataUpdate update;

            public Builder WithUpdatedDescription(string description)
            {
                update.description = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                update.coverImage = newPngCoverImage;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    internal sealed class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public bool IsOpen { get; set; }
    }

    internal sealed class SavedGameClient : ISavedGameClient
    {
        private sealed class SavedFile
        {
            public byte[] data = new byte[0];
            public string description = string.Empty;
            public byte[] coverImage;
        }

        private readonly ILocalUser player;
        private readonly bool enabled;
        /// <summary>
        /// Saved games live only in this dictionary and are lost when the app quits, unlike Play
        /// Games, which keeps them in the player's cloud storage.
        /// </summary>
        private readonly Dictionary<string, SavedFile> files = new Dictionary<string, SavedFile>();

        public SavedGameClient(ILocalUser player, bool enabled)
        {
            this.player = player;
            this.enabled = enabled;
        }

        /// <summary>
        /// source and resolutionStrategy are ignored here, because a single in-memory copy never
        /// has a conflict to resolve.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Answer("Open " + filename, callback, () =>
            {
                if (!files.ContainsKey(filename)) files[filename] = new SavedFile();
                return new SavedGameMetadata { Filename = filename, IsOpen = true };
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Answer("ReadBinaryData " + metadata.Filename, completedCallback, () =>
            {
                SavedFile file = OpenFile(metadata);
                return file == null ? null : (byte[])file.data.Clone();
            });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Answer("CommitUpdate " + metadata.Filename + " " + updatedBinaryData.Length + " bytes", callback, () =>
            {
                SavedFile file = OpenFile(metadata);
                if (file == null) return null;
                file.data = (byte[])updatedBinaryData.Clone();
                if (updateForMetadata.description != null) file.description = updateForMetadata.description;
                if (updateForMetadata.coverImage != null) file.coverImage = updateForMetadata.coverImage;
                ((SavedGameMetadata)metadata).IsOpen = false;
                return new SavedGameMetadata { Filename = metadata.Filename };
            });
        }

        /// <summary>
        /// source is ignored, so ReadNetworkOnly and ReadCacheOrNetwork list the same in-memory
        /// files.
        /// </summary>
        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            Answer("FetchAllSavedGames", callback, () =>
            {
                List<ISavedGameMetadata> all = new List<ISavedGameMetadata>();
                foreach (string filename in files.Keys) all.Add(new SavedGameMetadata { Filename = filename });
                return all;
            });
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            PlayGamesPlatform.Log("Delete " + metadata.Filename + (files.Remove(metadata.Filename) ? string.Empty : ": no such file"));
        }

        /// <summary>
        /// showCreateSaveUI and showDeleteSaveUI are ignored, so the popup offers only the existing
        /// files and Cancel, while the SDK's screen can also offer to create a new save or delete
        /// one.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            PlayGamesPlatform.Log("ShowSelectSavedGameUI " + uiTitle);
            if (!player.authenticated || !enabled)
            {
                PlayGamesPlatform.Log(player.authenticated ? "saved games are not enabled" : "not signed in");
                StandInRunner.After(0f, () => callback(SelectUIStatus.AuthenticationError, null));
                return;
            }
            List<string> buttons = new List<string>();
            string message = string.Empty;
            foreach (KeyValuePair<string, SavedFile> pair in files)
            {
                if (buttons.Count == maxDisplayedSavedGames) break;
                buttons.Add(pair.Key);
                message += (message.Length > 0 ? "; " : string.Empty) + pair.Key + ": " + pair.Value.description;
            }
            buttons.Add("Cancel");
            DeviceDialogs.ShowPopup(uiTitle, message, buttons.ToArray(), label =>
            {
                if (label == "Cancel") callback(SelectUIStatus.UserClosedUI, null);
                else callback(SelectUIStatus.SavedGameSelected, new SavedGameMetadata { Filename = label });
            }, () => callback(SelectUIStatus.UserClosedUI, null));
        }

        // Only metadata from an open that has not been committed yet reaches the file.
        private SavedFile OpenFile(ISavedGameMetadata metadata)
        {
            SavedGameMetadata game = metadata as SavedGameMetadata;
            SavedFile file;
            return game != null && game.IsOpen && files.TryGetValue(game.Filename, out file) ? file : null;
        }

        // On a later frame: checks the saved-games switch and sign-in, then does the work; no result is bad input.
        private void Answer<T>(string call, Action<SavedGameRequestStatus, T> callback, Func<T> work) where T : class
        {
            PlayGamesPlatform.Log(call);
            StandInRunner.After(0f, () =>
            {
                SavedGameRequestStatus status = SavedGameRequestStatus.Success;
                T result = null;
                if (!enabled) status = SavedGameRequestStatus.InternalError;
                else if (!player.authenticated) status = SavedGameRequestStatus.AuthenticationError;
                else if ((result = work()) == null) status = SavedGameRequestStatus.BadInputError;
                if (status != SavedGameRequestStatus.Success) PlayGamesPlatform.Log(call + ": " + status);
                callback(status, result);
            });
        }
    }
}
