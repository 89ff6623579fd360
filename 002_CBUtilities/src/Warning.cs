/*
 * Holds a warning's message and id, plus parallel lists pairing each option label with an undoable
 * action.
 */
using System.Collections.Generic;

namespace CBUtilities
{
    public class Warning
    {
        public string Text;
        public string Id;
        public List<string> OptionTexts = new List<string>();
        public List<UndoableAction> OptionActions = new List<UndoableAction>();

        public Warning(string text, string id)
        {
            Text = text;
            Id = id;
        }

        /// <summary>
        /// Appending to both lists together keeps OptionTexts[i] matched with OptionActions[i].
        /// </summary>
        public void AddOption(string text, UndoableAction action)
        {
            OptionTexts.Add(text);
            OptionActions.Add(action);
        }
    }
}
