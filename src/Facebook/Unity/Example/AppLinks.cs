/*
 * Draws a button that requests the app link and, on mobile only, a second one that fetches
 * deferred app link data; both report through HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }

            // IsMobile is checked first, so on other platforms the second button is never drawn.
            if (Constants.IsMobile && Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(HandleResult);
            }
        }
    }
}
