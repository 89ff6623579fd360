/*
 * Forwards usage-tracking events from static entry points to one handler kept in a static field.
 * Until Initialize is called, or after it is called with null, every entry point returns without
 * doing anything.
 */
namespace PtxUtils
{
    public class UsageTrackingCallbacks
    {
        /// <summary>
        /// Shared by all callers process-wide; each call to Initialize replaces it, so the last
        /// handler set receives every later event.
        /// </summary>
        private static IUsageTrackingCallbackHandler callbackHandler;

        public static void Initialize(IUsageTrackingCallbackHandler handler)
        {
            callbackHandler = handler;
        }

        public static void BeforeNavigateUsage(object sender, string targetLink)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackBeforeNavigate(sender, targetLink);
        }

        public static void ContextMenuUsage(object owner, object menu)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackContextMenu(owner, menu);
        }

        public static void TrackButtonClick(object button)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackButtonClick(button);
        }

        public static void TrackHelpItemSearch(string searchText, HelpSearchResult searchResult)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackHelpItemSearch(searchText, searchResult);
        }

        public static void TrackHelpMenuSearch(string searchText)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackHelpMenuSearch(searchText);
        }

        /// <summary>
        /// uiName defaults to null and is passed through unchanged to TrackFeatureUse, as are the
        /// other three strings.
        /// </summary>
        public static void TrackUsage(string itemType, string itemName, string itemAction, string uiName = null)
        {
            if (callbackHandler == null)
                return;

            callbackHandler.TrackFeatureUse(itemType, itemName, itemAction, uiName);
        }
    }
}
