// Stand-in for the device's native popups and prompts (the dialogs that SDKs and native plugins open): each one is
// printed as one line "[dialog] ..." and stays open until the player answers it; the newest open dialog answers first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    public static class DeviceDialogs
    {
        private sealed class Dialog
        {
            public string[] buttons;
            public Action<string> onClick;
            public Action onCancel;
            public string[] placeholders;
            public string[] texts;
            public List<string> typed;
            public string positive;
            public string negative;
            public Action<string[]> onPositive;
            public Action onNegative;
        }

        private static readonly List<Dialog> open = new List<Dialog>();

        public static bool IsOpen
        {
            get { return open.Count > 0; }
        }

        // A new run in the same process starts with no dialog open, as a new process would.
        public static void CloseAll()
        {
            open.Clear();
        }

        public static void ShowPopup(string title, string message, string[] buttons, Action<string> onClick, Action onCancel)
        {
            Debug.Log("[dialog] popup " + Quote(title) + " " + Quote(message) + " " + Buttons(buttons));
            open.Add(new Dialog { buttons = buttons, onClick = onClick, onCancel = onCancel });
        }

        // One text field per placeholder, optionally filled in advance with texts; the positive button hands on
        // what stands in the fields, the negative button and the back key cancel.
        public static void ShowPrompt(string title, string message, string[] placeholders, string positive, string negative,
            Action<string[]> onPositive, Action onNegative, Action onBack, string[] texts = null)
        {
            string fields = string.Empty;
            for (int i = 0; i < placeholders.Length; i++)
            {
                string text = texts != null && i < texts.Length ? texts[i] : null;
                fields += " field " + Quote(placeholders[i]) + (string.IsNullOrEmpty(text) ? string.Empty : "=" + Quote(text));
            }
            Debug.Log("[dialog] prompt " + Quote(title) + " " + Quote(message) + fields + " " + Buttons(new[] { positive, negative }));
            open.Add(new Dialog
            {
                placeholders = placeholders, texts = texts, typed = new List<string>(), positive = positive, negative = negative,
                onPositive = onPositive, onNegative = onNegative, onCancel = onBack
            });
        }

        public static bool Click(string label)
        {
            Dialog dialog = Top();
            if (dialog == null)
            {
                return false;
            }
            if (dialog.typed == null)
            {
                if (Array.IndexOf(dialog.buttons, label) < 0)
                {
                    return false;
                }
                Close(dialog);
                if (dialog.onClick != null) dialog.onClick(label);
                return true;
            }
            if (label == dialog.positive)
            {
                Finish(dialog);
                return true;
            }
            if (label == dialog.negative)
            {
                Close(dialog);
                if (dialog.onNegative != null) dialog.onNegative();
                return true;
            }
            return false;
        }

        // Fills the next field of the open prompt; after the last field the prompt finishes as its positive button.
        public static bool Type(string text)
        {
            Dialog dialog = Top();
            if (dialog == null || dialog.typed == null)
            {
                return false;
            }
            dialog.typed.Add(text ?? string.Empty);
            if (dialog.typed.Count >= dialog.placeholders.Length)
            {
                Finish(dialog);
            }
            return true;
        }

        // The back key: closes the newest dialog without a button.
        public static bool Cancel()
        {
            Dialog dialog = Top();
            if (dialog == null)
            {
                return false;
            }
            Close(dialog);
            if (dialog.onCancel != null) dialog.onCancel();
            return true;
        }

        private static void Finish(Dialog dialog)
        {
            string[] result = new string[dialog.placeholders.Length];
            for (int i = 0; i < result.Length; i++)
            {
                if (i < dialog.typed.Count) result[i] = dialog.typed[i];
                else result[i] = dialog.texts != null && i < dialog.texts.Length && dialog.texts[i] != null ? dialog.texts[i] : string.Empty;
            }
            Close(dialog);
            if (dialog.onPositive != null) dialog.onPositive(result);
        }

        private static Dialog Top()
        {
            return open.Count > 0 ? open[open.Count - 1] : null;
        }

        private static void Close(Dialog dialog)
        {
            open.Remove(dialog);
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty) + "\"";
        }

        private static string Buttons(string[] labels)
        {
            string line = string.Empty;
            foreach (string label in labels)
            {
                if (label != null) line += (line.Length > 0 ? " " : string.Empty) + "[" + label + "]";
            }
            return line;
        }
    }
}
