/*
 * Stores per-control, per-project on/off or three-way settings as strings in the shared
 * AutoReplaceEnabled dictionary, keyed by control name plus project Guid. A read falls back to a
 * default control's key ("TextForm" unless one is given) when the control has no entry of its own,
 * and a missing value reads as false or Off. A write stores the value's ToString and saves the
 * shared settings only when the stored string changes.
 */
using System;
using System.Windows.Forms;
using Paratext.Data;

namespace Paratext.Base.AutoReplace
{
    /// ---------------------------------------------------------------------------------------
    public static class AutoReplaceSetting
    {
        public static bool Get(Control control, ScrText scrText, string defaultSettingControlName = null)
        {
            // Only a string that parses as true, in any letter case, gives true; missing or
            // unparseable strings give false.
            return ParseBoolStr(GetStringValue(control, scrText, defaultSettingControlName));
        }

        public static ThreeWayState GetThreeWay(Control control, ScrText scrText, string defaultSettingControlName = null)
        {
            // Accepts ThreeWayState names and also plain boolean strings, so a value stored
            // through Set reads back sensibly.
            return ParseThreeWayState(
                GetStringValue(control, scrText, defaultSettingControlName));
        }

        public static void Set(Control control, ScrText scrText, bool newValue)
        {
            // Stores "True" or "False", which both parsers read back.
            SetStringValue(control, scrText, newValue.ToString());
        }

        public static void SetThreeWay(Control control, ScrText scrText, ThreeWayState newValue)
        {
            // Stores the enum name, which GetThreeWay parses back; Get on a name such as "Off"
            // yields false because it is not a boolean.
            SetStringValue(control, scrText, newValue.ToString());
        }

        /// ------------------------------------------------------------------------------------
        private static string GetStringValue(Control control, ScrText scrText, string defaultSettingControlName)
        {
            string key = CreateKey(control, scrText);
            // With no dictionary saved yet, an empty one stands in, so the lookup yields null.
            var dict = Paratext.Base.SharedSettings.Settings.Default.AutoReplaceEnabled ?? new PtxUtils.SerializableStringDictionary();

            if (!dict.TryGetValue(key, out string str))
            {
                if (defaultSettingControlName == null)
                    defaultSettingControlName = "TextForm";

                // Example: a control named "NotesForm" with no entry for project G falls back to
                // "TextForm.G".
                key = CreateKey(defaultSettingControlName, scrText);
                dict.TryGetValue(key, out str);
            }

            // Null when neither key exists, which the parsers turn into false or Off.
            return str;
        }

        /// ------------------------------------------------------------------------------------
        private static void SetStringValue(Control control, ScrText scrText, string newValue)
        {
            string key = CreateKey(control, scrText);
            // A new dictionary created here is assigned back below, so the first write creates the
            // stored setting.
            var dict = Paratext.Base.SharedSettings.Settings.Default.AutoReplaceEnabled ?? new PtxUtils.SerializableStringDictionary();

            // An identical value skips the assignment and the save.
            if (dict.TryGetValue(key, out string str) && str == newValue)
                return;

            dict[key] = newValue;

            Paratext.Base.SharedSettings.Settings.Default.AutoReplaceEnabled = dict;
            Paratext.Base.SharedSettings.Settings.Default.SafeSave();
        }

        private static string CreateKey(Control control, ScrText scrText)
        {
            return CreateKey(control.Name, scrText);
        }
        
        private static string CreateKey(string controlKey, ScrText scrText)
        {
            // Appending the project Guid keeps controls with the same name apart across projects.
            return controlKey + "." + scrText.Guid;
        }
        
        private static bool ParseBoolStr(string str)
        {
            return Boolean.TryParse(str, out bool canShow) && canShow;
        }

        private static ThreeWayState ParseThreeWayState(string str)
        {
            if (Enum.TryParse(str, true, out ThreeWayState twStr))
                return twStr;

            // Example: "True" that is not an enum name gives Option1; "False", null or garbage
            // gives Off.
            return Boolean.TryParse(str, out bool canShow) && canShow ? ThreeWayState.Option1 : ThreeWayState.Off;
        }
    }
}
