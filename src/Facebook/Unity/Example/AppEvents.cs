/*
 * Draws a button that logs an achievement-unlocked app event with a description parameter, sets
 * the status text and adds a log line naming where results may appear.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";

                var eventDictionary = new Dictionary<string, object> () {
                    {"fb_description", "Clicked 'Log AppEvent' button"},
                };

                FB.LogAppEvent(
                    Facebook.Unity.AppEventName.AchievementUnlocked,
                    null,
                    eventDictionary);
                LogView.AddLog("You may see results showing up at "
                                + "https://www.facebook.com/analytics/"
                                + FB.AppId);
            }
        }
    }
}
